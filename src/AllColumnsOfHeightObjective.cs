/*
 * Decides whether every column on every game board holds a number of blocks that passes a
 * comparison against a required height, with three flags choosing which of less-than, equal-to and
 * greater-than count as passing. IsFulfilled asks GetIsFulfilledForBoard about each board and
 * stops at the first failure; the per-board check tallies blocks per column and tests each tally
 * with LevelObjective.GetOperatorResult. Saving writes the type, height and flags separated by
 * semicolons, which DeserializeFromString reads back by position.
 */
using System;
using System.Text;
using System.Collections.Generic;

public class AllColumnsOfHeightObjective : LevelObjective
{
	private int requiredHeight;
	private bool allowLessThan, allowEqualTo, allowGreaterThan;
	
	public AllColumnsOfHeightObjective(int requiredHeight, bool allowLessThan, bool allowEqualTo, bool allowGreaterThan) : base(LevelObjectiveType.ALL_COLUMNS_OF_X_HEIGHT)
	{
		this.requiredHeight = requiredHeight;
		this.allowLessThan = allowLessThan;
		this.allowEqualTo = allowEqualTo;
		this.allowGreaterThan = allowGreaterThan;
	}
	
	public int RequiredHeight
	{
		get { return this.requiredHeight; }
	}
	
	public bool AllowLessThan
	{
		get { return this.allowLessThan; }
	}
	
	public bool AllowEqualTo
	{
		get { return this.allowEqualTo; }
	}
	
	public bool AllowGreaterThan
	{
		get { return this.allowGreaterThan; }
	}
	
	public override bool IsFulfilled
	{
		get
		{
			foreach(GameBoard board in Game.Instance.GameBoards)
			{
				if(!GetIsFulfilledForBoard(board))
				{
					return false;
				}
			}
			return true;
		}
	}
	
	/// <summary>
	/// Shared scratch tally indexed by column and sized to the largest board width; it is zeroed at
	/// the start of each check so counts from an earlier board do not carry over.
	/// </summary>
	private int[] TempCountByColumn = new int[Configuration.BoardMaxWidth];
	public override bool GetIsFulfilledForBoard(GameBoard Board)
	{
		for(int i = 0; i < TempCountByColumn.Length; i++)
		{
			TempCountByColumn[i] = 0;
		}
		
		int column;
		foreach(Block block in Board.Blocks)
		{
			column = block.Column;
			// Blocks whose column falls outside the array are skipped instead of causing an index
			// error.
			if(column >= 0 && column < TempCountByColumn.Length)
			{
				TempCountByColumn[column]++;
			}
		}
		
		// Columns at or beyond the board width are not tested, and a column with no blocks counts
		// as height 0. Example: required 3 with only less-than allowed and tallies 2, 0, 3 fails
		// at the third column because 3 < 3 is false.
		for(int i = 0; i < TempCountByColumn.Length && i < Board.Width; i++)
		{
			if(!GetOperatorResult(TempCountByColumn[i], this.RequiredHeight, this.AllowLessThan,this.AllowEqualTo,this.AllowGreaterThan))
			{
				return false;
			}
		}
		
		return true;
	}
	
	public override string ObjectiveDescription
	{
		get
		{
			return Language.Current.GetValue("LevelObjective_MakeAllColumns")+" "+GetOperatorString(AllowLessThan,AllowEqualTo,AllowGreaterThan)+" "+this.RequiredHeight+" "+Language.Current.GetValue("LevelObjective_Tall");
		}
	}
	
	private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();
	public override List<ObjectiveProgressDescription> ProgressDescription
	{
		get
		{
			if(this.tempResult.Count == 0)
			{
				this.tempResult.Add(new ObjectiveProgressDescription());
			}
			this.tempResult[0].Text = this.ObjectiveDescription;
			this.tempResult[0].IsComplete = this.IsFulfilled;
			
			return this.tempResult;
		}
	}
	
	public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
	{
		List<ObjectiveProgressDescription> result = ProgressDescription;
		// ProgressDescription has just filled the shared entry from all boards; this overwrites
		// only its completion with the result for this board, so the text stays the same but
		// IsComplete is per board.
		result[0].IsComplete = GetIsFulfilledForBoard(Board);
		return result;
	}
	
	public override void SerializeToStringBuilder(StringBuilder builder)
	{
		builder.Append((int)this.ObjectiveType);
		
		builder.Append(";").Append(this.RequiredHeight);
		
		builder.Append(";").Append(Configuration.WriteBool(AllowLessThan));
		builder.Append(";").Append(Configuration.WriteBool(AllowEqualTo));
		builder.Append(";").Append(Configuration.WriteBool(AllowGreaterThan));
	}
	
	public static AllColumnsOfHeightObjective DeserializeFromString(string[] dataTokens)
	{
		// Token 0 holds the type already read by LevelObjective.DeserializeFromString; a missing
		// or non-numeric token throws, which that caller catches and turns into null.
		int requiredHeight = Convert.ToInt32(dataTokens[1]);
		
		bool allowLessThan = Configuration.ReadBool(dataTokens[2]);
		bool allowEqualTo = Configuration.ReadBool(dataTokens[3]);
		bool allowGreaterThan = Configuration.ReadBool(dataTokens[4]);
		
		return new AllColumnsOfHeightObjective(requiredHeight,allowLessThan,allowEqualTo, allowGreaterThan);
	}
}
