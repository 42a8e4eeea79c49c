/*
 * Holds the game's fixed tuning constants, the tunable statics that are meant to be serialized,
 * and a set of shared helpers for randomness, text and binary I/O, localized display names,
 * logging and row layout. Sizes come in two units: display pixels, and simulation units that are
 * display values times SimScale, so the simulation can use integer sub-pixel steps. The only
 * shared mutable state is the lazily built PermanentRandom generator and the seed counter behind
 * RandomSeedBase. Localized names are looked up through Language.Current, with fallbacks when a
 * key is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

// Provides lots of different configurable values and utility methods that can be shared
// among all the different projects ...

public static class Configuration
{
    #region Tuning values (non-serialized)

    public const int CyclesPerTurn = 8;
    public const int CycleTime = 16;

    /// <summary>
    /// 8 cycles of 16 each gives 128.
    /// </summary>
    public const int TurnLength = CyclesPerTurn * CycleTime;

    public const int BoardMaxWidth = 12;
    public const int BoardMaxHeight = 12;

    public const int BoardMinWidth = 5;
    public const int BoardMinHeight = 7;

    public const int DistinctMarkCount = 4;

    public const int OutOfBounds = -100000;

    public const int BlockSizeDisp = 47;
    /// <summary>
    /// 47 * 1000 = 47000. SimScale is declared further down, which is allowed for constants. Being
    /// const, these values are copied into calling code when it is compiled.
    /// </summary>
    public const int BlockSizeSim = BlockSizeDisp * SimScale;
    // Used as a tweak to some of the collision tests
    public const int BlockSizeSimPlusOne = ((BlockSizeDisp + 1) * SimScale);
    /// <summary>
    /// Gives 46000. The plus-one version above gives 48000.
    /// </summary>
    public const int BlockSizeSimMinusOne = ((BlockSizeDisp - 1) * SimScale);
    /// <summary>
    /// CenterOfBlockDisp is (47 + 1) / 2 = 24, so this is 24000.
    /// </summary>
    public const int CenterOfBlockSim = CenterOfBlockDisp * SimScale;
    public const int BlockSizeSim10 = BlockSizeSim * 10;
    public const int BlockHalfSizeSim = BlockSizeSim / 2;
    public const int BlockHalfSizeDisp = BlockSizeDisp / 2;
    /// <summary>
    /// Integer halving of 23 gives 11, so the display three-quarter size is 47 - 11 = 36. The
    /// simulation value is 11750 * 3 = 35250, so display and simulation fractions are not exact
    /// multiples of each other.
    /// </summary>
    public const int BlockQuarterSizeDisp = BlockHalfSizeDisp / 2;
    public const int BlockQuarterSizeSim = BlockHalfSizeSim / 2;
    public const int BlockThreeQuarterSizeDisp = BlockSizeDisp - BlockQuarterSizeDisp;
    public const int BlockThreeQuarterSizeSim = BlockQuarterSizeSim * 3;
    /// <summary>
    /// 47000 * 7 / 8 = 41125. The multiply runs before the divide, so no rounding is lost.
    /// </summary>
    public const int BlockSevenEighthsSizeSim = BlockSizeSim * 7 / 8;
    public const int CenterOfBlockDisp = (BlockSizeDisp + 1) / 2;
    public const int BlockDrawOffsetCenter = 8;

    public const int SimScale = 1000;
    public const int SimScale5 = 5000;

    public const int HalfStreamSizeDisp = 16;
    /// <summary>
    /// 16 * 1000 = 16000.
    /// </summary>
    public const int HalfStreamSizeSim = HalfStreamSizeDisp * SimScale;

    // When the garbage is outside the view of the game screen, skip the turns...
    // Only skip a bit at a time, so falling falls don't look strange etc...
    public const int GameCyclesToSkipForItem = -30;
    /// <summary>
    /// -60 + (-30 / 2) gives -75, two and a half times the item value.
    /// </summary>
    public const int GameCyclesToSkipForGarbage = GameCyclesToSkipForItem * 2 + GameCyclesToSkipForItem / 2;

    public const float StartingMusicVolume = 0.2f;
    public const float MusicVolumeIncrement = 0.005f;

    public const int DefaultDyingCount = 60;

    public const int ChanceOfHole = 80;
    public const int ChanceForSpecialBlock = 1000;
    public const int ChanceForEmbeddedItem = ChanceForSpecialBlock;

    #endregion "Tuning values (non-serialized)"

    #region Tuning values (serialized!)

    public static int BaseBlockScore = 10;
    public static int StreamCrossTiles = 3;
    /// <summary>
    /// This is computed once when the class is first used: 3 * 48000 = 144000. Assigning
    /// StreamCrossTiles later does not change it.
    /// </summary>
    public static int StreamDefaultDistance = StreamCrossTiles * BlockSizeSimPlusOne;

    public static int StreamSpeedSim = 3000;
    public static int BlockFallAccelerationSim = 200;
    public static int BlockFallMaxRateSim = 2000;
    public static int BlockJumpAccelerationSim = 200;
    public static int BlockJumpMaxRateSim = 6000;
    public static int BlockRiseInWaterRate = -1000;

    public static float StreamRotation = 3.0f;
    public static int BaseMinChainSize = 3;

    public static int DefaultBoardWidth = 8;
    public static int DefaultBoardHeight = 12;

    public static int StreamExplosionFullSpeedSim = 1100;
    public static int StreamExplosionPartSpeedSim = 300;
    public static int StreamFeatherweightRiseAccelerationSim = 140;
    public static int StreamGravitonFallAccelerationSim = 90;
    public static int StreamExplosionFallAccelerationSim = 50;

    #endregion "Tuning values (serialized!)"

    /// <summary>
    /// Keeps only the sign of OriginalValue and puts in the given size. For example, (-7, 5)
    /// returns -5, (3, 5) returns 5, and 0 stays 0.
    /// </summary>
    public static int ChangeToAlternateInt(int OriginalValue, int AbsoluteValueToSet)
    {
        if (OriginalValue == 0)
            return 0;
        else if (OriginalValue < 0)
            return -AbsoluteValueToSet;
        else
            return AbsoluteValueToSet;
    }

    #region Random Number Methods

    private static MersenneTwister permanentRandom = null;
    /// <summary>
    /// Built on first read with a seed from RandomSeedBase, then the same instance is reused.
    /// </summary>
    public static MersenneTwister PermanentRandom
    {
        get
        {
            if (permanentRandom == null)
            {
                permanentRandom = new MersenneTwister(RandomSeedBase);
            }
            return permanentRandom;
        }
    }

    private static int startingRandomSeedBase = 0;
    /// <summary>
    /// Each read changes the state. The first read takes the clock ticks cast to int, and every
    /// later read adds one, so no two reads return the same seed.
    /// </summary>
    public static int RandomSeedBase
    {
        get
        {
            if (startingRandomSeedBase == 0)
                startingRandomSeedBase = (int)System.DateTime.Now.Ticks;
            else
                startingRandomSeedBase++;
            return startingRandomSeedBase;
        }
    }

    /// <summary>
    /// Shuffles in place. The first pass is a Fisher-Yates walk from the end that swaps each slot
    /// with an index in 0..i. A second pass then swaps each position with one drawn from
    /// Rand.Next(0, list.Count). The number of draws depends only on list.Count, so the same
    /// generator state and list give the same order.
    /// </summary>
    public static void Randomize(IList list, MersenneTwister Rand)
    {
        int newSwapWith;
        for (int i = list.Count - 1; i > 0; i--)
        {
            //NOTE: Integer version uses the non-inclusive Rand method.
            // so 'i + 1' is used instead of 'i' which is the inclusive method!
            newSwapWith = Rand.Next(i + 1);
            if (newSwapWith != i)
            {
                object tempObjectHolder = list[newSwapWith];
                list[newSwapWith] = list[i];
                list[i] = tempObjectHolder;
            }
        }
        // This runs even for a one-element list, but a swap only happens when the drawn index
        // differs from i.
        for (int i = 0; i < list.Count; i++)
        {
            newSwapWith = Rand.Next(0, list.Count);
            if (newSwapWith != i)
            {
                object tempObjectHolder = list[newSwapWith];
                list[newSwapWith] = list[i];
                list[i] = tempObjectHolder;
            }
        }
    }

    #endregion

    #region Misc Input/Output Methods

    /// <summary>
    /// Zero or a negative count returns an empty string.
    /// </summary>
    public static string AddSpaces(int SpacesToAdd)
    {
        string ToReturn = string.Empty;
        for (int i = 0; i < SpacesToAdd; i++)
            ToReturn += " ";
        return ToReturn;
    }

    public static string WriteBool(bool Value)
    {
        if (Value)
            return "1";
        return "0";
    }
    /// <summary>
    /// Matches WriteBool. Longer strings go to Convert.ToBoolean, which accepts words like "True"
    /// and "false", and any parse failure is rethrown with the value and its length. For strings of
    /// one character or less, only "1" gives true, and "0", an empty string or any other single
    /// character gives false.
    /// </summary>
    public static bool ReadBool(string Value)
    {
        if (Value.Length > 1)
        {
            try
            {
                return Convert.ToBoolean(Value);
			}
			catch (Exception ex)
			{
                throw new Exception("Value: '" + Value + "' ... " + "Value.Length: " + Value.Length + " ... " + ex);
            }
        }
        else if (Value == "1")
            return true;
        return false;
    }

    /// <summary>
    /// Writes a one-byte element count and then the elements. A null array writes count 0. Because
    /// the count is a single byte, the format holds at most 255 elements.
    /// </summary>
    public static void WriteBinarySmallArrayBool(bool[] ArrayData, System.IO.BinaryWriter Writer)
    {
        if (ArrayData == null)
        {
            Writer.Write((byte)0);
            return;
        }
        Writer.Write((byte)ArrayData.Length);
        foreach (bool val in ArrayData)
            Writer.Write(val);
    }
    public static void WriteBinarySmallArrayInt32(int[] ArrayData, System.IO.BinaryWriter Writer)
    {
        if (ArrayData == null)
        {
            Writer.Write((byte)0);
            return;
        }
        Writer.Write((byte)ArrayData.Length);
        foreach (int val in ArrayData)
            Writer.Write(val);
    }
    public static void WriteBinarySmallArrayString(string[] ArrayData, System.IO.BinaryWriter Writer)
    {
        if (ArrayData == null)
        {
            Writer.Write((byte)0);
            return;
        }
        Writer.Write((byte)ArrayData.Length);
        foreach (string val in ArrayData)
            Writer.Write(val);
    }

    /// <summary>
    /// Must read the same types in the same order as the matching writer. A count of 0 returns
    /// null, so an empty array written out comes back as null.
    /// </summary>
    public static bool[] ReadBinarySmallArrayBool(System.IO.BinaryReader Reader)
    {
        byte LengthData = Reader.ReadByte();
        if (LengthData == 0)
            return null;
        bool[] ArrayData = new bool[LengthData];
        for (int i = 0; i < LengthData; i++)
            ArrayData[i] = Reader.ReadBoolean();
        return ArrayData;
    }
    public static int[] ReadBinarySmallArrayInt32(System.IO.BinaryReader Reader)
    {
        byte LengthData = Reader.ReadByte();
        if (LengthData == 0)
            return null;
        int[] ArrayData = new int[LengthData];
        for (int i = 0; i < LengthData; i++)
            ArrayData[i] = Reader.ReadInt32();
        return ArrayData;
    }
    public static string[] ReadBinarySmallArrayString(System.IO.BinaryReader Reader)
    {
        byte LengthData = Reader.ReadByte();
        if (LengthData == 0)
            return null;
        string[] ArrayData = new string[LengthData];
        for (int i = 0; i < LengthData; i++)
            ArrayData[i] = Reader.ReadString();
        return ArrayData;
    }

    public static string ToTimespanString(int Seconds)
    {
        return ToTimespanString(System.TimeSpan.FromSeconds(Seconds));
    }
    /// <summary>
    /// The hour part appears only once the span reaches one hour, and whole days are folded into
    /// it. For example, 65 s gives "01:05", 3725 s gives "1:02:05", and 90000 s gives "25:00:00".
    /// </summary>
    public static string ToTimespanString(System.TimeSpan T)
    {
        string ToReturn = string.Empty;
        if (T.TotalHours >= 1)
        {
            ToReturn += (int)Math.Floor(T.TotalHours) + ":";
        }
        ToReturn += T.Minutes.ToString("00") + ":" + T.Seconds.ToString("00");
        return ToReturn;
    }

    /// <summary>
    /// Puts the number in front of a localized label chosen by band: 8 and up, 5–7, 3–4, 1–2, and
    /// anything below 1. For example, 6 gives "6 " plus the text for "Diff57".
    /// </summary>
    public static string GetActionDifficultyString(int ActionDifficulty)
    {
        if (ActionDifficulty >= 8)
            return ActionDifficulty.ToString() + " " + Language.Current.GetValue("Diff810");
        else if (ActionDifficulty >= 5)
            return ActionDifficulty.ToString() + " " + Language.Current.GetValue("Diff57");
        else if (ActionDifficulty >= 3)
            return ActionDifficulty.ToString() + " " + Language.Current.GetValue("Diff34");
        else if (ActionDifficulty >= 1)
            return ActionDifficulty.ToString() + " " + Language.Current.GetValue("Diff12");
        else
            return ActionDifficulty.ToString() + " " + Language.Current.GetValue("Diff0");
    }

    /// <summary>
    /// Uses the localized theme name if a key exists for it. Otherwise it returns the localized
    /// "CustomTheme" text followed by ": " and the raw folder name.
    /// </summary>
    public static string GetThemeName(string ThemeFolder)
    {
        string ValueString = "ThemeName_" + ThemeFolder;
        if (Language.Current.Contains(ValueString))
            return Language.Current.GetValue(ValueString);
        else
            return Language.Current.GetValue("CustomTheme") + ": " + ThemeFolder;
    }

    /// <summary>
    /// Tries three sources in order: a translated level-set title, then a "LevelSetName_" language
    /// key, then the raw folder name.
    /// </summary>
    public static string GetLevelSetName(string LevelSetFolder)
    {
        string ReturnString = Language.GetTranslatedLevelSetTitleIfAny(LevelSetFolder);
        if (ReturnString != null && ReturnString != string.Empty)
            return ReturnString;

        ReturnString = "LevelSetName_" + LevelSetFolder;
        if (Language.Current.Contains(ReturnString))
            return Language.Current.GetValue(ReturnString);

        return LevelSetFolder;
    }

    /// <summary>
    /// Chance is the N in a one-in-N chance, so the default ChanceForSpecialBlock of 1000 matches
    /// the first case. Only the exact listed values get their own label; anything else, such as
    /// 300, falls to the unknown key.
    /// </summary>
    public static string GetSpecialBlockFrequencyName(int Chance)
    {
        string ReturnString;
        switch (Chance)
        {
            case 1000: ReturnString = "SBF_Infrequent"; break; // (0.1%)
            case 666: ReturnString = "SBF_15"; break;           // (0.15%)
            case 500: ReturnString = "SBF_20"; break;           // (0.2%)
            case 400: ReturnString = "SBF_25"; break;           // (0.25%)
            case 333: ReturnString = "SBF_30"; break;           // (0.3%)
            case 250: ReturnString = "SBF_40"; break;           // (0.4%)
            case 200: ReturnString = "SBF_50"; break;           // (0.5%)
            case 166: ReturnString = "SBF_60"; break;           // (0.6%)
            case 142: ReturnString = "SBF_70"; break;           // (0.7%)
            case 125: ReturnString = "SBF_80"; break;           // (0.8%)
            case 111: ReturnString = "SBF_90"; break;           // (0.9%)
            case 100: ReturnString = "SBF_100"; break;          // (1%)
            default: ReturnString = "SBF_Unknown"; break;
        }
        return Language.Current.GetValue(ReturnString);
    }

    #region Error Methods

    public const int MAX_ERROR_FILE_SIZE = 2097152; // 2 MB limit for saving error file.
    /// <summary>
    /// Both methods send the message to the Unity console. The file name is only used as a prefix
    /// in the text.
    /// </summary>
    public static void WriteToErrorFile(string ErrorFile, string ErrorName, string ErrorText)
    {
        UnityEngine.Debug.Log(ErrorFile + ": " + ErrorName + " " + ErrorText);
    }
    public static void WriteToInfoFile(string InfoFile, string Text)
    {
        UnityEngine.Debug.Log(InfoFile + ": " + Text);
    }

    #endregion

    public static void AppendTextToFile(string Filename, string Text)
    {
        // Opening in append mode creates the file if it is missing and adds to the end if it
        // exists.
        using (StreamWriter w = new StreamWriter(Filename, true))
        {
            try
            {
                w.Write(Text);
            }
            finally
            {
                w.Close();
            }
        }
    }

    /// <summary>
    /// Copies exactly DestArray.Length bytes. SourceArray needs at least SourceStartIndex +
    /// DestArray.Length bytes, or the indexer throws.
    /// </summary>
    public static void CopyByteArray(byte[] DestArray, byte[] SourceArray, int SourceStartIndex)
    {
        for (int i = 0; i < DestArray.Length; i++)
        {
            DestArray[i] = SourceArray[SourceStartIndex + i];
        }
    }

    /// <summary>
    /// Only acts when the current row is used up. It then works out how many items fit across the
    /// width, capped at the number still to draw, sets CurrentX so the row is centered, and moves
    /// CurrentY down for every row after the first. Nothing here lowers RemainingOnRow or moves
    /// CurrentX on, so the caller does that for each item. For example, with width 500, item size
    /// 60 and 10 items, the first row holds 8 starting at x = 10, and the next row holds 2 starting
    /// at x = 190.
    /// </summary>
    public static void RunCenterCalculations(ref int RemainingOnRow, ref float CurrentX, ref float CurrentY,
        int RenderedSoFar, int BoundingWidth, int TotalSizePerItem, int ExtraYPadding, int TotalCount)
    {
        if (RemainingOnRow <= 0)
        {
            RemainingOnRow = BoundingWidth / TotalSizePerItem;
            if (RemainingOnRow > (TotalCount - RenderedSoFar))
                RemainingOnRow = (TotalCount - RenderedSoFar);
            // The arithmetic is all integer, so an odd leftover width is rounded down before the
            // result is stored as a float.
            CurrentX = ((BoundingWidth - ((RemainingOnRow) * TotalSizePerItem)) / 2);
            if (RenderedSoFar > 0)
                CurrentY += TotalSizePerItem + ExtraYPadding;
        }
    }

    #endregion "Misc Input/Output Methods"

}
