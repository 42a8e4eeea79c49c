/*
 * Tracks a goal of dropping a set number of blocks, read from each board's TotalBlocksDropped. The
 * whole-game check sums all boards and compares the total with a target scaled by board count,
 * unless the first board has the Puzzle style. The per-board check uses the unscaled target.
 * Progress text lives in one reused list entry, and the objective serializes as "type;count".
 */
using System;
using System.Collections.Generic;
using System.Text;

public class BlockDropCountObjective : LevelObjective
{
	private int requiredDropCount;

	/// <summary>
	/// A single reused entry, so each progress call overwrites the text the previous call returned.
	/// </summary>
	private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

	public BlockDropCountObjective(int requiredDropCount)
		: base(LevelObjectiveType.X_BLOCKS_DROPPED)
	{
		this.requiredDropCount = requiredDropCount;
	}

	public int RequiredDropCount
	{
		get
		{
			// Example: two non-Puzzle boards and a target of 25 give 50. A single board keeps 25.
			if (Game.Instance.GameBoards.Count > 1 && !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
			{
				return requiredDropCount * Game.Instance.GameBoards.Count;
			}
			return requiredDropCount;
		}
	}

	private int GetTotalBlocksDropped()
	{
		int dropped = 0;
		foreach (GameBoard board in Game.Instance.GameBoards)
		{
			dropped += board.TotalBlocksDropped;
		}
		return dropped;
	}

	public override bool IsFulfilled
	{
		get { return GetTotalBlocksDropped() >= RequiredDropCount; }
	}

	public override bool GetIsFulfilledForBoard(GameBoard Board)
	{
		// Uses the raw field, so each board is held to the unscaled target.
		return Board.TotalBlocksDropped >= requiredDropCount;
	}

	public override string ObjectiveDescription
	{
		get
		{
			return Language.Current.GetValue("LevelObjective_Drop") + " " + RequiredDropCount + " " +
			       (RequiredDropCount == 1
				       ? Language.Current.GetValue("LevelObjective_Block")
				       : Language.Current.GetValue("LevelObjective_Blocks"));
		}
	}

	public override List<ObjectiveProgressDescription> ProgressDescription
	{
		get { return ProgressDescription_Helper(GetTotalBlocksDropped(), RequiredDropCount); }
	}

	/// <summary>
	/// Clamps the displayed count, so 30 dropped of 25 reads as 25 of 25.
	/// </summary>
	private List<ObjectiveProgressDescription> ProgressDescription_Helper(int droppedCount, int required)
	{
		if (droppedCount > required)
		{
			droppedCount = required;
		}
		if (tempResult.Count == 0)
		{
			tempResult.Add(new ObjectiveProgressDescription());
		}
		tempResult[0].Text = droppedCount + " " + Language.Current.GetValue("LevelObjective_Of") + " " + required + " " +
		                     (required == 1
			                     ? Language.Current.GetValue("LevelObjective_Block")
			                     : Language.Current.GetValue("LevelObjective_Blocks")) + " " +
		                     Language.Current.GetValue("LevelObjective_Dropped");
		tempResult[0].IsComplete = droppedCount >= required;
		return tempResult;
	}

	public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
	{
		return ProgressDescription_Helper(Board.TotalBlocksDropped, requiredDropCount);
	}

	public override void SerializeToStringBuilder(StringBuilder builder)
	{
		builder.Append((int) ObjectiveType);
		builder.Append(";").Append(requiredDropCount);
	}

	/// <summary>
	/// Only token 1, the count, is read. Token 0 is the type.
	/// </summary>
	public static BlockDropCountObjective DeserializeFromString(string[] dataTokens)
	{
		return new BlockDropCountObjective
			(Convert.ToInt32(dataTokens[1]));
	}
}
