/*
 * Defines the shared shape of level objectives and turns their saved text back into objects,
 * together with an AND/OR group of objectives and a progress-line type. Parsing splits the text on
 * '|': text wrapped in BEGIN_AND/END_AND or BEGIN_OR/END_OR becomes a collection whose inner
 * tokens are parsed one by one, otherwise the first token is split on ';' and its leading integer
 * selects the concrete type's reader. Collections write those same markers when saved, and each
 * concrete objective writes its type first. Static helpers turn three comparison flags into an
 * operator symbol and a pass result, and build the clear-method suffix used in clear-count text.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public abstract class LevelObjective
{	
	private readonly LevelObjectiveType objectiveType;
	
	/// <summary>
	/// Not read in this file; a collection that has it set copies true onto each objective added to
	/// it.
	/// </summary>
	public bool InvertHandicapMultiplier = false;
	
	public LevelObjective(LevelObjectiveType type)
	{
		this.objectiveType = type;
	}
	
	public LevelObjectiveType ObjectiveType
	{
		get { return this.objectiveType; }
	}
	
	/// <summary>
	/// Types offered for creation in the editor, in this order; COLLECTION is not among them.
	/// </summary>
	public static IEnumerable<LevelObjectiveType> ObjectiveTypesAvailableThroughEditor
	{
		get
		{
			yield return LevelObjectiveType.BLOCK_CLEAR_COUNT;
			yield return LevelObjectiveType.SPECIFIC_COLOR_BLOCK_CLEAR_COUNT;
			yield return LevelObjectiveType.SPECIFIC_SPECIAL_BLOCK_CLEAR_COUNT;
			yield return LevelObjectiveType.SPECIAL_BLOCK_GROUP_CLEAR_COUNT;
			
			yield return LevelObjectiveType.SCORE;
			
			yield return LevelObjectiveType.X_CHAINS_OF_GTE_Y_BLOCKS;
			yield return LevelObjectiveType.X_COMBOS_OF_GTE_Y_BLOCKS;
			yield return LevelObjectiveType.X_COMBOS_OF_GTE_Y_CHAINS;
			yield return LevelObjectiveType.X_COMBOS_OF_GTE_Y_DEPTH;
			
			yield return LevelObjectiveType.X_BLOCKS_DROPPED;
			
			yield return LevelObjectiveType.ALL_BLOCKS_CLEARED;
			yield return LevelObjectiveType.ALL_BLOCKS_OF_COLOR_CLEARED;
			yield return LevelObjectiveType.ALL_BLOCKS_OF_SPECIAL_TYPE_CLEARED;
			yield return LevelObjectiveType.X_BLOCKS_OF_SPECIAL_GROUP_REMAINING;
			
			yield return LevelObjectiveType.X_DISTINCT_LINE_CLEARS_OF_GTE_Y_SIMULTANEOUS_LINES;
			yield return LevelObjectiveType.X_LINE_CLEARS;
			
			yield return LevelObjectiveType.ALL_COLUMNS_OF_X_HEIGHT;
			
			yield return LevelObjectiveType.UNCHAR_COUNT;
		}
	}
	
	/// <summary>
	/// Returns an objective of the given type with zero targets; any type not listed here,
	/// COLLECTION included, yields null.
	/// </summary>
	public static LevelObjective CreateBlankObjective(LevelObjectiveType objectiveType)
	{
		switch(objectiveType)
		{
		case LevelObjectiveType.BLOCK_CLEAR_COUNT:
			return new BlockClearCountObjective(0, null);
		case LevelObjectiveType.SPECIFIC_COLOR_BLOCK_CLEAR_COUNT:
			return new BlockColorClearCountObjective(0, 0, null);
		case LevelObjectiveType.SPECIFIC_SPECIAL_BLOCK_CLEAR_COUNT:
			return new BlockSpecialTypeClearCountObjective(0, 0, null);
		case LevelObjectiveType.SPECIAL_BLOCK_GROUP_CLEAR_COUNT:
			return new BlockSpecialGroupClearCountObjective(0, SpecialBlockGroup.NONE, null);
		case LevelObjectiveType.SCORE:
			return new ScoreObjective(0, false, true, true);
		case LevelObjectiveType.X_CHAINS_OF_GTE_Y_BLOCKS:
			return new ChainsOfBlockCountObjective(0, 0, false, true, true);
		case LevelObjectiveType.X_COMBOS_OF_GTE_Y_BLOCKS:
			return new CombosOfBlockCountObjective(0, 0, false, true, true);
		case LevelObjectiveType.X_COMBOS_OF_GTE_Y_CHAINS:
			return new CombosOfChainCountObjective(0, 0, false, true, true);
		case LevelObjectiveType.X_COMBOS_OF_GTE_Y_DEPTH:
			return new CombosOfDepthObjective(0, 0, false, true, true);
		case LevelObjectiveType.X_BLOCKS_DROPPED:
			return new BlockDropCountObjective(0);
		case LevelObjectiveType.ALL_BLOCKS_CLEARED:
			return new ClearAllBlocksObjective(0, false, true, false);
		case LevelObjectiveType.ALL_BLOCKS_OF_COLOR_CLEARED:
			return new ClearAllBlocksOfColorObjective(0, 0, false, true, false);
		case LevelObjectiveType.ALL_BLOCKS_OF_SPECIAL_TYPE_CLEARED:
			return new ClearAllBlocksOfSpecialTypeObjective(0, 0, false, true, false);
		case LevelObjectiveType.X_BLOCKS_OF_SPECIAL_GROUP_REMAINING:
			return new ClearAllBlocksOfSpeciaGroupObjective(SpecialBlockGroup.NONE, 0, false, true, false);
		case LevelObjectiveType.X_DISTINCT_LINE_CLEARS_OF_GTE_Y_SIMULTANEOUS_LINES:
			return new LineClearsOfSimultaneousCountObjective(0, 0, false, true, true);
		case LevelObjectiveType.X_LINE_CLEARS:
			return new LineClearsCountObjective(0);
		case LevelObjectiveType.ALL_COLUMNS_OF_X_HEIGHT:
			// The flags follow the constructor's less, equal, greater order, so this blank
			// objective passes only column heights below its target.
			return new AllColumnsOfHeightObjective(0, true, false, false);
		case LevelObjectiveType.UNCHAR_COUNT:
			return new UncharCountObjective(0, false);
		default:
			return null;
		}
	}
	
	public abstract bool IsFulfilled { get; }
	public abstract bool GetIsFulfilledForBoard(GameBoard Board);
	
	public abstract string ObjectiveDescription { get; }
	public abstract List<ObjectiveProgressDescription> ProgressDescription { get; }
	public abstract List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board);
	
	public abstract void SerializeToStringBuilder(StringBuilder builder);
	
	/// <summary>
	/// Any exception thrown while parsing, such as one from a null source, a short token list or a
	/// bad number, is caught, logged with the source text and turned into null.
	/// </summary>
	public static LevelObjective DeserializeFromString(string source)
	{
		try
		{
			string[] tokens = source.Split('|');
			if(tokens.Length == 0)
			{
				return null;
			}
			// A collection needs matching markers at both ends. Example: BEGIN_OR|A|B|END_OR
			// splits into four tokens, and A and B are each parsed in turn as an objective.
			bool isAndCollection = tokens[0] == "BEGIN_AND" && tokens[tokens.Length-1] == "END_AND";
			bool isOrCollection = tokens[0] == "BEGIN_OR" && tokens[tokens.Length-1] == "END_OR";
			if(isAndCollection || isOrCollection)
			{
				// The second argument makes OR collections set InvertHandicapMultiplier, which
				// AddObjective then copies onto every child; AND collections leave their
				// children's flag unchanged.
				LevelObjectiveCollection collection = new LevelObjectiveCollection(isAndCollection, !isAndCollection);
				for(int i = 1; i < tokens.Length-1; i++)
				{
					LevelObjective objective = DeserializeFromString(tokens[i]);
					// Children that fail to parse are dropped, so the collection may hold fewer
					// objectives than the string listed, or none.
					if(objective != null)
					{
						collection.AddObjective(objective);
					}
				}
				
				return collection;
			}
			else
			{
				// Outside a collection only the first '|' token is read. It is split on ';', its
				// first field is the integer type value, and the whole field array goes to the
				// type's own reader.
				string[] dataTokens = tokens[0].Split(';');
				// A value with no matching case falls out of the switch and returns null without
				// logging.
				LevelObjectiveType type = (LevelObjectiveType)Convert.ToInt32(dataTokens[0]);
				switch (type)
				{
				case LevelObjectiveType.BLOCK_CLEAR_COUNT:
					return BlockClearCountObjective.DeserializeFromString(dataTokens);
				case LevelObjectiveType.SPECIFIC_COLOR_BLOCK_CLEAR_COUNT:
					return BlockColorClearCountObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.SPECIFIC_SPECIAL_BLOCK_CLEAR_COUNT:
					return BlockSpecialTypeClearCountObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.SPECIAL_BLOCK_GROUP_CLEAR_COUNT:
					return BlockSpecialGroupClearCountObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.SCORE:
					return ScoreObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.X_CHAINS_OF_GTE_Y_BLOCKS:
					return ChainsOfBlockCountObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.X_COMBOS_OF_GTE_Y_BLOCKS:
					return CombosOfBlockCountObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.X_COMBOS_OF_GTE_Y_CHAINS:
					return CombosOfChainCountObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.X_COMBOS_OF_GTE_Y_DEPTH:
					return CombosOfDepthObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.X_BLOCKS_DROPPED:
					return BlockDropCountObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.ALL_BLOCKS_CLEARED:
					return ClearAllBlocksObjective.DeserializeFromString(dataTokens);
				case LevelObjectiveType.ALL_BLOCKS_OF_COLOR_CLEARED:
					return ClearAllBlocksOfColorObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.ALL_BLOCKS_OF_SPECIAL_TYPE_CLEARED:
					return ClearAllBlocksOfSpecialTypeObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.X_BLOCKS_OF_SPECIAL_GROUP_REMAINING:
					return ClearAllBlocksOfSpeciaGroupObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.X_DISTINCT_LINE_CLEARS_OF_GTE_Y_SIMULTANEOUS_LINES:
					return LineClearsOfSimultaneousCountObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.X_LINE_CLEARS:
					return LineClearsCountObjective.DeserializeFromString (dataTokens);
				case LevelObjectiveType.ALL_COLUMNS_OF_X_HEIGHT:
					return AllColumnsOfHeightObjective.DeserializeFromString(dataTokens);
				case LevelObjectiveType.UNCHAR_COUNT:
					return UncharCountObjective.DeserializeFromString(dataTokens);
				}
			}
		}catch{
			Debug.Log("Could not parse objective: "+source);
		}
		return null;
	}
	/// <summary>
	/// Maps the three flags to a symbol shown in objective text, matching GetOperatorResult case by
	/// case; less and greater together give &lt;&gt;, and all three or none give an empty string.
	/// </summary>
	public static string GetOperatorString(bool AllowLessThan, bool AllowEqualTo, bool AllowGreaterThan)
	{
		if(AllowLessThan)
		{
			if(AllowEqualTo)
			{
				if(AllowGreaterThan)
				{
					return "";
				}
				else
				{
					return "<=";
				}
			}
			else
			{
				if(AllowGreaterThan)
				{
					return "<>";
				}
				else
				{
					return "<";
				}
			}
		}
		else
		{
			if(AllowEqualTo)
			{
				if(AllowGreaterThan)
				{
					return ">=";
				}
				else
				{
					return "=";
				}
			}
			else
			{
				if(AllowGreaterThan)
				{
					return ">";
				}
				else
				{
					return "";
				}
			}
		}
	}
	/// <summary>
	/// Tests Current against Target using the relation the flags allow. Example: Current 4 and
	/// Target 5 with less and equal allowed gives 4 &lt;= 5, which is true; all three flags always
	/// pass, and no flags never pass.
	/// </summary>
	public static bool GetOperatorResult(long Current, int Target, bool AllowLessThan, bool AllowEqualTo, bool AllowGreaterThan)
	{
		if(AllowLessThan)
		{
			if(AllowEqualTo)
			{
				if(AllowGreaterThan)
				{
					return true;
				}
				else
				{
					return Current <= Target;
				}
			}
			else
			{
				if(AllowGreaterThan)
				{
					return Current != Target;
				}
				else
				{
					return Current < Target;
				}
			}
		}
		else
		{
			if(AllowEqualTo)
			{
				if(AllowGreaterThan)
				{
					return Current >= Target;
				}
				else
				{
					return Current == Target;
				}
			}
			else
			{
				if(AllowGreaterThan)
				{
					return Current > Target;
				}
				else
				{
					return false;
				}
			}
		}
	}
	
	/// <summary>
	/// Builds a localized suffix naming the allowed clear methods. The first loop counts only
	/// methods that BlockClearingMethodData marks as eligible for objectives; when all eligible
	/// ones are allowed, or none are, the suffix is empty.
	/// </summary>
	public static string GetProgressStringSuffixForClearMethods(bool[] AllowedClearMethods)
	{
		int numberAllowed = 0, totalAllowed = 0;
		for(int i = 0; i < AllowedClearMethods.Length; i++)
		{
			if(BlockClearingMethodData.Dictionary[(BlockClearingMethod)i].IsEligibleForUseInObjective)
			{
					totalAllowed++;
					if(AllowedClearMethods[i])
					{
						numberAllowed++;
					}
			}
		}
		
		if(numberAllowed == totalAllowed || numberAllowed == 0)
		{
			return string.Empty;
		}
		
		bool firstClearMethodWasAdded = true;
		string result = " "+Language.Current.GetValue("LevelObjective_By");
		
		// This loop checks only the allowed flags, so once a suffix is built, an allowed method
		// that is not eligible is still named in it.
		for(int i = 0; i < AllowedClearMethods.Length; i++)
		{
			if(AllowedClearMethods[i])
			{
				if(firstClearMethodWasAdded)
				{
					firstClearMethodWasAdded = false;
				}
				else
				{
					result += " "+Language.Current.GetValue("LevelObjective_Or");
				}
				// Each method's label is looked up under BCM_ plus its enum name, such as
				// BCM_Chain, and the labels are joined by the localized or word, giving text like
				// by X or Y.
				result += " "+Language.Current.GetValue("BCM_"+((BlockClearingMethod)i).ToString());
			}
		}
		
		return result;
	}
}

/// <summary>
/// Combines child objectives with AND or OR logic, forwarding every query to the children and
/// merging their texts and progress lines.
/// </summary>
public class LevelObjectiveCollection : LevelObjective
{
	private readonly List<LevelObjective> objectives = new List<LevelObjective>();
	/// <summary>
	/// Not used by the checks here; it only makes HasObjectivesOrExtraDisplayStrings true when
	/// non-empty.
	/// </summary>
	public readonly List<string> extraDisplayStrings = new List<string>();
	
	private bool UseAndInsteadOfOr;
	
	public LevelObjectiveCollection(bool UseAndInsteadOfOr, bool InvertHandicapMultiplier) : base(LevelObjectiveType.COLLECTION)
	{
		this.UseAndInsteadOfOr = UseAndInsteadOfOr;
		this.InvertHandicapMultiplier = InvertHandicapMultiplier;
	}
	/// <summary>
	/// Only ever sets the child's flag to true, never back to false, so a child keeps a flag set by
	/// an earlier collection.
	/// </summary>
	public void AddObjective(LevelObjective Objective)
	{
		this.objectives.Add(Objective);
		if(InvertHandicapMultiplier)
		{
			Objective.InvertHandicapMultiplier = true;
		}
	}
	public void AddObjectives(IEnumerable<LevelObjective> Objectives)
	{
		foreach(LevelObjective objective in Objectives)
		{
			AddObjective(objective);
			if(InvertHandicapMultiplier)
			{
				objective.InvertHandicapMultiplier = true;
			}
		}
	}
	public void ClearObjectives()
	{
		this.objectives.Clear();
	}
	/// <summary>
	/// Returns the stored list itself rather than a copy, so it reflects later additions and
	/// clears.
	/// </summary>
	public IEnumerable<LevelObjective> GetObjectives()
	{
		return this.objectives;
	}
	
	public bool HasObjectives
	{
	    get { return this.objectives.Count != 0; }
	}
	
	public bool HasObjectivesOrExtraDisplayStrings
	{
	    get { return this.objectives.Count != 0 || this.extraDisplayStrings.Count != 0; }
	}
	
	public override bool IsFulfilled
	{
	    get
		{
			// An empty collection is never fulfilled, whether it uses AND or OR.
			if(this.objectives.Count == 0)
			{
				return false;
			}
			
			// AND stops at the first unmet child and OR at the first met one; reaching the end
			// means AND found every child met or OR found none met.
			foreach(LevelObjective objective in this.objectives)
			{
				if(this.UseAndInsteadOfOr && !objective.IsFulfilled)
				{
					return false;
				}
				else if(!this.UseAndInsteadOfOr && objective.IsFulfilled)
				{
					return true;
				}
			}
			
			if(UseAndInsteadOfOr)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
	
	public override bool GetIsFulfilledForBoard(GameBoard Board)
	{
		if(this.objectives.Count == 0)
		{
			return false;
		}
		
		// Same short-circuit rules as IsFulfilled, applied to a single board.
		foreach(LevelObjective objective in this.objectives)
		{
			if(this.UseAndInsteadOfOr && !objective.GetIsFulfilledForBoard(Board))
			{
				return false;
			}
			else if(!this.UseAndInsteadOfOr && objective.GetIsFulfilledForBoard(Board))
			{
				return true;
			}
		}
		
		if(UseAndInsteadOfOr)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public override string ObjectiveDescription
	{
	    get
		{
			if(this.objectives.Count == 0)
			{
				return string.Empty;
			}
			else if(this.objectives.Count == 1)
			{
				// A single child's text is returned as is; several are joined with
				// Environment.NewLine in insertion order.
				return this.objectives[0].ObjectiveDescription;
			}
			
			string result = string.Empty;
			bool isFirst = true;
			foreach(LevelObjective objective in this.objectives)
			{
				if(isFirst)
				{
					isFirst = false;
				}
				else
				{
					result += Environment.NewLine;
				}
				result += objective.ObjectiveDescription;
			}
			
			return result;
		}
	}
	
	private List<ObjectiveProgressDescription> tempResult = new List<ObjectiveProgressDescription>();
	public override List<ObjectiveProgressDescription> ProgressDescription
	{
	    get
		{
			// The shared list is cleared on every call, so a list handed out earlier is emptied
			// too. With one child, the child's own list is returned instead. With several, their
			// entries are gathered, and those entries are the same objects each child rewrites on
			// its next call.
			this.tempResult.Clear();
			if(this.objectives.Count == 0)
			{
				return tempResult;
			}
			else if(this.objectives.Count == 1)
			{
				return this.objectives[0].ProgressDescription;
			}
			
			foreach(LevelObjective objective in this.objectives)
			{
				this.tempResult.AddRange(objective.ProgressDescription);
			}
			
			return tempResult;
		}
	}
	
	public override List<ObjectiveProgressDescription> GetProgressDescriptionForBoard(GameBoard Board)
	{
		// Same gathering as ProgressDescription, but each child reports for the given board.
		this.tempResult.Clear();
		if(this.objectives.Count == 0)
		{
			return tempResult;
		}
		else if(this.objectives.Count == 1)
		{
			return this.objectives[0].GetProgressDescriptionForBoard(Board);
		}
		
		foreach(LevelObjective objective in this.objectives)
		{
			this.tempResult.AddRange(objective.GetProgressDescriptionForBoard(Board));
		}
		
		return tempResult;
	}
	
	/// <summary>
	/// Writes the markers the parser expects. For example, two children give
	/// BEGIN_AND|first|second|END_AND, and an empty collection gives BEGIN_AND|END_AND, which
	/// parses back as an empty collection.
	/// </summary>
	public override void SerializeToStringBuilder(StringBuilder builder)
	{
		if(UseAndInsteadOfOr)
		{
			builder.Append("BEGIN_AND");
		}
		else
		{
			builder.Append("BEGIN_OR");
		}
		foreach(LevelObjective objective in this.objectives)
		{
			builder.Append("|");
			objective.SerializeToStringBuilder(builder);
		}
		if(UseAndInsteadOfOr)
		{
			builder.Append("|END_AND");
		}
		else
		{
			builder.Append("|END_OR");
		}
	}
}

/// <summary>
/// One line of progress text plus whether it is complete, with shared colors for showing it.
/// </summary>
public class ObjectiveProgressDescription
{
	/// <summary>
	/// These are public static fields and not readonly, so assigning any of them changes the color
	/// for every later lookup.
	/// </summary>
	public static Color DEFAULT_INCOMPLETE_WIN_OBJECTIVE_COLOR = ColorMath.LightGreen;
	public static Color DEFAULT_COMPLETE_WIN_OBJECTIVE_COLOR = ColorMath.DarkGreen;
	public static Color DEFAULT_IMPOSSIBLE_WIN_OBJECTIVE_COLOR = ColorMath.DarkRed;
	
	public static Color DEFAULT_INCOMPLETE_LOSS_OBJECTIVE_COLOR = ColorMath.LightRed;
	public static Color DEFAULT_COMPLETE_LOSS_OBJECTIVE_COLOR = ColorMath.DarkRed;
	public static Color DEFAULT_IMPOSSIBLE_LOSS_OBJECTIVE_COLOR = ColorMath.DarkGreen;
	
	/// <summary>
	/// Picks a color from completion and from whether completion is still possible. For a win
	/// condition, complete is dark green, still possible is light green and otherwise dark red; a
	/// loss condition uses the loss set, where complete is dark red and impossible is dark green.
	/// </summary>
	public static Color GetColorForProgressDescription(ObjectiveProgressDescription Description, bool IsForWinCondition, bool IsStillPossibleToComplete)
	{
		if(IsForWinCondition)
		{
			if(Description.IsComplete)
			{
				return ObjectiveProgressDescription.DEFAULT_COMPLETE_WIN_OBJECTIVE_COLOR;
			}
			else if(IsStillPossibleToComplete)
			{
				return ObjectiveProgressDescription.DEFAULT_INCOMPLETE_WIN_OBJECTIVE_COLOR;
			}
			else
			{
				return ObjectiveProgressDescription.DEFAULT_IMPOSSIBLE_WIN_OBJECTIVE_COLOR;
			}
		}
		else
		{
			if(Description.IsComplete)
			{
				return ObjectiveProgressDescription.DEFAULT_COMPLETE_LOSS_OBJECTIVE_COLOR;
			}
			else if(IsStillPossibleToComplete)
			{
				return ObjectiveProgressDescription.DEFAULT_INCOMPLETE_LOSS_OBJECTIVE_COLOR;
			}
			else
			{
				return ObjectiveProgressDescription.DEFAULT_IMPOSSIBLE_LOSS_OBJECTIVE_COLOR;
			}
		}
	}
	/// <summary>
	/// Extra lines have no completion state, so only possibility decides between the incomplete and
	/// impossible colors.
	/// </summary>
	public static Color GetColorForExtraDescription(bool IsForWinCondition, bool IsStillPossibleToComplete)
	{
		if(IsForWinCondition)
		{
			if(IsStillPossibleToComplete)
			{
				return ObjectiveProgressDescription.DEFAULT_INCOMPLETE_WIN_OBJECTIVE_COLOR;
			}
			else
			{
				return ObjectiveProgressDescription.DEFAULT_IMPOSSIBLE_WIN_OBJECTIVE_COLOR;
			}
		}
		else
		{
			if(IsStillPossibleToComplete)
			{
				return ObjectiveProgressDescription.DEFAULT_INCOMPLETE_LOSS_OBJECTIVE_COLOR;
			}
			else
			{
				return ObjectiveProgressDescription.DEFAULT_IMPOSSIBLE_LOSS_OBJECTIVE_COLOR;
			}
		}
	}
	
	/// <summary>
	/// Objectives fill in these fields and overwrite them on the same reused instance on each
	/// progress query.
	/// </summary>
	public string Text;
	public bool IsComplete;
}
