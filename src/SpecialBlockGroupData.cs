/*
 * Groups special block types into named categories. For each group it records where the group may
 * appear: puzzle or non-puzzle play, the starting board and its bottom row, and water. It also
 * records whether the AI handles the group. Initialize first builds one SpecialBlock per type into
 * Game.Instance.SpecialBlocks, which the group constructor then reads for its Prototype, so that
 * order matters. It then creates each group that is not unused, files it into puzzle, non-puzzle
 * and AI lists and a lookup, and sorts the lists by Name. Last, it derives an enum list from the
 * non-puzzle list and builds a separate set of SpecialBlock floor models.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SpecialBlockGroupData
{
    #region Instance Properties
    public string Name = String.Empty;
    public string Tooltip = String.Empty;
    public SpecialBlockGroup Type = SpecialBlockGroup.Length;
    public bool CreateBlockAsNormal;
    public bool CanBeUsedInNonPuzzles = true;
    public bool CanBePlacedAtStart = true;
    public bool CanBePlacedAtStartOnBottomRow = true;
    public bool CanMoveDuringInitialSetup = true;
    public bool CanBeSeededUnderWater = true;
    public bool CanBeSeededWhenThereIsAnyWaterAtAll = true;
    public bool CanSurviveOnBottomRow = true;
    public bool IsAISupported;
    public bool IsActuallyAColorBlock;
    public bool CanBeInNonSpecialColumn;
    public bool FloatsInWater;
    public bool IsUnused;

    /// <summary>
    /// Types belonging to this group; the first one supplies Prototype, and GetGroupForType
    /// searches these.
    /// </summary>
    public List<SpecialBlockType> SpecialTypes = new List<SpecialBlockType>();
    public SpecialBlock Prototype;
    #endregion
    #region Static Properties
    public static List<SpecialBlockGroupData> ListPuzzle = new List<SpecialBlockGroupData>();
    public static List<SpecialBlockGroupData> ListNonPuzzle = new List<SpecialBlockGroupData>();
    public static List<SpecialBlockGroupData> ListNonPuzzleAI = new List<SpecialBlockGroupData>();
    public static List<SpecialBlockGroup> ListGroupNonPuzzle = new List<SpecialBlockGroup>();
    public static Dictionary<SpecialBlockGroup, SpecialBlockGroupData> Dictionary = new Dictionary<SpecialBlockGroup, SpecialBlockGroupData>();
    #endregion
    #region Internals
    private static bool HasInitialized = false;
    /// <summary>
    /// Indexed by (int)SpecialBlockType. Initialize fills it last with new SpecialBlock instances,
    /// distinct from those stored in Game.Instance.SpecialBlocks.
    /// </summary>
    public static readonly SpecialBlock[] SpecialBlockFloorModels = new SpecialBlock[(int)SpecialBlockType.Length];
    private GameImage internalImage;

    /// <summary>
    /// Returns the image loaded for DirectionLocked or BoardedUp. Otherwise it returns the
    /// prototype's current animator image, or null when the prototype, its animator or that image
    /// is missing.
    /// </summary>
    public GameImage Image
    {
        get
        {
            if (internalImage != null)
            {
                return internalImage;
            }
            else if (this.Prototype != null && this.Prototype.MainAnimator != null && this.Prototype.MainAnimator.CurrentImage != null)
            {
                return this.Prototype.MainAnimator.CurrentImage;
            }
            return null;
        }
    }
    #endregion
    #region Constructors
    public SpecialBlockGroupData(SpecialBlockGroup Type)
    {
        this.Type = Type;
        if (this.Type == SpecialBlockGroup.Length)
        {
            return;
        }
        // Unused groups stop here with an empty Name, no types and no Prototype, and Initialize
        // drops them.
        IsUnused = this.Type.ToString().StartsWith("Unused");
        if (IsUnused)
        {
            return;
        }
        this.Name = Language.Current.GetValue("SBG_" + this.Type);
        this.Tooltip = Language.Current.GetValue("SBG_" + this.Type + "_ToolTip");
        // Enum.Parse throws when no SpecialBlockType has the group's name. The empty catch then
        // leaves SpecialTypes empty unless the switch below adds a type.
        try
        {
            SpecialBlockType sbt = (SpecialBlockType)Enum.Parse(typeof(SpecialBlockType), this.Type.ToString());
            SpecialTypes.Add(sbt);
        }
        catch
        {
        }
        switch (this.Type)
        {
            case SpecialBlockGroup.Sun:
            case SpecialBlockGroup.Moon:
            case SpecialBlockGroup.Metal:
            case SpecialBlockGroup.WallPassable:
            case SpecialBlockGroup.WallSolid:
            case SpecialBlockGroup.EmptyBlock:
            case SpecialBlockGroup.RandomBlock:
            case SpecialBlockGroup.Plastic:
                this.CanBeUsedInNonPuzzles = false;
                break;
            case SpecialBlockGroup.DirectionLocked:
                // These groups carry their own loaded image, which the Image property returns
                // ahead of any prototype image.
                this.CreateBlockAsNormal = true;
                this.internalImage = Game.Instance.LoadImage("Misc/DirectionLockedBlock", true);
                break;
            case SpecialBlockGroup.BoardedUp:
                this.CreateBlockAsNormal = true;
                this.internalImage = Game.Instance.LoadImage("Misc/BoardedUpBlock", true);
                break;
            case SpecialBlockGroup.FlipperSmall:
                // A second type is added so that GetGroupForType maps the inverse variant back to
                // this group.
                this.SpecialTypes.Add(SpecialBlockType.FlipperSmall_Inverse);
                break;
            case SpecialBlockGroup.StoneLiving:
                this.SpecialTypes.Add(SpecialBlockType.StoneLiving_FlipX);
                break;
        }
        // Only the first set of cases changes CanBePlacedAtStartOnBottomRow; every other group
        // keeps the default of true, and the second set of cases restates that default.
        switch (this.Type)
        {
            case SpecialBlockGroup.Glass:
            case SpecialBlockGroup.Stone:
            case SpecialBlockGroup.MetalGrille:
            case SpecialBlockGroup.QuadRepeater:
            case SpecialBlockGroup.FlipperBig:
            case SpecialBlockGroup.FlipperSmall:
            case SpecialBlockGroup.StoneLiving:
            case SpecialBlockGroup.Inverter:
            case SpecialBlockGroup.Energizer:
                this.CanBePlacedAtStartOnBottomRow = false;
                break;
            case SpecialBlockGroup.Plastic:
            case SpecialBlockGroup.Tinder:
            case SpecialBlockGroup.Charred:
            case SpecialBlockGroup.Sun:
            case SpecialBlockGroup.Moon:
            case SpecialBlockGroup.Metal:
            case SpecialBlockGroup.WallPassable:
            case SpecialBlockGroup.WallSolid:
                this.CanBePlacedAtStartOnBottomRow = true;
                break;
        }
        // Copies the value just settled, so Glass gets false for both flags and Tinder gets true
        // for both.
        this.CanSurviveOnBottomRow = this.CanBePlacedAtStartOnBottomRow;
        switch (this.Type)
        {
            case SpecialBlockGroup.Glass:
            case SpecialBlockGroup.Tinder:
            case SpecialBlockGroup.Charred:
            case SpecialBlockGroup.DirectionLocked:
            case SpecialBlockGroup.Inverter:
            case SpecialBlockGroup.Energizer:
            case SpecialBlockGroup.BoardedUp:
            case SpecialBlockGroup.QuadRepeater:
                this.IsAISupported = true;
                break;
        }
        switch (this.Type)
        {
            case SpecialBlockGroup.Sun:
            case SpecialBlockGroup.Moon:
                this.IsActuallyAColorBlock = true;
                break;
        }
        switch (this.Type)
        {
            case SpecialBlockGroup.Tinder:
                this.FloatsInWater = true;
                break;
        }
        switch (this.Type)
        {
            case SpecialBlockGroup.Tinder:
                this.CanBeSeededUnderWater = false;
                break;
        }
        // Prototype is the shared block from Game.Instance.SpecialBlocks for the first type, so
        // that map must be filled before any group is built.
        if (SpecialTypes.Count > 0)
        {
            this.Prototype = Game.Instance.SpecialBlocks[SpecialTypes[0]];
        }
    }

    /// <summary>
    /// Scans the groups in Dictionary and returns the type of the first one whose SpecialTypes
    /// contains the given type. It returns null when none does, which includes any call made before
    /// Initialize has filled Dictionary.
    /// </summary>
    public static System.Nullable<SpecialBlockGroup> GetGroupForType(SpecialBlockType Type)
    {
        foreach (SpecialBlockGroupData sbgd in SpecialBlockGroupData.Dictionary.Values)
        {
            if (sbgd.SpecialTypes.Contains(Type))
            {
                return sbgd.Type;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns null when no group holds the type. Otherwise the lookup cannot miss, because
    /// GetGroupForType returns a Type taken from a record stored under that same key.
    /// </summary>
    public static SpecialBlockGroupData GetGroupDataForType(SpecialBlockType Type)
    {
        System.Nullable<SpecialBlockGroup> sbg = SpecialBlockGroupData.GetGroupForType(Type);
        if (sbg == null)
        {
            return null;
        }
        return Dictionary[sbg.Value];
    }
    #endregion
    #region Static functions
    public static void Initialize()
    {
        if (HasInitialized)
        {
            return;
        }
        HasInitialized = true;
        for (SpecialBlockType sbt = SpecialBlockType.Glass; sbt < SpecialBlockType.Length; sbt++)
        {
            SpecialBlock sb = new SpecialBlock(sbt);
            Game.Instance.SpecialBlocks[sb.Type] = sb;
        }
        for (SpecialBlockGroup sbg = SpecialBlockGroup.Glass; sbg < SpecialBlockGroup.Length; sbg++)
        {
            SpecialBlockGroupData sbgd = new SpecialBlockGroupData(sbg);
            if (sbgd.IsUnused)
            {
                continue;
            }
            // Groups barred from non-puzzle play still go into ListPuzzle, so ListPuzzle holds
            // every used group, and ListNonPuzzleAI is a subset of ListNonPuzzle.
            if (sbgd.CanBeUsedInNonPuzzles)
            {
                ListNonPuzzle.Add(sbgd);
                if (sbgd.IsAISupported)
                {
                    ListNonPuzzleAI.Add(sbgd);
                }
            }
            ListPuzzle.Add(sbgd);
            Dictionary[sbgd.Type] = sbgd;
        }
        SortListOfSpecialBlocks(ListNonPuzzle);
        SortListOfSpecialBlocks(ListNonPuzzleAI);
        SortListOfSpecialBlocks(ListPuzzle);
        // The enum list is copied after sorting, so it keeps the name order of ListNonPuzzle.
        foreach (SpecialBlockGroupData sbgd in ListNonPuzzle)
        {
            ListGroupNonPuzzle.Add(sbgd.Type);
        }
        for (SpecialBlockType sbt = SpecialBlockType.Glass; sbt < SpecialBlockType.Length; sbt++)
        {
            SpecialBlockGroupData.SpecialBlockFloorModels[(int)sbt] = new SpecialBlock(sbt);
        }
    }

    /// <summary>
    /// Sorts by the localized Name only, so the order depends on the current language.
    /// </summary>
    private static void SortListOfSpecialBlocks(List<SpecialBlockGroupData> ListToSort)
    {
        ListToSort.Sort(new Comparison<SpecialBlockGroupData>(delegate(SpecialBlockGroupData s1, SpecialBlockGroupData s2) { return s1.Name.CompareTo(s2.Name); }));
    }
    #endregion
}
