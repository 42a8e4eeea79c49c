/*
 * Tracks a goal of making a set number of chains whose block count passes a configurable
 * comparison with a block target. Each board's ChainsByBlockCount maps a chain length to how many
 * such chains were made. Lengths accepted by LevelObjective.GetOperatorResult contribute their
 * counts. The whole-game check sums boards against a chain target scaled by board count, while
 * per-board checks use the raw target. The five settings serialize as semicolon-separated tokens.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class ChainsOfBlockCountObjective : LevelObjective
{
	/// <summary>
	/// Per-board chain target. Only this value is scaled for multiple boards; the block count per
	/// chain is not.
	/// </summary>
	private int requiredChainCount;
	private int requiredBlockCount;
	/// <summary>
	/// These three flags are passed to GetOperatorResult and GetOperatorString together with the
	/// block target.
	/// </summary>
	private bool allowLessThan;
	private bool allowEqualTo;
	private bool allowGreaterThan;

	/// <summary>
	/// One reused entry, so each progress call overwrites the text of the previous one.
	/// </summary>
	private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

	public ChainsOfBlockCountObjective(int requiredChainCount, int requiredBlockCount, bool allowLessThan, bool allowEqualTo, bool allowGreaterThan)
		: base(LevelObjectiveType.X_CHAINS_OF_GTE_Y_BLOCKS)
	{
		this.requiredChainCount = requiredChainCount;
		this.requiredBlockCount = requiredBlockCount;
		this.allowLessThan = allowLessThan;
		this.allowEqualTo = allowEqualTo;
		this.allowGreaterThan = allowGreaterThan;
	}

	public int RequiredChainCount
	{
		get
		{
			// Example: two non-Puzzle boards and a target of 3 chains give 6. RequiredBlockCount
			// stays the same.
			if (Game.Instance.GameBoards.Count > 1 &&
			    !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
			{
				return requiredChainCount * Game.Instance.GameBoards.Count;
			}
			return requiredChainCount;
		}
	}

	public int RequiredBlockCount
	{
		get { return requiredBlockCount; }
	}

	public bool AllowLessThan
	{
		get { return allowLessThan; }
	}

	public bool AllowEqualTo
	{
		get { return allowEqualTo; }
	}

	public bool AllowGreaterThan
	{
		get { return allowGreaterThan; }
	}

	private int GetEligibleItemsForBoard(GameBoard Board)
	{
		int count = 0;
		// Each length key is tested with GetOperatorResult using the block target and flags. For
		// example, with counts {3: 4, 5: 2} and only length 5 accepted, the result is 2.
		foreach (int length in Board.ChainsByBlockCount.Keys)
		{
			if (LevelObjective.GetOperatorResult(length, RequiredBlockCount, AllowLessThan, AllowEqualTo, AllowGreaterThan))
			{
				count += Board.ChainsByBlockCount[length];
			}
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
	
	public override bool IsFulfilled
	{
		get { return GetCountOfEligibleItems() >= RequiredChainCount; }
	}

	public override bool GetIsFulfilledForBoard(GameBoard Board)
	{
		// Compares with the unscaled chain target, so a board qualifies on its own chains.
		return GetEligibleItemsForBoard(Board) >= requiredChainCount;
	}

	public override string ObjectiveDescription
	{
		get
		{
			return Language.Current.GetValue("LevelObjective_Make") + " " + RequiredChainCount + " " +
			       (RequiredChainCount == 1
				       ? Language.Current.GetValue("LevelObjective_Chain")
				       : Language.Current.GetValue("LevelObjective_Chains")) + " " +
			       Language.Current.GetValue("LevelObjective_Of") + " " +
			       LevelObjective.GetOperatorString(AllowLessThan, AllowEqualTo, AllowGreaterThan) + " " +
			       RequiredBlockCount + " " +
			       (RequiredBlockCount == 1
				       ? Language.Current.GetValue("LevelObjective_Block")
				       : Language.Current.GetValue("LevelObjective_Blocks"));
		}
	}

	public override List<ObjectiveProgressDescription> ProgressDescription
	{
		get { return ProgressDescription_Helper(GetCountOfEligibleItems(), RequiredChainCount); }
	}

	/// <summary>
	/// The displayed chain count is clamped to the target. Example: 8 of 6 shows 6 of 6 and is
	/// marked complete.
	/// </summary>
	private List<ObjectiveProgressDescription> ProgressDescription_Helper(int current, int required)
	{
		if (current > required)
		{
			current = required;
		}
		if (tempResult.Count == 0)
		{
			tempResult.Add(new ObjectiveProgressDescription());
		}
		tempResult[0].Text = current + " " + Language.Current.GetValue("LevelObjective_Of") + " " + required + " " +
		                     (required == 1
			                     ? Language.Current.GetValue("LevelObjective_Chain")
			                     : Language.Current.GetValue("LevelObjective_Chains")) + " " +
		                     Language.Current.GetValue("LevelObjective_Of") + " " +
		                     LevelObjective.GetOperatorString(AllowLessThan, AllowEqualTo, AllowGreaterThan) + " " +
		                     RequiredBlockCount + " " +
		                     (RequiredBlockCount == 1
			                     ? Language.Current.GetValue("LevelObjective_Block")
			                     : Language.Current.GetValue("LevelObjective_Blocks"));
		tempResult[0].IsComplete = current >= required;
		return tempResult;
	}

	public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
	{
		return ProgressDescription_Helper(GetEligibleItemsForBoard(Board), requiredChainCount);
	}

	/// <summary>
	/// Produces "type;chains;blocks;less;equal;greater", with each flag written through
	/// Configuration.WriteBool.
	/// </summary>
	public override void SerializeToStringBuilder(StringBuilder builder)
	{
		builder.Append((int) ObjectiveType);
		builder.Append(";").Append(requiredChainCount).Append(";").Append(requiredBlockCount);
		builder.Append(";").Append(Configuration.WriteBool(allowLessThan));
		builder.Append(";").Append(Configuration.WriteBool(allowEqualTo));
		builder.Append(";").Append(Configuration.WriteBool(allowGreaterThan));
	}

	public static ChainsOfBlockCountObjective DeserializeFromString(string[] dataTokens)
	{
		bool allowLess = false;
		bool allowEqual = true;
		bool allowGreater = true;
		// All three flags are read only when six or more tokens are present. Shorter strings keep
		// the defaults set above: less off, equal and greater on.
		if (dataTokens.Length > 5)
		{
			allowLess = Configuration.ReadBool(dataTokens[3]);
			allowEqual = Configuration.ReadBool(dataTokens[4]);
			allowGreater = Configuration.ReadBool(dataTokens[5]);
		}
		return new ChainsOfBlockCountObjective(
			Convert.ToInt32(dataTokens[1]), Convert.ToInt32(dataTokens[2]), allowLess, allowEqual, allowGreater);
	}
}
