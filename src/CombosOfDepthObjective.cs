using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An objective where the player must generate X many combos of depth Y depth or greater.
/// </summary>
public class CombosOfDepthObjective : LevelObjective
{
    private int requiredComboCount;
    private int requiredDepth;
    private bool allowLessThan;
    private bool allowEqualTo;
    private bool allowGreaterThan;
    private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

    /// <summary>
    /// Create a new x combos of Y depth or greater objective.
    /// </summary>
    /// <param name="requiredComboCount"></param>
    /// <param name="requiredDepth"></param>
    public CombosOfDepthObjective(int requiredComboCount, int requiredDepth, bool allowLessThan, bool allowEqualTo, bool allowGreaterThan)
        : base(LevelObjectiveType.X_COMBOS_OF_GTE_Y_DEPTH)
    {
        this.requiredComboCount = requiredComboCount;
        this.requiredDepth = requiredDepth;
        this.allowLessThan = allowLessThan;
        this.allowEqualTo = allowEqualTo;
        this.allowGreaterThan = allowGreaterThan;
    }

    /// <summary>
    /// How many combos are required in order to complete this objective.
    /// </summary>
    public int RequiredComboCount
    {
        // With several boards the target is multiplied by the board count, e.g. 3 combos on 2
        // boards gives 6. This happens only when the first board is not a Puzzle board. The
        // per-board checks read the raw field instead.
        get
        {
            //If there are multiple boards,  multiply the score based on number of boards.
            if (Game.Instance.GameBoards.Count > 1 && !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
                return requiredComboCount * Game.Instance.GameBoards.Count;

            return requiredComboCount;
        }
    }

    /// <summary>
    /// What depth must be exceeded by
    /// </summary>
    public int RequiredDepth
    {
        get { return requiredDepth; }
    }

    /// <summary>
    /// Whether the required comboCount must be less than the current combo count.
    /// </summary>
    public bool AllowLessThan
    {
        get { return allowLessThan; }
    }

    /// <summary>
    /// Whether the required comboCount must be equal to the current combo count.
    /// </summary>
    public bool AllowEqualTo
    {
        get { return allowEqualTo; }
    }

    /// <summary>
    /// Whether the required comboCount must be greater than the current combo count.
    /// </summary>
    public bool AllowGreaterThan
    {
        get { return allowGreaterThan; }
    }

    #region Objective Condition And Description

    /// <summary>
    /// Helper method for getting a count of all eligible combos on a given board.
    /// </summary>
    /// <param name="Board">The board to check for the eligible item criteria.</param>
    /// <returns>A count of all combos that fit the item criteria.</returns>
    private int GetEligibleItemsForBoard(GameBoard Board)
    {
        int eligibleItemCount = 0;
        // CombosByDepth maps a depth to how many finished combos reached it, so each key that
        // passes the operator adds its whole count.
        foreach (int curComboDepth in Board.CombosByDepth.Keys)
        {
            if (GetOperatorResult(curComboDepth, RequiredDepth, AllowLessThan, AllowEqualTo, AllowGreaterThan))
            {
                // The operator allows this amount of depth.
                eligibleItemCount += Board.CombosByDepth[curComboDepth];
            }
        }

        // Also include the current combo if the current combo operator result is allowed
        if (Board.HasOngoingCombo && !AllowLessThan
            && AllowGreaterThan
            && GetOperatorResult(Board.GreatestDepthInCurrentCombo, RequiredDepth, AllowLessThan, AllowEqualTo, AllowGreaterThan))
        {
            // A combo still in progress adds one, but only when less-than is off and greater-than
            // is on. The equal-to flag does not matter for this, and at most one ongoing combo is
            // counted per board.
            eligibleItemCount += 1;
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
            // This sums across all boards and compares against the multiplied target from
            // RequiredComboCount.
            return GetCountOfEligibleItems() >= RequiredComboCount;
        }
    }

    public override bool GetIsFulfilledForBoard(GameBoard Board)
    {
        // A single board is judged against the unmultiplied count, not RequiredComboCount.
        return GetEligibleItemsForBoard(Board) >= requiredComboCount;
    }

    public override string ObjectiveDescription
    {
        get
        {
            return Language.Current.GetValue("LevelObjective_Make")
                + " " + RequiredComboCount
                + " " + ((RequiredComboCount == 1) ? Language.Current.GetValue("LevelObjective_Combo") : Language.Current.GetValue("LevelObjective_Combos"))
                + " " + Language.Current.GetValue("LevelObjective_Of")
                + " " + GetOperatorString(AllowLessThan, AllowEqualTo, AllowGreaterThan)
                + " " + RequiredDepth
                + " " + Language.Current.GetValue("LevelObjective_Depth");
        }
    }

    public override List<ObjectiveProgressDescription> ProgressDescription
    {
        get
        {
            return ProgressDescription_Helper(GetCountOfEligibleItems(), RequiredComboCount);
        }
    }
    
    /// <summary>
    /// Private helper method for constructing the progress description for this objective.
    /// </summary>
    /// <param name="current">The current completion statuses of this objective.</param>
    /// <param name="required">The combos to make, on all boards or on one.</param>
    /// <returns>ObjectiveProgressDescription of this completion.</returns>
    private List<ObjectiveProgressDescription> ProgressDescription_Helper(int current, int required)
    {
        // Clamp so the text never shows more than the target, e.g. 7 eligible of 5 reads "5 of 5".
        if (current > required)
            current = required;

        // The same list and entry are reused on every call, both global and per-board. Each call
        // overwrites the text a caller got from the previous one.
        if (tempResult.Count == 0)
            tempResult.Add(new ObjectiveProgressDescription());

        tempResult[0].Text = current
            + " " + Language.Current.GetValue("LevelObjective_Of")
            + " " + required
            + " " + ((required == 1) ? Language.Current.GetValue("LevelObjective_Combo") : Language.Current.GetValue("LevelObjective_Combos"))
            + " " + Language.Current.GetValue("LevelObjective_Of")
            + " " + GetOperatorString(AllowLessThan, AllowEqualTo, AllowGreaterThan)
            + " " + RequiredDepth
            + " " + Language.Current.GetValue("LevelObjective_Depth");

        // Clamping stops at required, so this still reports true once the target is reached.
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
        return ProgressDescription_Helper(GetEligibleItemsForBoard(Board), requiredComboCount);
    }

    #endregion

    #region Serialization and Deserialization
    /// <summary>
    /// Serializes the current state of this objective to the given string builder.
    /// </summary>
    /// <param name="builder">The string builder instance to serialize to.</param>
    public override void SerializeToStringBuilder(StringBuilder builder)
    {
        // Format is type;count;depth;less;equal;greater with flags as 1/0. The raw count is
        // stored, never the board-multiplied one.
        builder.Append((int)ObjectiveType);
        builder.Append(";").Append(requiredComboCount).Append(";").Append(requiredDepth);
        builder.Append(";").Append(Configuration.WriteBool(allowLessThan));
        builder.Append(";").Append(Configuration.WriteBool(allowEqualTo));
        builder.Append(";").Append(Configuration.WriteBool(allowGreaterThan));
    }

    /// <summary>
    /// Creates a CombosOfDepthObjective from the given string tokens.
    /// </summary>
    public static CombosOfDepthObjective DeserializeFromString(string[] dataTokens)
    {
        // With six or fewer tokens the flags default to "depth or greater": equal and greater
        // allowed, less not.
        bool allowLessThan = false;
        bool allowEqualTo = true;
        bool allowGreaterThan = true;
        if (dataTokens.Length > 5)
        {
            allowLessThan = Configuration.ReadBool(dataTokens[3]);
            allowEqualTo = Configuration.ReadBool(dataTokens[4]);
            allowGreaterThan = Configuration.ReadBool(dataTokens[5]);
        }
        // Token 0 is the type. A non-numeric count or depth throws FormatException, and fewer than
        // three tokens throw IndexOutOfRangeException.
        return new CombosOfDepthObjective(Convert.ToInt32(dataTokens[1]), Convert.ToInt32(dataTokens[2]), allowLessThan, allowEqualTo, allowGreaterThan);
    }
    #endregion
}
