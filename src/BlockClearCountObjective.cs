/*
 * Counts blocks cleared through a chosen set of clearing methods and compares the count with a
 * required number. A board's count sums its BlockClearCountsByMethod entries for allowed methods
 * only, and the overall count sums every board. Overall checks and texts scale the requirement by
 * the number of boards in non-puzzle multi-board games, while per-board checks and texts use the
 * unscaled number. Saving writes the type and the required count, plus the allowed method indices
 * only when some but not all methods are allowed.
 */
using System;
using System.Text;
using System.Collections.Generic;

public class BlockClearCountObjective : LevelObjective
{
	private int requiredClearCount;
	/// <summary>
	/// One flag per BlockClearingMethod value, indexed by its integer value. A null constructor
	/// argument yields all true, while a non-null array is stored as given, so later changes the
	/// caller makes to it show through here.
	/// </summary>
	private readonly bool[] allowedClearTypes;

	public BlockClearCountObjective(int requiredClearCount, bool[] allowedClearMethods) : base(LevelObjectiveType.BLOCK_CLEAR_COUNT)
	{
		this.requiredClearCount = requiredClearCount;
		if(allowedClearMethods == null)
		{
			allowedClearTypes = new bool[(int)BlockClearingMethod.Length];
			for(int i = 0; i < allowedClearTypes.Length;i++)
			{
				allowedClearTypes[i] = true;
			}
		}
		else
		{
			allowedClearTypes = allowedClearMethods;
		}
	}
	
	private int RequiredClearCount
	{
		get
		{
			// Only the first board's styles decide whether this is a puzzle. Example: a
			// requirement of 10 with two boards outside puzzle mode becomes 20.
			if(Game.Instance.GameBoards.Count > 1 && !Game.Instance.GameBoards[0].GameStyles.Contains(GameStyle.Puzzle))
			{
				return requiredClearCount * Game.Instance.GameBoards.Count;
			}
			else
			{
				return requiredClearCount;
			}
		}
	}

	private int GetBlocksClearedForBoard(GameBoard Board)
	{
		int result = 0;
		for (BlockClearingMethod method = BlockClearingMethod.Chain; method < BlockClearingMethod.Length; method++)
		{
			if (this.allowedClearTypes[(int)method])
			{
				// Methods a board has never recorded are absent from the dictionary and add
				// nothing.
				if (Board.BlockClearCountsByMethod.ContainsKey(method))
				{
					result += Board.BlockClearCountsByMethod[method];
				}
			}
		}
		return result;
	}
	private int GetTotalBlocksCleared()
	{
		int result = 0;
		foreach(GameBoard board in Game.Instance.GameBoards)
		{
			result += GetBlocksClearedForBoard(board);
		}
		return result;
	}

	public override bool IsFulfilled
	{
		get
		{
		    return this.GetTotalBlocksCleared() >= this.RequiredClearCount;
		}
	}
	
	public override bool GetIsFulfilledForBoard(GameBoard Board)
	{
		// Compares with the raw field, not the scaled RequiredClearCount, so each board needs the
		// full unscaled amount on its own.
		return GetBlocksClearedForBoard(Board) >= requiredClearCount;
	}

	public override string ObjectiveDescription
	{
		get
		{
		    return Language.Current.GetValue("LevelObjective_Clear")+" "+this.RequiredClearCount+" "+(this.RequiredClearCount == 1 ? Language.Current.GetValue("LevelObjective_Block") : Language.Current.GetValue("LevelObjective_Blocks"))+LevelObjective.GetProgressStringSuffixForClearMethods(allowedClearTypes);
		}
	}
	
	public override List<ObjectiveProgressDescription> ProgressDescription
	{
		get
		{
			return this.ProgressDescription_Helper(this.GetTotalBlocksCleared(), this.RequiredClearCount);
		}
	}
	private List<ObjectiveProgressDescription> ProgressDescription_Helper(int clearedCount, int required)
	{
		// Clamps the shown count so the text never reads more than the target; for example, 25
		// cleared of 20 shows 20 of 20.
		if(clearedCount > required)
		{
			clearedCount = required;
		}
		// The single entry is reused by every call, so callers get the same list and the same
		// entry object each time.
		if(this.tempResult.Count == 0)
		{
			tempResult.Add(new ObjectiveProgressDescription());
		}
		this.tempResult[0].Text = Language.Current.GetValue("LevelObjective_Cleared")+" "+clearedCount+" "+(required == 1 ? Language.Current.GetValue("LevelObjective_Block") : Language.Current.GetValue("LevelObjective_Blocks"))+" "+Language.Current.GetValue("LevelObjective_Of")+" "+required+LevelObjective.GetProgressStringSuffixForClearMethods(allowedClearTypes);
		this.tempResult[0].IsComplete = clearedCount >= required;
		
		return this.tempResult;
	}
	
	private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();
	public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
	{
		return ProgressDescription_Helper(GetBlocksClearedForBoard(Board), requiredClearCount);
	}

	public override void SerializeToStringBuilder(StringBuilder builder)
	{
		builder.Append((int)this.ObjectiveType);

		builder.Append(";").Append(this.requiredClearCount);

		//determine if we should save the allowed clear types
		bool allowAny = true;
		bool anyAllowed = false;
		for (int i = 0; i < this.allowedClearTypes.Length; i++)
		{
			if (this.allowedClearTypes[i] == false)
			{
				allowAny = false;
			}
			else
			{
				anyAllowed = true;
			}
		}

		//if not all are allowed, save the index#s of the ones that are allowed
		if (anyAllowed && !allowAny)
		{
			builder.Append(";");
			bool isFirst = true;
			for (int i = 0; i < this.allowedClearTypes.Length; i++)
			{
				if (this.allowedClearTypes[i])
				{
					if (isFirst)
					{
						isFirst = false;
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

	public static BlockClearCountObjective DeserializeFromString(string[] dataTokens)
	{
		int requiredClearCount = Convert.ToInt32(dataTokens[1]);

		bool[] allowedClearTypes = null;
		// Methods not listed stay false; a non-numeric or out-of-range index throws, which the
		// calling parser catches.
		if (dataTokens.Length > 2) //the allowed types are optional
		{
			allowedClearTypes = new bool[(int)BlockClearingMethod.Length];
			string[] allowedClearTypeTokens = dataTokens[2].Split(',');
			foreach (string allowedClearTypeToken in allowedClearTypeTokens)
			{
				allowedClearTypes[Convert.ToInt32(allowedClearTypeToken)] = true;
			}
		}

		return new BlockClearCountObjective(requiredClearCount, allowedClearTypes);
	}
}
