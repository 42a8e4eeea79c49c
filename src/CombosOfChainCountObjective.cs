using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An objective where the player must generate X many combos of gem count Y count or greater.
/// </summary>
public class CombosOfChainCountObjective : LevelObjective
{
    private int requiredComboCount;
    private int requiredChainCount;
    private bool allowLessThan;
    private bool allowEqualTo;
    private bool allowGreaterThan;
    private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

    /// <summary>
    /// Create a new x combos of y chains objective.
    /// </summary>
    /// <param name="requiredComboCount"></param>
    /// <param name="requiredChainCount"></param>
    /// <param name="allowLessThan"></param>
    /// <param name="allowEqualTo"></param>
    /// <param name="allowGreaterThan"></param>
    public CombosOfChainCountObjective(int requiredComboCount, int requiredChainCount, bool allowLessThan, bool allowEqualTo, bool allowGreaterThan)
        : base(LevelObjectiveType.X_COMBOS_OF_GTE_Y_CHAINS)
    {
        this.requiredComboCount = requiredComboCount;
        this.requiredChainCount = requiredChainCount;
        this.allowLessThan = allowLessThan;
        this.allowEqualTo = allowEqualTo;
        this.allowGreaterThan = allowGreaterThan;
    }

    /// <summary>
    /// How many combos are required in order to complete this objective.
    /// </summary>
    public int RequiredComboCount
    {
        get
        {
            //If there are multiple boards,  multiply the score based on number of boards.
            if (Game.Instance.GameBoards.Count > 1 && !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
                return requiredComboCount * Game.Instance.GameBoards.Count;

            // Puzzle-style games, judged by the first board's styles only, and single-board games
            // keep the raw count. Otherwise, e.g., 2 combos on 3 boards requires 6.
            return requiredComboCount;
        }
    }

    /// <summary>
    /// What chain count must be exceeded by.
    /// </summary>
    public int RequiredChainCount
    {
        get { return requiredChainCount; }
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
        foreach (int curComboChainCount in Board.CombosByChainCount.Keys)
        {
            // Keys are chains per combo and values are how many combos had that many.
            // GetOperatorResult with the three flags decides which keys count against
            // RequiredChainCount.
            if (GetOperatorResult(curComboChainCount, RequiredChainCount, AllowLessThan, AllowEqualTo, AllowGreaterThan))
            {
                // The operator allows this amount of chains.
                eligibleItemCount += Board.CombosByChainCount[curComboChainCount];
            }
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

    /// <summary>
    /// Whether this combos of desired depth is fulfilled for all game boards.
    /// </summary>
    public override bool IsFulfilled
    {
        get
        {
            // Sums every board and compares with the scaled target, so all boards pool their
            // combos toward one total.
            return GetCountOfEligibleItems() >= RequiredComboCount;
        }
    }

    /// <summary>
    /// Return the objective fulfillment status of this objective for the given board.
    /// </summary>
    /// <param name="Board">The board to return the fulfillment status of this objective for.</param>
    /// <returns>Whether this objective's conditions are fulfilled on the given board.</returns>
    public override bool GetIsFulfilledForBoard(GameBoard Board)
    {
        // Uses the unscaled field, so one board meets this with the base count alone, while
        // IsFulfilled needs the scaled total.
        return GetEligibleItemsForBoard(Board) >= requiredComboCount;
    }

    /// <summary>
    /// The description of this objective.
    /// </summary>
    public override string ObjectiveDescription
    {
        get
        {
            return Language.Current.GetValue("LevelObjective_Make")
                + " " + RequiredComboCount
                + " " + ((RequiredComboCount == 1) ? Language.Current.GetValue("LevelObjective_Combo") : Language.Current.GetValue("LevelObjective_Combos"))
                + " " + Language.Current.GetValue("LevelObjective_Of")
                + " " + GetOperatorString(AllowLessThan, AllowEqualTo, AllowGreaterThan)
                + " " + RequiredChainCount
                + " " + Language.Current.GetValue("LevelObjective_Chains");
        }
    }

    /// <summary>
    /// The progress description of this objective.
    /// </summary>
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
        // Clamped so the text reads e.g. "5 of 5" rather than "7 of 5". Completion below is
        // unaffected, since clamping stops exactly at required.
        if (current > required)
            current = required;

        // One entry is created on first use and reused for the life of the objective.
        if (tempResult.Count == 0)
            tempResult.Add(new ObjectiveProgressDescription());

        // Every call overwrites the same entry and returns the same list, so a result kept from
        // one board changes when another board or the overall progress is requested.
        tempResult[0].Text = current
            + " " + Language.Current.GetValue("LevelObjective_Of")
            + " " + required
            + " " + ((required == 1) ? Language.Current.GetValue("LevelObjective_Combo") : Language.Current.GetValue("LevelObjective_Combos"))
            + " " + Language.Current.GetValue("LevelObjective_Of")
            + " " + GetOperatorString(AllowLessThan, AllowEqualTo, AllowGreaterThan)
            + " " + RequiredChainCount
            + " " + Language.Current.GetValue("LevelObjective_Chains");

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
        // Per-board progress is measured against the unscaled count, matching
        // GetIsFulfilledForBoard.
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
        // Token layout is type;comboCount;chainCount;less;equal;greater. The unscaled count is
        // written, so the getter's board multiplier is not baked into saved data.
        builder.Append((int)ObjectiveType);
        builder.Append(";").Append(requiredComboCount).Append(";").Append(requiredChainCount);
        builder.Append(";").Append(Configuration.WriteBool(allowLessThan));
        builder.Append(";").Append(Configuration.WriteBool(allowEqualTo));
        builder.Append(";").Append(Configuration.WriteBool(allowGreaterThan));
    }


    /// <summary>
    /// Creates a CombosOfChainCountObjective from the given string tokens.
    /// </summary>
    public static CombosOfChainCountObjective DeserializeFromString(string[] dataTokens)
    {
        // These defaults apply when five or fewer tokens are given: equal and greater allowed,
        // less not.
        bool allowLessThan = false;
        bool allowEqualTo = true;
        bool allowGreaterThan = true;
        if (dataTokens.Length > 5)
        {
            allowLessThan = Configuration.ReadBool(dataTokens[3]);
            allowEqualTo = Configuration.ReadBool(dataTokens[4]);
            allowGreaterThan = Configuration.ReadBool(dataTokens[5]);
        }
        // Token 0 holds the type and is not read here. Fewer than three tokens throws, as does a
        // non-numeric count in Convert.ToInt32.
        return new CombosOfChainCountObjective(Convert.ToInt32(dataTokens[1]), Convert.ToInt32(dataTokens[2]), allowLessThan, allowEqualTo, allowGreaterThan);
    }
    #endregion
}
