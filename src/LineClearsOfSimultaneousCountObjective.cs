using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// An objective where the player must generate X amount of line clears involving atleast Y simultaneously cleared lines per distinct line clear.
/// </summary>
public class LineClearsOfSimultaneousCountObjective : LevelObjective
{
    /// <summary>
    /// Per-board target as configured and serialized; RequiredDistinctClearsCount scales it for
    /// whole-game checks.
    /// </summary>
    private int requiredDistinctClearsCount;
    private int requiredSimultaneousLinesPerDistinctClear;
    /// <summary>
    /// These three flags are handed to GetOperatorResult, which decides for each simultaneous-line
    /// count whether its clears count, and to GetOperatorString for the shown text.
    /// </summary>
    private bool allowLessThan;
    private bool allowEqualTo;
    private bool allowGreaterThan;
    private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

    /// <summary>
    /// Create a new create X distinct clears of Y simulatenous clears objective.
    /// </summary>
    /// <param name="requiredDistinctClearsCount"></param>
    /// <param name="requiredSimultaneousLinesPerDistinctClear"></param>
    /// <param name="allowLessThan"></param>
    /// <param name="allowEqualTo"></param>
    /// <param name="allowGreaterThan"></param>
    public LineClearsOfSimultaneousCountObjective(int requiredDistinctClearsCount, int requiredSimultaneousLinesPerDistinctClear, bool allowLessThan, bool allowEqualTo, bool allowGreaterThan)
        : base(LevelObjectiveType.X_DISTINCT_LINE_CLEARS_OF_GTE_Y_SIMULTANEOUS_LINES)
    {
        this.requiredDistinctClearsCount = requiredDistinctClearsCount;
        this.requiredSimultaneousLinesPerDistinctClear = requiredSimultaneousLinesPerDistinctClear;
        this.allowLessThan = allowLessThan;
        this.allowEqualTo = allowEqualTo;
        this.allowGreaterThan = allowGreaterThan;
    }

    /// <summary>
    /// How many distinct clears are required in order to complete the objective.
    /// </summary>
    public int RequiredDistinctClearsCount
    {
        get 
        {
            //If there are multiple boards,  multiply the score based on number of boards.
            if (Game.Instance.GameBoards.Count > 1 && !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
                return requiredDistinctClearsCount * Game.Instance.GameBoards.Count;

            return requiredDistinctClearsCount; 
        }
    }

    /// <summary>
    /// The amount, if not less than, than a single line clear must clear. Should be four in near all cases.
    /// </summary>
    public int RequiredSimultaneousLinesPerDistinctClear
    {
        get { return requiredSimultaneousLinesPerDistinctClear; }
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
    /// Helper method for getting a count of all eligible line clears on a given board.
    /// </summary>
    /// <param name="Board">The board to check for the eligible item criteria.</param>
    /// <returns>A count of all line clears that fit the item criteria.</returns>
    private int GetEligibleItemsForBoard(GameBoard Board)
    {
        int eligibleItemCount = 0;
        foreach (int curSimultaneousLineCount in Board.LineClearsBySimultaneousLineCount.Keys)
        {
            if (GetOperatorResult(curSimultaneousLineCount, RequiredSimultaneousLinesPerDistinctClear, AllowLessThan, AllowEqualTo, AllowGreaterThan))
            {
                // The operator allows this amount of simultaneous lines.
                eligibleItemCount += Board.LineClearsBySimultaneousLineCount[curSimultaneousLineCount];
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
    /// Whether this objective is fulfilled for all game boards.
    /// </summary>
    public override bool IsFulfilled
    {
        get
        {
            // The whole-game check sums all boards against the scaled target.
            return GetCountOfEligibleItems() >= RequiredDistinctClearsCount;
        }
    }

    /// <summary>
    /// Return the objective fulfillment status of this objective for the given board.
    /// </summary>
    /// <param name="Board">The board to return the fulfillment status of this objective for.</param>
    /// <returns>Whether this objective's conditions are fulfilled on the given board.</returns>
    public override bool GetIsFulfilledForBoard(GameBoard Board)
    {
        // The per-board check uses the unscaled target, so each board must reach it by itself.
        return GetEligibleItemsForBoard(Board) >= requiredDistinctClearsCount;
    }

    /// <summary>
    /// The description of this objective.
    /// </summary>
    public override string ObjectiveDescription
    {
        get
        {
            return Language.Current.GetValue("LevelObjective_Make")
                + " " + RequiredDistinctClearsCount
                + " " + ((RequiredDistinctClearsCount == 1) ? Language.Current.GetValue("LevelObjective_LineClear") : Language.Current.GetValue("LevelObjective_LineClears"))
                + " " + Language.Current.GetValue("LevelObjective_Of")
                + " " + GetOperatorString(AllowLessThan, AllowEqualTo, AllowGreaterThan)
                + " " + RequiredSimultaneousLinesPerDistinctClear
                + " " + Language.Current.GetValue("LevelObjective_Lines");
        }
    }

    /// <summary>
    /// The progress description of this objective.
    /// </summary>
    public override List<ObjectiveProgressDescription> ProgressDescription
    {
        get
        {
            return ProgressDescription_Helper(GetCountOfEligibleItems(), RequiredDistinctClearsCount);
        }
    }
    
    /// <summary>
    /// Private helper method for constructing the progress description for this objective.
    /// </summary>
    /// <param name="current">The current completion statuses of this objective.</param>
    /// <param name="required">The distinct clears to make, on all boards or on one.</param>
    /// <returns>ObjectiveProgressDescription of this completion.</returns>
    private List<ObjectiveProgressDescription> ProgressDescription_Helper(int current, int required)
    {
        if (current > required)
            current = required;

        if (tempResult.Count == 0)
            tempResult.Add(new ObjectiveProgressDescription());

        tempResult[0].Text = current
            + " " + Language.Current.GetValue("LevelObjective_Of")
            + " " + required
            + " " + ((required == 1) ? Language.Current.GetValue("LevelObjective_LineClear") : Language.Current.GetValue("LevelObjective_LineClears"))
            + " " + Language.Current.GetValue("LevelObjective_Of")
            + " " + GetOperatorString(AllowLessThan, AllowEqualTo, AllowGreaterThan)
            + " " + RequiredSimultaneousLinesPerDistinctClear
            + " " + Language.Current.GetValue("LevelObjective_Lines");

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
        return ProgressDescription_Helper(GetEligibleItemsForBoard(Board), requiredDistinctClearsCount);
    }

    #endregion

    #region Serialization and Deserialization
    /// <summary>
    /// Serializes the current state of this objective to the given string builder.
    /// </summary>
    /// <param name="builder">The string builder instance to serialize to.</param>
    public override void SerializeToStringBuilder(StringBuilder builder)
    {
        // Written as "type;X;Y;less;equal;greater", with the flags in the form
        // Configuration.WriteBool produces, so DeserializeFromString finds them at tokens 3 to 5.
        builder.Append((int)ObjectiveType);
        builder.Append(";").Append(requiredDistinctClearsCount).Append(";").Append(requiredSimultaneousLinesPerDistinctClear);
        builder.Append(";").Append(Configuration.WriteBool(allowLessThan));
        builder.Append(";").Append(Configuration.WriteBool(allowEqualTo));
        builder.Append(";").Append(Configuration.WriteBool(allowGreaterThan));
    }

    /// <summary>
    /// Creates a LineClearsOfSimultaneousCountObjective from the given string tokens.
    /// </summary>
    public static LineClearsOfSimultaneousCountObjective DeserializeFromString(string[] dataTokens)
    {
        // These defaults apply to data that carries only the type, X and Y.
        bool allowLessThan = false;
        bool allowEqualTo = true;
        bool allowGreaterThan = true;
        // All three flags are read only when at least six tokens exist; any shorter line keeps
        // every default.
        if (dataTokens.Length > 5)
        {
            allowLessThan = Configuration.ReadBool(dataTokens[3]);
            allowEqualTo = Configuration.ReadBool(dataTokens[4]);
            allowGreaterThan = Configuration.ReadBool(dataTokens[5]);
        }
        // Tokens 1 and 2 are required; a line shorter than three tokens cannot be read.
        return new LineClearsOfSimultaneousCountObjective(Convert.ToInt32(dataTokens[1]), Convert.ToInt32(dataTokens[2]), allowLessThan, allowEqualTo, allowGreaterThan);
    }
    #endregion
}
