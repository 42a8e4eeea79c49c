using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Represents an objective to remove all blocks of a given special group from the board.
/// </summary>
public class ClearAllBlocksOfSpeciaGroupObjective : LevelObjective
{
    /// <summary>
    /// Group whose blocks are counted. The ordinal constructor leaves it at the enum's default
    /// value when the ordinal is out of range.
    /// </summary>
    private SpecialBlockGroup specialGroup;
    private int requiredNumberRemaining;
    private bool allowLessThan;
    private bool allowEqualTo;
    private bool allowGreaterThan;

	/// <summary>
	/// Creates a new objective to remove all blocks of a given special group from the board.
	/// </summary>
    /// <param name="specialGroup">The special group of the blocks to remove.</param>
	/// <param name="RequiredNumberRemaining">The number of blocks of the specified group that must remain when the player is cleared (generally set to 0 when applicable).</param>
    public ClearAllBlocksOfSpeciaGroupObjective(SpecialBlockGroup specialGroup, int RequiredNumberRemaining, bool AllowLessThan, bool AllowEqualTo, bool AllowGreaterThan)
        : base(LevelObjectiveType.X_BLOCKS_OF_SPECIAL_GROUP_REMAINING)
    {
        this.specialGroup = specialGroup;
        this.requiredNumberRemaining = RequiredNumberRemaining;
        this.allowLessThan = AllowLessThan;
        this.allowEqualTo = AllowEqualTo;
        this.allowGreaterThan = AllowGreaterThan;
    }

    /// <summary>
    /// SpecialBlockGroup.Length acts as the count of real groups. Ordinals from 0 to Length − 1 are
    /// cast, and anything else is ignored without an exception.
    /// </summary>
    public ClearAllBlocksOfSpeciaGroupObjective(int groupOrdinal, int RequiredNumberRemaining, bool AllowLessThan, bool AllowEqualTo, bool AllowGreaterThan)
        : base(LevelObjectiveType.X_BLOCKS_OF_SPECIAL_GROUP_REMAINING)
    {
        if (groupOrdinal >= 0 && groupOrdinal < (int)SpecialBlockGroup.Length)
            this.specialGroup = (SpecialBlockGroup)groupOrdinal;

        this.requiredNumberRemaining = RequiredNumberRemaining;
        this.allowLessThan = AllowLessThan;
        this.allowEqualTo = AllowEqualTo;
        this.allowGreaterThan = AllowGreaterThan;
    }

    /// <summary>
    /// Gets the special group of the blocks to remove.
    /// </summary>
    public SpecialBlockGroup SpecialGroup { get { return this.specialGroup; } }

    /// <summary>
    /// Gets the number of blocks of the specified group that must remain when the player is cleared (generally set to 0 when applicable).
    /// </summary>
    public int RequiredNumberRemaining { get { return this.requiredNumberRemaining; } }

    /// <summary>
    /// Gets a value indicating whether a number of blocks remaining less than the RequiredNumberRemaining is allowed to complete the objective.
    /// </summary>
    public bool AllowLessThan { get { return this.allowLessThan; } }

    /// <summary>
    /// Gets a value indicating whether exactly the number of blocks specified by RequiredNumberRemaining must remain to complete the objective.
    /// </summary>
    public bool AllowEqualTo { get { return this.allowEqualTo; } }

    /// <summary>
    /// Gets a value indicating whether any number of blocks remaining greater than the RequiredNumberRemaining is allowed to complete the objective.
    /// </summary>
    public bool AllowGreaterThan { get { return this.allowGreaterThan; } }


    /// <summary>
    /// A block counts only when it has SpecialGroupData and that data's Type equals the group.
    /// Blocks with no group data never count.
    /// </summary>
    private int GetBlocksRemainingForBoard(GameBoard Board)
    {
        int count = 0;
        foreach (Block item in Board.Blocks)
        {
            if (item.SpecialGroupData != null && item.SpecialGroupData.Type == this.specialGroup)
                count++;
        }
        return count;
    }
    /// <summary>
    /// Sums the per-board counts over Game.Instance.GameBoards, giving 0 when there are no boards.
    /// </summary>
    private int GetTotalBlocksRemaining()
    {
        int count = 0;
        foreach (GameBoard Board in Game.Instance.GameBoards)
        {
            count += GetBlocksRemainingForBoard(Board);
        }
        return count;
    }
    /// <summary>
    /// Returns a value indicating whether this objective has been fulfilled. 
    /// </summary>
    public override bool IsFulfilled
    {
        // Judged on the total across all boards. GetIsFulfilledForBoard judges one board alone
        // against the same target.
        get { return GetOperatorResult(this.GetTotalBlocksRemaining(), this.RequiredNumberRemaining, this.AllowLessThan, this.AllowEqualTo, this.AllowGreaterThan); }
    }

    /// <summary>
    /// Gets a value representing whether this objective was fulfilled by the specified GameBoard.
    /// </summary>
    public override bool GetIsFulfilledForBoard(GameBoard Board)
    {
        return GetOperatorResult(this.GetBlocksRemainingForBoard(Board), this.RequiredNumberRemaining, this.AllowLessThan, this.AllowEqualTo, this.AllowGreaterThan);
    }

    /// <summary>
    /// Gets a description for this objective that can be displayed to the player.
    /// </summary>
    public override string ObjectiveDescription
    {
        get
        {
            // The group name comes from the localization key "SBG_" plus the enum member name, so
            // renaming a member needs a matching key. At a target of zero or below, "less than"
            // and "equal" both mean clearing the group; with "greater than" as well, every count
            // passes and the text is empty.
            if (this.RequiredNumberRemaining <= 0)
            {
                if (this.AllowLessThan || this.AllowEqualTo)
                {
                    if (this.AllowGreaterThan)
                        return string.Empty;
                    else
                        return Language.Current.GetValue("LevelObjective_ClearAll") + " "
                            + Language.Current.GetValue("SBG_" + this.SpecialGroup.ToString()) + " "
                            + Language.Current.GetValue("LevelObjective_Blocks");
                }
                else
                {
                    // With only "greater than" at a target of zero, at least one block of the
                    // group must stay. With no flag set, the text is empty.
                    if (this.AllowGreaterThan)
                        return Language.Current.GetValue("LevelObjective_AtLeastOne") + " "
                            + Language.Current.GetValue("SBG_" + this.SpecialGroup.ToString()) + " "
                            + Language.Current.GetValue("LevelObjective_Block") + " "
                            + Language.Current.GetValue("LevelObjective_Remains");
                    else
                        return string.Empty;
                }
            }
            else
            {
                // "Less than" with "equal" is shown as fewer than target + 1. For example, a
                // target of 4 reads "fewer than 5". All three flags accept every count, so nothing
                // is shown.
                if (this.AllowLessThan)
                {
                    if (this.AllowGreaterThan)
                    {
                        if (this.AllowEqualTo)
                            return string.Empty;
                        else
                            return Language.Current.GetValue("LevelObjective_SomethingOtherThan") + " "
                                + this.RequiredNumberRemaining + " "
                                + Language.Current.GetValue("SBG_" + this.SpecialGroup.ToString()) + " "
                                + Language.Current.GetValue("LevelObjective_Blocks") + " "
                                + Language.Current.GetValue("LevelObjective_Remaining");
                    }
                    else
                        return Language.Current.GetValue("LevelObjective_FewerThan") + " "
                            + (this.RequiredNumberRemaining + (this.AllowEqualTo ? 1 : 0)) + " "
                            + Language.Current.GetValue("SBG_" + this.SpecialGroup.ToString()) + " "
                            + Language.Current.GetValue("LevelObjective_Blocks") + " "
                            + Language.Current.GetValue("LevelObjective_Remaining");
                }
                else
                {
                    // "Greater than" with "equal" is shown as more than target − 1. For example, a
                    // target of 4 reads "more than 3".
                    if (this.AllowGreaterThan)
                        return Language.Current.GetValue("LevelObjective_MoreThan") + " "
                            + (this.RequiredNumberRemaining - (this.AllowEqualTo ? 1 : 0)) + " "
                            + Language.Current.GetValue("SBG_" + this.SpecialGroup.ToString()) + " "
                            + Language.Current.GetValue("LevelObjective_Blocks") + " "
                            + Language.Current.GetValue("LevelObjective_Remaining");
                    else
                        if (this.AllowEqualTo)
                            return Language.Current.GetValue("LevelObjective_Exactly") + " "
                                + this.RequiredNumberRemaining + " "
                                + Language.Current.GetValue("SBG_" + this.SpecialGroup.ToString()) + " "
                                + Language.Current.GetValue("LevelObjective_Blocks") + " "
                                + Language.Current.GetValue("LevelObjective_Remaining");
                        else
                            return string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Reused for every call. All callers share this one instance and see each later update.
    /// </summary>
    private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();
    public override List<ObjectiveProgressDescription> ProgressDescription
    {
        get 
        {
            if (this.tempResult.Count == 0)
                this.tempResult.Add(new ObjectiveProgressDescription());
            this.tempResult[0].Text = this.ObjectiveDescription;
            this.tempResult[0].IsComplete = this.IsFulfilled;
            return this.tempResult;
        }
    }
    public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
    {
        // The all-boards result is written first and then replaced by this board's result in the
        // same shared list, so the order of these two steps matters.
        List<ObjectiveProgressDescription> result = this.ProgressDescription;
        result[0].IsComplete = this.GetIsFulfilledForBoard(Board);
        return result;
    }

    /// <summary>
    /// Serializes the current state of this objective to the provided StringBuilder.
    /// </summary>
    public override void SerializeToStringBuilder(StringBuilder builder)
    {
        builder.Append((int)this.ObjectiveType);
        // Stored as the enum's integer value and read back through the ordinal constructor.
        // Reordering SpecialBlockGroup members changes which group saved data refers to.
        builder.Append(";").Append((int)this.specialGroup);
        builder.Append(";").Append(this.requiredNumberRemaining);
        builder.Append(";").Append(Configuration.WriteBool(this.allowLessThan));
        builder.Append(";").Append(Configuration.WriteBool(this.allowEqualTo));
        builder.Append(";").Append(Configuration.WriteBool(this.allowGreaterThan));
    }

    /// <summary>
    /// Deserializes the next objective from the tokens array.
    /// </summary>
    public static ClearAllBlocksOfSpeciaGroupObjective DeserializeFromString(string[] dataTokens)
    {
        // Defaults used when the values are missing: exactly 0 blocks of the group must remain.
        int number = 0;
        bool lessThan = false;
        bool equalTo = true;
        bool greaterThan = false;

        // The count and flags are read only when all six tokens exist; otherwise the defaults
        // stay.
        if (dataTokens.Length > 5)
        {
            number = Convert.ToInt32(dataTokens[2]);
            lessThan = Configuration.ReadBool(dataTokens[3]);
            equalTo = Configuration.ReadBool(dataTokens[4]);
            greaterThan = Configuration.ReadBool(dataTokens[5]);
        }

        // Token 1 is read unconditionally, so at least two tokens are required. An out-of-range
        // group ordinal is ignored by the constructor.
        return new ClearAllBlocksOfSpeciaGroupObjective(Convert.ToInt32(dataTokens[1]), number, lessThan, equalTo, greaterThan);
    }
}
