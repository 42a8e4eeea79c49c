using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Represents an objective to make a given number of combos of a certain block count.
/// </summary>
public class CombosOfBlockCountObjective : LevelObjective
{
    /// <summary>
    /// Number of combos needed on one board. RequiredComboCount scales it for games with several
    /// boards.
    /// </summary>
    private int requiredComboCount;
    private int requiredBlockCount;
    /// <summary>
    /// These flags compare a combo's block count with requiredBlockCount. The number of combos is
    /// always checked as at least the target.
    /// </summary>
    private bool allowLessThan;
    private bool allowEqualTo;
    private bool allowGreaterThan;

	/// <summary>
	/// Creates a new objective to make a given number of combos of a certain block count.
	/// </summary>
    /// <param name="requiredComboCount">The number of combos to make.</param>
    /// <param name="requiredBlockCount">The number of blocks in the combos.</param>
    public CombosOfBlockCountObjective(int requiredComboCount, int requiredBlockCount, bool allowLessThan, bool allowEqualTo, bool allowGreaterThan)
        : base(LevelObjectiveType.X_COMBOS_OF_GTE_Y_BLOCKS)
    {
        this.requiredComboCount = requiredComboCount;
        this.requiredBlockCount = requiredBlockCount;
        this.allowLessThan = allowLessThan;
        this.allowEqualTo = allowEqualTo;
        this.allowGreaterThan = allowGreaterThan;
    }

    /// <summary>
    /// Gets the number of combos to make.
    /// </summary>
    public int RequiredComboCount { 
        get {
            // With more than one board, and the first board not in Puzzle style, the target is
            // multiplied by the board count. For example, 3 combos on 2 boards gives 6. Only board
            // 0's styles are checked.
            if(Game.Instance.GameBoards.Count > 1 && !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
                return this.requiredComboCount * Game.Instance.GameBoards.Count;
            else
                return this.requiredComboCount;
        }
    }

    /// <summary>
    /// Gets the number of blocks in the combos.
    /// </summary>
    public int RequiredBlockCount { get { return this.requiredBlockCount; } }

    /// <summary>
    /// Gets a value indicating whether a number of blocks remaining less than the RequiredBlockCount is allowed to count toward completion of the objective.
    /// Does not apply when comparing number of combos.
    /// </summary>
    public bool AllowLessThan { get { return this.allowLessThan; } }

    /// <summary>
    /// Gets a value indicating whether exactly the number of blocks specified by RequiredBlockCount must be in a combo to count toward completion of the objective.
    /// Does not apply when comparing number of combos.
    /// </summary>
    public bool AllowEqualTo { get { return this.allowEqualTo; } }

    /// <summary>
    /// Gets a value indicating whether any number of blocks greater than the RequiredBlockCount is allowed to count toward completion of the objective.
    /// Does not apply when comparing number of combos.
    /// </summary>
    public bool AllowGreaterThan { get { return this.allowGreaterThan; } }

    /// <summary>
    /// CombosByBlockCount maps a combo size to how many combos of that size were made. Sizes
    /// passing the flag test against RequiredBlockCount add their counts. For example, {3:2, 5:1}
    /// with a target of 4 and "equal" plus "greater" gives 1.
    /// </summary>
    private int GetEligibleItemsForBoard(GameBoard Board)
    {
        int count = 0;
        foreach (int size in Board.CombosByBlockCount.Keys)
        {
            if(LevelObjective.GetOperatorResult(size, this.RequiredBlockCount, this.AllowLessThan, this.AllowEqualTo, this.AllowGreaterThan))
                count += Board.CombosByBlockCount[size];
        }
        return count;
    }
    private int GetCountOfEligibleItems()
    {
        int count = 0;
        foreach (GameBoard Board in Game.Instance.GameBoards)
        {
            count += GetEligibleItemsForBoard(Board);
        }
        return count;
    }
    /// <summary>
    /// Returns a value indicating whether this objective has been fulfilled. 
    /// </summary>
    public override bool IsFulfilled
    {
        // Compares the total across boards with the scaled target.
        get { return this.GetCountOfEligibleItems() >= this.RequiredComboCount; }
    }

    /// <summary>
    /// Gets a value representing whether this objective was fulfilled by the specified GameBoard.
    /// </summary>
    public override bool GetIsFulfilledForBoard(GameBoard Board)
    {
        // Uses the unscaled field, so one board is measured against the per-board target, not the
        // multiplied total.
        return this.GetEligibleItemsForBoard(Board) >= this.requiredComboCount;
    }

    /// <summary>
    /// Gets a description for this objective that can be displayed to the player.
    /// </summary>
    public override string ObjectiveDescription
    {
        get
        {
            return Language.Current.GetValue("LevelObjective_Make") + " "
                + this.RequiredComboCount + " "
                + (this.RequiredComboCount == 1 ? Language.Current.GetValue("LevelObjective_Combo") : Language.Current.GetValue("LevelObjective_Combos")) + " "
                + Language.Current.GetValue("LevelObjective_Of") + " "
                + LevelObjective.GetOperatorString(this.AllowLessThan, this.AllowEqualTo, this.AllowGreaterThan) + " "
                + this.RequiredBlockCount + " "
                + Language.Current.GetValue("LevelObjective_Blocks");
        }
    }

    /// <summary>
    /// Reused for every call. Callers share this instance and see each later update.
    /// </summary>
    private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();
    public override List<ObjectiveProgressDescription> ProgressDescription
    {
        get { return this.ProgressDescription_Helper(this.GetCountOfEligibleItems(), this.RequiredComboCount); }
    }
    private List<ObjectiveProgressDescription> ProgressDescription_Helper(int current, int required)
    {
        // Clamped so the text never shows more than the target. For example, 7 of 6 reads "6 of
        // 6", and IsComplete stays true.
        if (current > required)
            current = required;

        if (this.tempResult.Count == 0)
            this.tempResult.Add(new ObjectiveProgressDescription());

        this.tempResult[0].Text = current.ToString() + " "
            + Language.Current.GetValue("LevelObjective_Of") + " "
            + required + " "
            + (required == 1 ? Language.Current.GetValue("LevelObjective_Combo") : Language.Current.GetValue("LevelObjective_Combos")) + " "
            + Language.Current.GetValue("LevelObjective_Of") + " "
            + LevelObjective.GetOperatorString(this.AllowLessThan, this.AllowEqualTo, this.AllowGreaterThan) + " "
            + this.RequiredBlockCount + " "
            + Language.Current.GetValue("LevelObjective_Blocks");
        this.tempResult[0].IsComplete = current >= required;
        return this.tempResult;
    }
    public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
    {
        // Per-board progress uses the unscaled target, matching GetIsFulfilledForBoard.
        return this.ProgressDescription_Helper(this.GetEligibleItemsForBoard(Board), this.requiredComboCount);
    }

    /// <summary>
    /// Serializes the current state of this objective to the provided StringBuilder.
    /// </summary>
    public override void SerializeToStringBuilder(StringBuilder builder)
    {
        builder.Append((int)this.ObjectiveType);
        // Writes "type;combos;blocks;less;equal;greater". DeserializeFromString reads the same
        // positions.
        builder.Append(";").Append(this.requiredComboCount).Append(";").Append(this.requiredBlockCount);
        builder.Append(";").Append(Configuration.WriteBool(this.allowLessThan));
        builder.Append(";").Append(Configuration.WriteBool(this.allowEqualTo));
        builder.Append(";").Append(Configuration.WriteBool(this.allowGreaterThan));
    }

    /// <summary>
    /// Deserializes the next objective from the tokens array.
    /// </summary>
    public static CombosOfBlockCountObjective DeserializeFromString(string[] dataTokens)
    {
        // Defaults used when the flags are missing: combos of at least requiredBlockCount blocks.
        bool lessThan = false;
        bool equalTo = true;
        bool greaterThan = true;

        // The flags are read only when all six tokens exist.
        if (dataTokens.Length > 5)
        {
            lessThan = Configuration.ReadBool(dataTokens[3]);
            equalTo = Configuration.ReadBool(dataTokens[4]);
            greaterThan = Configuration.ReadBool(dataTokens[5]);
        }

        // Tokens 1 and 2 are read unconditionally, so at least three tokens are required.
        // Convert.ToInt32 throws FormatException on non-numeric values.
        return new CombosOfBlockCountObjective(Convert.ToInt32(dataTokens[1]), Convert.ToInt32(dataTokens[2]), lessThan, equalTo, greaterThan);
    }
}
