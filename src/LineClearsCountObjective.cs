using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An objective where the player must clear x many lines.
/// </summary>
public class LineClearsCountObjective : LevelObjective
{
    /// <summary>
    /// Per-board target as configured and serialized; RequiredLineCount scales it for whole-game
    /// checks.
    /// </summary>
    int requiredLineCount;
    private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

    /// <summary>
    /// Create a new clear X lines objective.
    /// </summary>
    /// <param name="requiredLineCount"></param>
    public LineClearsCountObjective(int requiredLineCount)
        : base(LevelObjectiveType.X_LINE_CLEARS)
    {
        this.requiredLineCount = requiredLineCount;
    }

    /// <summary>
    /// The amount of lines that must be cleared.
    /// </summary>
    public int RequiredLineCount
    {
        get 
        {
            //If there are multiple boards,  multiply the score based on number of boards.
            if (Game.Instance.GameBoards.Count > 1 && !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
                return requiredLineCount * Game.Instance.GameBoards.Count; 

            return requiredLineCount; 
        }
    }

    #region Objective Condition And Description
    /// <summary>
    /// Helper method for getting a count of all cleared lines on a given board.
    /// </summary>
    /// <param name="Board">The board to check for the eligible item criteria.</param>
    /// <returns>A count of all lines cleared on the board.</returns>
    private int GetEligibleItemsForBoard(GameBoard Board)
    {
        int eligibleItemCount = 0;
        foreach (int curSimultaneousLineCount in Board.LineClearsBySimultaneousLineCount.Keys)
        {
            eligibleItemCount += Board.LineClearsBySimultaneousLineCount[curSimultaneousLineCount] * curSimultaneousLineCount;
        }
        return eligibleItemCount;
    }

    /// <summary>
    /// Helper method for getting a count of all eligible items over all game boards.
    /// </summary>
    /// <returns>Count of all eligible items.</returns>
    private int GetCountOfEligibleItems()
    {
        int itemCount = 0;
        foreach (GameBoard Board in Game.Instance.GameBoards)
        {
            itemCount += GetEligibleItemsForBoard(Board);
        }
        return itemCount;
    }

    public override bool IsFulfilled
    {
        get
        {
            // The whole-game check sums all boards against the scaled target.
            return GetCountOfEligibleItems() >= RequiredLineCount;
        }
    }

    public override bool GetIsFulfilledForBoard(GameBoard Board)
    {
        // The per-board check uses the unscaled target, so each board must reach it by itself.
        return GetEligibleItemsForBoard(Board) >= requiredLineCount;
    }

    public override string ObjectiveDescription
    {
        get
        {
            // The singular word is used only when exactly one line is required.
            return Language.Current.GetValue("LevelObjective_Clear") + " " + RequiredLineCount + " " + ((RequiredLineCount == 1) ? Language.Current.GetValue("LevelObjective_Line") : Language.Current.GetValue("LevelObjective_Lines"));
        }
    }

    public override List<ObjectiveProgressDescription> ProgressDescription
    {
        get
        {
            return ProgressDescription_Helper(GetCountOfEligibleItems(), RequiredLineCount);
        }
    }
    
    /// <summary>
    /// Private helper method for constructing the progress description for this objective.
    /// </summary>
    /// <param name="current">The current completion statuses of this objective.</param>
    /// <param name="required">The lines to clear, on all boards or on one.</param>
    /// <returns>ObjectiveProgressDescription of this completion.</returns>
    private List<ObjectiveProgressDescription> ProgressDescription_Helper(int current, int required)
    {
        if (current > required)
            current = required;

        if(tempResult.Count == 0)
            tempResult.Add(new ObjectiveProgressDescription());

        tempResult[0].Text = current + " " + Language.Current.GetValue("LevelObjective_Of") + " " + required + " " + ((required == 1) ? Language.Current.GetValue("LevelObjective_Line") : Language.Current.GetValue("LevelObjective_Lines"));
        tempResult[0].IsComplete = (current >= required);
        return tempResult;
    }

    
    /// <summary>
    /// Gets the progress description of this objective for the given board.
    /// </summary>
    /// <param name="Board"></param>
    /// <returns></returns>
    public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
    {
        return ProgressDescription_Helper(GetEligibleItemsForBoard(Board), requiredLineCount);
    }
    #endregion

    #region Serialization and Deserialization
    /// <summary>
    /// Serializes the current state of this objective to the given string builder.
    /// </summary>
    /// <param name="builder">The string builder instance to serialize to.</param>
    public override void SerializeToStringBuilder(StringBuilder builder)
    {
        // Written as "type;count"; DeserializeFromString reads token 1 as the count, token 0 being
        // the type.
        builder.Append((int)ObjectiveType);
        builder.Append(";").Append(requiredLineCount);
    }

    /// <summary>
    /// Creates a LineClearsCountObjective from the given string tokens.
    /// </summary>
    /// <param name="dataTokens"></param>
    /// <returns></returns>
    public static LineClearsCountObjective DeserializeFromString(string[] dataTokens)
    {
        // Stores the unscaled per-board count, matching what SerializeToStringBuilder writes.
        return new LineClearsCountObjective(Convert.ToInt32(dataTokens[1]));
    }
    #endregion
}
