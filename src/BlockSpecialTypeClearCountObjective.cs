/*
 * Tracks a goal of clearing a set number of blocks of one special block type, counting only clears
 * by allowed methods. Each board's BlockClearCountsBySpecialTypeAndMethod entry for the type is
 * summed over the allowed methods. The whole-game check then totals every board against a target
 * multiplied by board count, unless the first board is a Puzzle board. Per-board checks use the
 * raw target. Progress text reuses a single list entry, and serialization writes the type as an
 * integer that the ordinal constructor reads back.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class BlockSpecialTypeClearCountObjective : LevelObjective
{
	/// <summary>
	/// Per-board target. The RequiredClearCount property returns the scaled whole-game value.
	/// </summary>
	private int requiredClearCount;

	// ORDER DEPENDENT LOGIC TOO

	private readonly bool[] allowedClearTypes;

	private SpecialBlockType specialType;

	/// <summary>
	/// A single entry reused across calls, so a returned list changes on the next progress request.
	/// </summary>
	private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();

	public BlockSpecialTypeClearCountObjective(int requiredClearCount, SpecialBlockType specialType, bool[] allowedClearMethods)
		: base(LevelObjectiveType.SPECIFIC_SPECIAL_BLOCK_CLEAR_COUNT)
	{
		this.requiredClearCount = requiredClearCount;
		this.specialType = specialType;
		// Null enables every clearing method. A given array is stored by reference and is indexed
		// by method up to BlockClearingMethod.Length.
		if (allowedClearMethods == null)
		{
			allowedClearTypes = new bool[(int)BlockClearingMethod.Length];
			for (int i = 0; i < allowedClearTypes.Length; i++)
			{
				allowedClearTypes[i] = true;
			}
		}
		else
		{
			allowedClearTypes = allowedClearMethods;
		}
	}

	public BlockSpecialTypeClearCountObjective(int requiredClearCount, int typeOrdinal, bool[] allowedClearMethods)
		: base(LevelObjectiveType.SPECIFIC_SPECIAL_BLOCK_CLEAR_COUNT)
	{
		this.requiredClearCount = requiredClearCount;
		// Out-of-range ordinals leave specialType at the enum's zero value, and no error is
		// raised.
		if (typeOrdinal >= 0 && typeOrdinal < (int) SpecialBlockType.Length)
		{
			specialType = (SpecialBlockType) typeOrdinal;
		}
		if (allowedClearMethods == null)
		{
			allowedClearTypes = new bool[(int)BlockClearingMethod.Length];
			for (int i = 0; i < allowedClearTypes.Length; i++)
			{
				allowedClearTypes[i] = true;
			}
		}
		else
		{
			allowedClearTypes = allowedClearMethods;
		}
	}

	public int RequiredClearCount
	{
		get
		{
			// Example: three non-Puzzle boards and a target of 4 give 12. A Puzzle first board
			// keeps 4 regardless of board count.
			if (Game.Instance.GameBoards.Count > 1 &&
			    !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
			{
				return requiredClearCount * Game.Instance.GameBoards.Count;
			}
			return requiredClearCount;
		}
	}

	public SpecialBlockType SpecialType
	{
		get { return specialType; }
	}

	private int GetBlocksClearedForBoard(GameBoard Board)
	{
		int cleared = 0;
		// Sums only the allowed methods that appear under this type on the board. Absent
		// dictionary keys contribute zero.
		for (BlockClearingMethod method = BlockClearingMethod.Chain; method < BlockClearingMethod.Length; ++method)
		{
			if (allowedClearTypes[(int) method] &&
			    Board.BlockClearCountsBySpecialTypeAndMethod.ContainsKey(SpecialType) &&
			    Board.BlockClearCountsBySpecialTypeAndMethod[SpecialType].ContainsKey(method))
			{
				cleared += Board.BlockClearCountsBySpecialTypeAndMethod[SpecialType][method];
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
		// Per-board fulfilment compares against the unscaled field.
		return GetBlocksClearedForBoard(Board) >= requiredClearCount;
	}

	public override string ObjectiveDescription
	{
		get
		{
			// The type name comes from the key "SBT_" plus the enum member name. Block is singular
			// only for a target of exactly 1.
			return Language.Current.GetValue("LevelObjective_Clear") + " " + RequiredClearCount + " " + Language.Current.GetValue("SBT_" + SpecialType.ToString()) + " " +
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
	/// Clamps the count for display. Example: 9 cleared of 4 shows 4 of 4 and marks the entry
	/// complete.
	/// </summary>
	private List<ObjectiveProgressDescription> ProgressDescription_Helper(int clearedCount, int required)
	{
		if (clearedCount > required)
		{
			clearedCount = required;
		}
		if (tempResult.Count == 0)
		{
			tempResult.Add(new ObjectiveProgressDescription());
		}
		tempResult[0].Text = Language.Current.GetValue("LevelObjective_Cleared") + " " + clearedCount + " " + Language.Current.GetValue("SBT_" + SpecialType.ToString()) + " " +
		                     (required == 1
			                     ? Language.Current.GetValue("LevelObjective_Block")
			                     : Language.Current.GetValue("LevelObjective_Blocks")) + " " +
		                     Language.Current.GetValue("LevelObjective_Of") + " " + required +
		                     LevelObjective.GetProgressStringSuffixForClearMethods(allowedClearTypes);
		tempResult[0].IsComplete = clearedCount >= required;
		return tempResult;
	}

	public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
	{
		return ProgressDescription_Helper(GetBlocksClearedForBoard(Board), requiredClearCount);
	}

	/// <summary>
	/// Produces "type;count;specialType", optionally followed by ";i,j" listing allowed method
	/// indices. The list appears only when at least one but not every method is allowed.
	/// </summary>
	public override void SerializeToStringBuilder(StringBuilder builder)
	{
		builder.Append((int) ObjectiveType);
		builder.Append(";").Append(requiredClearCount);
		builder.Append(";").Append((int) SpecialType);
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
	/// A missing fourth token yields null, which the constructor treats as all methods allowed.
	/// Listed indices are set true and the rest stay false. Malformed numbers or out-of-range
	/// indices throw.
	/// </summary>
	public static BlockSpecialTypeClearCountObjective DeserializeFromString(string[] dataTokens)
	{
		bool[] clearMethods = null;
		if (dataTokens.Length > 3)
		{
			clearMethods = new bool[(int)BlockClearingMethod.Length];
			string[] methods = dataTokens[3].Split(new[] {','});
			foreach (string method in methods)
			{
				clearMethods[Convert.ToInt32(method)] = true;
			}
		}
		return new BlockSpecialTypeClearCountObjective(Convert.ToInt32(dataTokens[1]),
			Convert.ToInt32(dataTokens[2]), clearMethods);
	}
}
