/// <summary>
/// Holds the tuning values for each of eleven difficulty levels, 0 through 10, and adjusts two of
/// them for a board's handicap. LoadAll builds one instance per level into the static
/// AllDifficulties array, so it must run before any lookup there, or the slots stay null. The
/// constructor picks a level's values through a switch. GetBlockInterval and GetChanceForWhiteBlock
/// read a GameBoard's two handicap multipliers and scale BlockInterval and ChanceForWhiteBlock in
/// opposite directions.
/// </summary>
public class ActionDifficultyData
{
    public static ActionDifficultyData[] AllDifficulties = new ActionDifficultyData[11];

    public int Difficulty;
    /// <summary>
    /// Equals the initial value of SpeedUpMode_SkipCount below, which the constructor replaces for
    /// every level from 0 to 10.
    /// </summary>
    public const int SpeedUpMode_DefaultSkipCount = 177;

    /// <summary>
    /// These initial values survive only when the constructor gets a level outside 0 to 10. They
    /// match level 5 except for SpeedUpMode_SkipCount and the AutoDisappear pair, which level 5
    /// sets to 204, 60 and 55.
    /// </summary>
    public int StartingFreeRows = 4;
    public int MaxFreeRows = 6;
    public int BlockInterval = 180;
    public int AutoDisappearAfter = 120;
    public int AutoDisappearWarning = 115;
    public int ChanceForWhiteBlock = 2000;
    public int SunMoonMode_ChanceForStone = 500;
    public int SpeedUpMode_SkipCount = 177;
    public int VSRace_ScoreTarget = 1000;

    /// <summary>
    /// The positive handicap is checked first, so when both multipliers are above zero only the
    /// positive one applies, and it scales the interval up by multiplying. The negative one
    /// subtracts its share, with the result floored at 40. With BlockInterval 180, a negative
    /// multiplier of 0.5 gives 180 - 90 = 90, while 0.8 gives 36, which is raised to 40. A null
    /// board, or two multipliers at or below zero, returns the plain value.
    /// </summary>
    public int GetBlockInterval(GameBoard Board)
    {
        if (Board != null)
        {
            if (Board.HandicapPositiveMultiplier > 0)
                return (this.BlockInterval * Board.HandicapPositiveMultiplier).IntValue;
            if (Board.HandicapNegativeMultiplier > 0)
            {
                int result = (BlockInterval - BlockInterval * Board.HandicapNegativeMultiplier).IntValue;
                if (result < 40)
                    return 40;
                return result;
            }
        }

        return BlockInterval;
    }

    /// <summary>
    /// Mirrors GetBlockInterval with the roles swapped. The negative multiplier is checked first
    /// and multiplies, while the positive one subtracts its share with a floor of 300. With
    /// ChanceForWhiteBlock 2000, a positive multiplier of 0.5 gives 1000, and 0.9 gives 200, which
    /// is raised to 300.
    /// </summary>
    public int GetChanceForWhiteBlock(GameBoard Board)
    {
        if (Board != null)
        {
            if (Board.HandicapNegativeMultiplier > 0)
                return (this.ChanceForWhiteBlock * Board.HandicapNegativeMultiplier).IntValue;
            if (Board.HandicapPositiveMultiplier > 0)
            {
                int result = (ChanceForWhiteBlock - ChanceForWhiteBlock * Board.HandicapPositiveMultiplier).IntValue;
                if (result < 300)
                    return 300;
                return result;
            }
        }

        return ChanceForWhiteBlock;
    }

    /// <summary>
    /// Sets every tuning field from the level. Across levels 0 to 10, BlockInterval falls from 380
    /// to 55 and SpeedUpMode_SkipCount falls by 30 per level from 354 to 54, while
    /// ChanceForWhiteBlock, SunMoonMode_ChanceForStone and VSRace_ScoreTarget rise.
    /// StartingFreeRows never exceeds MaxFreeRows at any level.
    /// </summary>
    public ActionDifficultyData(int Difficulty)
    {
        this.Difficulty = Difficulty;

        switch (this.Difficulty)
        {
            case 0:
                {
                    this.StartingFreeRows = 5;
                    this.MaxFreeRows = 7;
                    this.BlockInterval = 380;
                    this.AutoDisappearAfter = 120;
                    // AutoDisappearAfter is halved after being set, so level 0 ends at 60 with the
                    // warning at 55. At every level the warning comes 5 below the halved value.
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 800;
                    this.SunMoonMode_ChanceForStone = 50;
                    this.SpeedUpMode_SkipCount = 354;
                    this.VSRace_ScoreTarget = 10000;
                }
                break;
            case 1:
                {
                    this.StartingFreeRows = 5;
                    this.MaxFreeRows = 7;
                    this.BlockInterval = 340;
                    this.AutoDisappearAfter = 120;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 1200;
                    this.SunMoonMode_ChanceForStone = 100;
                    this.SpeedUpMode_SkipCount = 324;
                    this.VSRace_ScoreTarget = 20000;
                }
                break;
            case 2:
                {
                    this.StartingFreeRows = 5;
                    this.MaxFreeRows = 7;
                    this.BlockInterval = 300;
                    this.AutoDisappearAfter = 120;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 1400;
                    this.SunMoonMode_ChanceForStone = 200;
                    this.SpeedUpMode_SkipCount = 294;
                    this.VSRace_ScoreTarget = 40000;
                }
                break;
            case 3:
                {
                    this.StartingFreeRows = 5;
                    this.MaxFreeRows = 7;
                    this.BlockInterval = 260;
                    this.AutoDisappearAfter = 120;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 1600;
                    this.SunMoonMode_ChanceForStone = 300;
                    this.SpeedUpMode_SkipCount = 264;
                    this.VSRace_ScoreTarget = 60000;
                }
                break;
            case 4:
                {
                    this.StartingFreeRows = 4;
                    this.MaxFreeRows = 6;
                    this.BlockInterval = 220;
                    this.AutoDisappearAfter = 120;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 1800;
                    this.SunMoonMode_ChanceForStone = 400;
                    this.SpeedUpMode_SkipCount = 234;
                    this.VSRace_ScoreTarget = 80000;
                }
                break;
            case 5:
                {
                    this.StartingFreeRows = 4; 
                    this.MaxFreeRows = 6;
                    this.BlockInterval = 180;
                    this.AutoDisappearAfter = 120;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 2000;
                    this.SunMoonMode_ChanceForStone = 500;
                    this.SpeedUpMode_SkipCount = 204;
                    this.VSRace_ScoreTarget = 100000;
                }
                break;
            case 6:
                {
                    this.StartingFreeRows = 4;
                    this.MaxFreeRows = 6;
                    this.BlockInterval = 155;
                    // From this level on the base grows by 20 per level, so after halving, level 6
                    // gives 70 with warning 65 and level 10 gives 110 with warning 105.
                    this.AutoDisappearAfter = 140;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 2400;
                    this.SunMoonMode_ChanceForStone = 600;
                    this.SpeedUpMode_SkipCount = 174;
                    this.VSRace_ScoreTarget = 150000;
                }
                break;
            case 7:
                {
                    this.StartingFreeRows = 4;
                    this.MaxFreeRows = 5;
                    this.BlockInterval = 130;
                    this.AutoDisappearAfter = 160;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 2800;
                    this.SunMoonMode_ChanceForStone = 650;
                    this.SpeedUpMode_SkipCount = 144;
                    this.VSRace_ScoreTarget = 250000;
                }
                break;
            case 8:
                {
                    this.StartingFreeRows = 3;
                    this.MaxFreeRows = 5;
                    this.BlockInterval = 105;
                    this.AutoDisappearAfter = 180;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 3800;
                    this.SunMoonMode_ChanceForStone = 700;
                    this.SpeedUpMode_SkipCount = 114;
                    this.VSRace_ScoreTarget = 500000;
                }
                break;
            case 9:
                {
                    this.StartingFreeRows = 3;
                    this.MaxFreeRows = 4;
                    this.BlockInterval = 80;
                    this.AutoDisappearAfter = 200;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 5800;
                    this.SunMoonMode_ChanceForStone = 750;
                    this.SpeedUpMode_SkipCount = 84;
                    this.VSRace_ScoreTarget = 1000000;
                }
                break;
            case 10:
                {
                    this.StartingFreeRows = 2;
                    this.MaxFreeRows = 4;
                    this.BlockInterval = 55;
                    this.AutoDisappearAfter = 220;
                    this.AutoDisappearAfter /= 2;
                    this.AutoDisappearWarning = (this.AutoDisappearAfter - 5);
                    this.ChanceForWhiteBlock = 8800;
                    this.SunMoonMode_ChanceForStone = 800;
                    this.SpeedUpMode_SkipCount = 54;
                    this.VSRace_ScoreTarget = 4000000;
                }
                break;
        }
    }

    /// <summary>
    /// Rebuilds every slot from 0 up to the array length, so calling it again replaces all
    /// instances with fresh ones.
    /// </summary>
    public static void LoadAll()
    {
        for (int I = 0; I < ActionDifficultyData.AllDifficulties.Length; I++)
        {
            ActionDifficultyData.AllDifficulties[I] = new ActionDifficultyData(I);
        }
    }
}
