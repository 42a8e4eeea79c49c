/*
 * Tracks a goal of clearing a set number of blocks belonging to one special block group, counting
 * only clears made by allowed methods. For each board, the counts under the group in
 * BlockClearCountsBySpecialGroupAndMethod are summed over the allowed methods. The whole-game
 * check totals these sums over every board and compares the total with a target multiplied by
 * board count. Per-board checks keep the raw target. The group is written as its integer value and
 * read back through the ordinal constructor, so it round-trips.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class BlockSpecialGroupClearCountObjective : LevelObjective
{
	/// <summary>
	/// Per-board target; RequiredClearCount scales it for multi-board games.
	/// </summary>
	private int requiredClearCount;

	// ORDER DEPENDENT LOGIC TOO

	private readonly bool[] allowedClearTypes;

	/// <summary>
	/// Public and writable, so changing it redirects both the counting and the localized text.
	/// </summary>
	public SpecialBlockGroup SpecialGroup;

	private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

	public BlockSpecialGroupClearCountObjective(int RequiredClearCount, SpecialBlockGroup SpecialGroup, bool[] AllowedClearMethods)
		: base(LevelObjectiveType.SPECIAL_BLOCK_GROUP_CLEAR_COUNT)
	{
		requiredClearCount = RequiredClearCount;
		this.SpecialGroup = SpecialGroup;
		// Null means every method counts. A supplied array is kept by reference and must have at
		// least BlockClearingMethod.Length entries for the counting loop.
		if (AllowedClearMethods == null)
		{
			allowedClearTypes = new bool[(int)BlockClearingMethod.Length];
			for (int i = 0; i < allowedClearTypes.Length; i++)
			{
				allowedClearTypes[i] = true;
			}
		}
		else
		{
			allowedClearTypes = AllowedClearMethods;
		}
	}

	public BlockSpecialGroupClearCountObjective(int RequiredClearCount, int GroupOrdinal, bool[] AllowedClearMethods)
		: base(LevelObjectiveType.SPECIAL_BLOCK_GROUP_CLEAR_COUNT)
	{
		requiredClearCount = RequiredClearCount;
		// An ordinal outside 0 to SpecialBlockGroup.Length - 1 leaves SpecialGroup at its default
		// enum value of zero, not at the requested group.
		if (GroupOrdinal >= 0 && GroupOrdinal < (int) SpecialBlockGroup.Length)
		{
			SpecialGroup = (SpecialBlockGroup) GroupOrdinal;
		}
		if (AllowedClearMethods == null)
		{
			allowedClearTypes = new bool[(int)BlockClearingMethod.Length];
			for (int i = 0; i < allowedClearTypes.Length; i++)
			{
				allowedClearTypes[i] = true;
			}
		}
		else
		{
			allowedClearTypes = AllowedClearMethods;
		}
	}

	public int RequiredClearCount
	{
		get
		{
			// Only board 0's styles decide scaling. Example: four non-Puzzle boards and a target
			// of 5 give 20.
			if (Game.Instance.GameBoards.Count > 1 &&
			    !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
			{
				return requiredClearCount * Game.Instance.GameBoards.Count;
			}
			return requiredClearCount;
		}
	}

	private int GetBlocksClearedForBoard(GameBoard Board)
	{
		int cleared = 0;
		// Each method from Chain up to Length is counted only if allowed and present in both
		// dictionary levels. Missing keys add nothing.
		for (BlockClearingMethod method = BlockClearingMethod.Chain; method < BlockClearingMethod.Length; ++method)
		{
			if (allowedClearTypes[(int) method] &&
			    Board.BlockClearCountsBySpecialGroupAndMethod.ContainsKey(SpecialGroup) &&
			    Board.BlockClearCountsBySpecialGroupAndMethod[SpecialGroup].ContainsKey(method))
			{
				cleared += Board.BlockClearCountsBySpecialGroupAndMethod[SpecialGroup][method];
			}
		}
		return cleared;
	}

	private int GetTotalBlocksCleared()
	{
		int cleared = 0;
		foreach (GameBoard board in Game.Instance.GameBoards)
		{
			cleared += GetBlocksClearedForBoard(board);
		}
		return cleared;
	}

	public override bool IsFulfilled
	{
		get { return GetTotalBlocksCleared() >= RequiredClearCount; }
	}

	public override bool GetIsFulfilledForBoard(GameBoard Board)
	{
		// Uses the unscaled field, so one board meets the goal on its own count alone.
		return GetBlocksClearedForBoard(Board) >= requiredClearCount;
	}

	public override string ObjectiveDescription
	{
		get
		{
			// The group name is looked up under the key "SBG_" followed by the enum member name.
			// The singular block word is used only when the target is exactly 1.
			return Language.Current.GetValue("LevelObjective_Clear") + " " + RequiredClearCount + " " + Language.Current.GetValue("SBG_" + SpecialGroup.ToString()) + " " +
			       (RequiredClearCount == 1
				       ? Language.Current.GetValue("LevelObjective_Block")
				       : Language.Current.GetValue("LevelObjective_Blocks")) +
			       LevelObjective.GetProgressStringSuffixForClearMethods(
				       allowedClearTypes);
		}
	}

	public override List<ObjectiveProgressDescription> ProgressDescription
	{
		get { return ProgressDescription_Helper(GetTotalBlocksCleared(), RequiredClearCount); }
	}

	/// <summary>
	/// Clamps the shown count to the target. Example: 7 cleared of 5 displays 5 of 5 and sets
	/// IsComplete.
	/// </summary>
	private List<ObjectiveProgressDescription> ProgressDescription_Helper(int ClearedCount, int required)
	{
		if (ClearedCount > required)
		{
			ClearedCount = required;
		}
		if (tempResult.Count == 0)
		{
			tempResult.Add(new ObjectiveProgressDescription());
		}
		tempResult[0].Text = Language.Current.GetValue("LevelObjective_Cleared") + " " + ClearedCount + " " + Language.Current.GetValue("SBG_" + SpecialGroup.ToString()) + " " +
		                     (required == 1
			                     ? Language.Current.GetValue("LevelObjective_Block")
			                     : Language.Current.GetValue("LevelObjective_Blocks")) + " " +
		                     Language.Current.GetValue("LevelObjective_Of") + " " + required +
		                     LevelObjective.GetProgressStringSuffixForClearMethods(allowedClearTypes);
		tempResult[0].IsComplete = ClearedCount >= required;
		return tempResult;
	}

	public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
	{
		return ProgressDescription_Helper(GetBlocksClearedForBoard(Board), requiredClearCount);
	}

	/// <summary>
	/// Produces "type;count;group", plus ";i,j" listing allowed method indices. The list is written
	/// only when some methods are allowed but not all, so all-allowed objectives omit the fourth
	/// token.
	/// </summary>
	public override void SerializeToStringBuilder(StringBuilder builder)
	{
		builder.Append((int) ObjectiveType);
		builder.Append(";").Append(requiredClearCount);
		builder.Append(";").Append((int) SpecialGroup);
		bool allowAny = true;
		bool anyAllowed = false;
		for (int i = 0; i < allowedClearTypes.Length; ++i)
		{
			if (!allowedClearTypes[i])
			{
				allowAny = false;
			}
			else
			{
				anyAllowed = true;
			}
		}
		if (anyAllowed && !allowAny)
		{
			builder.Append(";");
			bool first = true;
			for (int i = 0; i < allowedClearTypes.Length; ++i)
			{
				if (allowedClearTypes[i])
				{
					if (first)
					{
						first = false;
					}
					else
					{
						builder.Append(",");
					}
					builder.Append(i.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Without a fourth token, null is passed and the constructor enables every method. With one,
	/// only the listed indices are enabled. Bad numbers throw from Convert.ToInt32 or from the
	/// array index.
	/// </summary>
	public static BlockSpecialGroupClearCountObjective DeserializeFromString(string[] DataTokens)
	{
		bool[] clearMethods = null;
		if (DataTokens.Length > 3)
		{
			clearMethods = new bool[(int)BlockClearingMethod.Length];
			string[] methods = DataTokens[3].Split(new[] {','});
			foreach (string method in methods)
			{
				clearMethods[Convert.ToInt32(method)] = true;
			}
		}
		return new BlockSpecialGroupClearCountObjective(Convert.ToInt32(DataTokens[1]),
			Convert.ToInt32(DataTokens[2]), clearMethods);
	}
}
