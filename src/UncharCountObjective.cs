using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An objective where the player must unchar, or char instead, X many blocks. 
/// </summary>
public class UncharCountObjective : LevelObjective
{
    int requiredCount;
    bool charInstead;
    private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

    /// <summary>
    /// Create a new unchar (or char instead) X blocks objective.
    /// </summary>
    /// <param name="RequiredCount"></param>
    /// <param name="CharInstead"></param>
    public UncharCountObjective(int RequiredCount, bool CharInstead)
        : base(LevelObjectiveType.UNCHAR_COUNT)
    {
        requiredCount = RequiredCount;
        charInstead = CharInstead;
    }

    /// <summary>
    /// The amount of blocks that must be uncharred or charred.
    /// </summary>
    private int RequiredCount
    {
        get
        {
            //If there are multiple boards,  multiply the score based on number of boards.
            if (Game.Instance.GameBoards.Count > 1 && !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
                return requiredCount * Game.Instance.GameBoards.Count;

            return requiredCount;
        }
    }

    #region Objective Condition And Description
    /// <summary>
    /// Helper method for getting a blocks cleared/charred amount on a given board.
    /// </summary>
    /// <param name="Board">The board to check for the eligible item criteria.</param>
    private int GetBlocksCharredOrUncharredForBoard(GameBoard Board)
    {
        return charInstead ? Board.TotalBlocksCharred : Board.TotalBlocksUncharred;
    }

    /// <summary>
    /// Helper method for getting a count of the total blocks cleared/charred over all game boards.
    /// </summary>
    /// <returns>Count of blocks cleared/charred.</returns>
    private int GetTotalBlocksCharredOrUncharred()
    {
        int blocksCharredOrUncharred = 0;
        foreach (GameBoard Board in Game.Instance.GameBoards)
        {
            blocksCharredOrUncharred += GetBlocksCharredOrUncharredForBoard(Board);
        }
        return blocksCharredOrUncharred;
    }

    public override bool IsFulfilled
    {
        get
        {
            return GetTotalBlocksCharredOrUncharred() >= RequiredCount;
        }
    }

    public override bool GetIsFulfilledForBoard(GameBoard Board)
    {
        // Per-board checks use the unscaled count, so each board needs only the base target.
        return GetBlocksCharredOrUncharredForBoard(Board) >= requiredCount;
    }

    /// <summary>
    /// The description of this objective.
    /// </summary>
    public override string ObjectiveDescription
    {
        get
        {
            // Uses the scaled target, with the singular block word only when it is exactly one.
            return Language.Current.GetValue(charInstead ? "LevelObjective_Char" : "LevelObjective_Unchar") + " " + RequiredCount + " " + Language.Current.GetValue((RequiredCount == 1) ? "LevelObjective_Block" : "LevelObjective_Blocks");
        }
    }

    /// <summary>
    /// The progress description of this objective.
    /// </summary>
    public override List<ObjectiveProgressDescription> ProgressDescription
    {
        get
        {
            return ProgressDescription_Helper(GetTotalBlocksCharredOrUncharred(), RequiredCount);
        }
    }

    /// <summary>
    /// Private helper method for constructing the progress description for this objective.
    /// </summary>
    /// <param name="charredOrUncharredCount">The amount of blocks uncharred or charred so far.</param>
    /// <param name="required">The blocks to unchar or char, on all boards or on one.</param>
    /// <returns>ObjectiveProgressDescription of this completion.</returns>
    private List<ObjectiveProgressDescription> ProgressDescription_Helper(int charredOrUncharredCount, int required)
    {
        // Clamped so the text never reads past the target: 12 of 10 shows as 10 of 10.
        if (charredOrUncharredCount > required)
            charredOrUncharredCount = required;

        // The same list and entry are returned on every call. A result held from one call is
        // overwritten by the next, whether that call is for the total or for one board.
        if (tempResult.Count == 0)
            tempResult.Add(new ObjectiveProgressDescription());

        tempResult[0].Text = Language.Current.GetValue(charInstead ? "LevelObjective_Charred" : "LevelObjective_Uncharred") + " " + charredOrUncharredCount + " " + Language.Current.GetValue((charredOrUncharredCount == 1) ? "LevelObjective_Block" : "LevelObjective_Blocks")
            + " " + Language.Current.GetValue("LevelObjective_Of") + " " + required;
        // Because of the clamp above, this is true exactly when the target has been reached.
        tempResult[0].IsComplete = (charredOrUncharredCount >= required);
        return tempResult;
    }


    /// <summary>
    /// Gets the progress description of this objective for the given board.
    /// </summary>
    /// <param name="Board"></param>
    /// <returns></returns>
    public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
    {
        return ProgressDescription_Helper(GetBlocksCharredOrUncharredForBoard(Board), requiredCount);
    }
    #endregion

    #region Serialization and Deserialization
    /// <summary>
    /// Serializes the current state of this objective to the given string builder.
    /// </summary>
    /// <param name="builder">The string builder instance to serialize to.</param>
    public override void SerializeToStringBuilder(StringBuilder builder)
    {
        builder.Append((int)ObjectiveType);
        // Written as type;count;flag. DeserializeFromString reads tokens 1 and 2 in the same
        // order.
        builder.Append(";").Append(requiredCount);
        builder.Append(";").Append(Configuration.WriteBool(charInstead));
    }

    /// <summary>
    /// Creates a UncharCountObjective from the given string tokens.
    /// </summary>
    public static UncharCountObjective DeserializeFromString(string[] dataTokens)
    {
        // Needs at least three tokens and an integer in token 1; otherwise it throws.
        return new UncharCountObjective(Convert.ToInt32(dataTokens[1]), Configuration.ReadBool(dataTokens[2]));
    }
    #endregion
}
