/*
 * A command is a type, a target cycle, a board index and a session index, plus up to four payload
 * arrays whose meaning depends on the type. Create and CreateFromStateString take instances from
 * one shared static pool, and Release hands them back. Execute applies a command to a board,
 * reading its arguments from IntData or BoolData; when those arrays are missing or too short, it
 * does nothing. CreateStateString and CreateFromStateString convert a command to and from eight
 * '|'-separated fields, with array items joined by '#'.
 */
using System;
using System.Text;

/// <summary>
/// A single command sent from a player to something in the game engine (a board, the user interface, etc).
/// </summary>
public class GameCommand
{
	public GameCommand()
	{
		
	}
	
	public GameCommandType Type;

	/// <summary>
	/// The cycle number when the command should be executed.  This cycle number is
	/// not *absolute*, but instead, it is relative to the start of the game.  So,
	/// the absolute cycle the command targets will be something like:  the CycleBeforeStart
	/// plus the GameCycleToExecute
	/// </summary>
	public int GameCycleToExecute;
	/// <summary>
	/// A byte, so board indexes range from 0 to 255.
	/// </summary>
	public byte BoardIndex;

/// <summary>
/// used for networking - so we can tell if a command is left over from an older
/// network game session that has already ended
/// </summary>
	public int GameSessionIndex;
	/// <summary>
	/// Payload arrays. The Fill methods store the caller's array itself, and the Get methods index
	/// into it with no bounds check.
	/// </summary>
	public bool[] BoolData;
	public string[] StringData;
	public int[] IntData;
	public long[] LongData;

	/// <summary>
	/// Static, so every command in the program shares this one pool.
	/// </summary>
	private static readonly GameCommandAllocationPool pool = new GameCommandAllocationPool();

	/// <summary>
	/// Instead of using the {} object initializer syntax, which creates garbage, simply create commands using this function,
	///   which pulls from a pool to minimize the amount of garbage being created at runtime.
	/// </summary>
	public static GameCommand Create(GameCommandType Type, int GameCycleToExecute, byte BoardIndex, int GameSessionIndex)
	{
		// The pool clears a recycled instance's fields, so the payload arrays start out null and
		// must be filled after Create.
		var gameCommand = pool.GetNextFreeItem();
		gameCommand.Type = Type;
		gameCommand.GameCycleToExecute= GameCycleToExecute;
		gameCommand.BoardIndex= BoardIndex;
		gameCommand.GameSessionIndex= GameSessionIndex;
		return gameCommand;
	}

	/// <summary>
	/// Whenever possible, release commands back to the pool for later re-use instead of letting them
	///   land in garbage collection.
	/// </summary>
	public static void Release(GameCommand command)
	{
		// A released command can be handed out again by the next Create or CreateFromStateString,
		// so the caller must stop using it.
		pool.Release(command);
	}

	public void Execute(GameBoard Board)
	{
		switch (Type)
		{
			case GameCommandType.GarbageDrops:
				if (IntData != null && IntData.Length >= 1)
				{
					// Next(0, Width) picks a start column from 0 to Width-1, using the board's
					// block-generation random source.
					var firstColumn = Board.RandomForGeneratingBlocks.Next(0, Board.Width);
					var newY = -141000;
					var newX = firstColumn;
					for (var i = 0; i < IntData.Length; i++ )
					{
                        var sbGroup = (SpecialBlockGroup)IntData[i];
                        var newBlock = Board.CreateSpecialBlock(newX * Configuration.BlockSizeSim, newY, newX, sbGroup);

                        Board.AddBlock(newBlock, false, true);
                        // Blocks are laid left to right and wrap at the board edge. Each time
                        // placement comes back to the first column, the next row sits one block
                        // higher. With width 6 and first column 4, blocks go to columns 4, 5, 0,
                        // 1, 2, 3, and the seventh goes back to column 4 one BlockSizeSim higher.
                        newX++;
						if (newX >= Board.Width) { newX = 0; }
						if (newX == firstColumn) { newY -= Configuration.BlockSizeSim; }
					}
				}
				break;
			case GameCommandType.SpeedUp:
				if (IntData != null && IntData.Length >= 1)
				{
					// The value is added, so it may be negative, but the result never drops below
					// 1.
					Board.BlockFallSpeedIncrease += IntData[0];
					if (Board.BlockFallSpeedIncrease < 1) { Board.BlockFallSpeedIncrease = 1; }
				}
				break;
			// Each entry in IntData is a color index that explodes at most one block. Indices
			// outside AllColors are skipped.
			case GameCommandType.VaporizeByColor:
				if (IntData != null && IntData.Length >= 1)
				{
					BlockColor color;
					int colorIndex = 0;
					Block block = null;
					for (int j = 0; j < IntData.Length; j++)
					{
						colorIndex = IntData[j];
						if (colorIndex < 0 || colorIndex >= BlockColor.AllColors.Count)
						{
							continue;
						}
						
						color = BlockColor.AllColors[colorIndex];
						block = null;
						foreach (Block candidateBlock in Board.Blocks)
						{
							
							// A block is passed over if it is already dying (DyingCountRemaining
							// of 0 or more), is in a chain, has a different color, or is special.
							if (candidateBlock.DyingCountRemaining >= 0 ||
								candidateBlock.CurrentChain != null ||
								(candidateBlock.BlockColor) != color ||
								candidateBlock.Special != SpecialBlockType.None)
							{
								continue;
							}
							
							// The block chosen is the one in the column with the lowest
							// ColumnDireLevels value. Ties go to the smallest YSim.
							if (block == null)
							{
								block = candidateBlock;
							}
							else if (Board.ColumnDireLevels[candidateBlock.Column] < Board.ColumnDireLevels[block.Column])
							{
								block = candidateBlock;
							}
							else if (Board.ColumnDireLevels[candidateBlock.Column] == Board.ColumnDireLevels[block.Column] && candidateBlock.YSim < block.YSim)
							{
								block = candidateBlock;
							}
						}
						
						if (block != null)
						{
							// Setting the count to 0 marks the block as dying, so the filter above
							// skips it. A repeated color index therefore takes the next best
							// block, not the same one.
							block.DyingCountRemaining = 0;
							
							block.Explode();
						}
					}
				} 
				break;
            case GameCommandType.BlockChangedDirection:
                if (IntData != null && IntData.Length >= 2)
                {
                    var direction = (BlockDirection)IntData[0];
                    var blockID = IntData[1];

                    // This return leaves Execute entirely when the ID is unknown. IntData[0] is
                    // the direction and IntData[1] is the block ID.
                    if (!Board.BlocksByID.ContainsKey(blockID)) return;
                    var block = Board.BlocksByID[blockID];

                    if (block.Direction != direction)
                        block.SetDirection(direction);
                }
                break;

            case GameCommandType.BlockEmission:
                if (IntData != null && IntData.Length >= 1)
                {
                    var blockID = IntData[0];
                    if (!Board.BlocksByID.ContainsKey(blockID)) return;
                    var block = Board.BlocksByID[blockID];
                    block.DoPlayerEmission();
                }
                break;
            case GameCommandType.SetFastForwards:
				if(BoolData != null && BoolData.Length >= 2)
				{
                    // BoolData[0] turns fast-forward on or off, and BoolData[1] is passed on as
                    // the flag to advance the UI.
                    var isFastForwarding = BoolData[0];
				    var advanceUi = BoolData[1];

				    Board.SetIsFastForwarding(isFastForwarding, advanceUi, "GC", false);
				}
				break;
			case GameCommandType.ClaimVictoryOrDefeat:
				if(BoolData != null && BoolData.Length >= 1)
				{
					var victory = BoolData[0];
					Board.SetGameOver(victory);
				}
				break;
			case GameCommandType.SetGameOver:
				if(BoolData != null && BoolData.Length >= 2)
				{
					var askConfirmFromPlayers = BoolData[1];
					var victory = BoolData[0];
                    // A board that is already over ignores the command, so AfterGameOver runs only
                    // once however many of these arrive.
                    if (Board.IsGameOver) return;

                    Board.IsGameOver = true;
                    Board.IsVictory = victory;
					Board.AfterGameOver(askConfirmFromPlayers, false);
				}
				break;
		}
	}
	
	
	
	public void FillBool(params bool[] FillData)
	{
		BoolData = FillData;
	}

	public void FillString(params string [] FillData)
	{
		StringData = FillData;
	}

	public void FillInt(params int [] FillData)
	{
		IntData = FillData;
	}

	public void FillLong(params long [] FillData)
	{
		LongData = FillData;
	}
	
	public bool GetBool(int index)
	{
		return BoolData[index];
	}

	public int GetInt(int index)
	{
		return IntData[index];
	}

	public string GetString(int index)
	{
		return StringData[index];
	}

	public string CreateStateString()
	{
		// A command with no bool, int or string data becomes an empty string, and
		// CreateFromStateString reads that back as null.
		if (BoolData == null && IntData == null && StringData == null)
		{
			return string.Empty;
		}

		var sbCommand = new StringBuilder();

		// The field order is Type|Cycle|Board|bools|ints|longs|strings|Session. For example, type
		// 5, cycle 120, board 1, ints 3 and 4, and session 0 give "5|120|1||3#4|||0".
		sbCommand.Append(((UInt16)Type).ToString());
		sbCommand.Append("|");

		sbCommand.Append(GameCycleToExecute);
		sbCommand.Append("|");

		sbCommand.Append(BoardIndex);
		sbCommand.Append("|");

		if (BoolData != null)
		{
			bool bFirst = true;
			foreach (bool boolValue in BoolData)
			{
				if (bFirst) { bFirst = false; }
				else { sbCommand.Append("#"); }
				sbCommand.Append(Configuration.WriteBool(boolValue));
			}
		}
		sbCommand.Append("|");


		if (IntData != null)
		{
			bool bFirst = true;
			foreach (int intValue in IntData)
			{
				if (bFirst) { bFirst = false; }
				else { sbCommand.Append("#"); }
				sbCommand.Append(intValue.ToString());
			}
		}
		sbCommand.Append("|");


		if (LongData != null)
		{
			bool bFirst = true;
			foreach (long longValue in LongData)
			{
				if (bFirst) { bFirst = false; }
				else { sbCommand.Append("#"); }
				sbCommand.Append(longValue.ToString());
			}
		}
		sbCommand.Append("|");


		if (StringData != null)
		{
			bool bFirst = true;
			foreach (string stringValue in StringData)
			{
				if (bFirst) { bFirst = false; }
				else { sbCommand.Append("#"); }
				// Strings are written as they are, so a value containing '|' or '#' would not read
				// back as the same fields.
				sbCommand.Append(stringValue);
			}
		}
		sbCommand.Append("|");

		sbCommand.Append(GameSessionIndex);

		return sbCommand.ToString();
	}


	public static GameCommand CreateFromStateString(string StateString)
	{
		// Only an exactly empty string returns null. Any other input must split into at least
		// eight segments, or the indexing below throws.
		if (StateString == string.Empty) { return null; }

		string[] segments = StateString.Split('|');
		
		var gameCommand = pool.GetNextFreeItem();
		
		gameCommand.Type = (GameCommandType)Convert.ToUInt16(segments[0]);
		gameCommand.GameCycleToExecute= Convert.ToInt32(segments[1]);
		gameCommand.BoardIndex= Convert.ToByte(segments[2]);

		string[] subSegments = null;


		// An empty segment leaves its array null, as the pool reset it. So an empty array written
		// out comes back as null.
		if (segments[3].Length > 0)
		{
			subSegments = segments[3].Split('#');
			gameCommand.BoolData= new bool[subSegments.Length];
			for (int i = 0; i < subSegments.Length; i++)
			{
				gameCommand.BoolData[i] = Configuration.ReadBool(subSegments[i]);
			}
		}

		if (segments[4].Length > 0)
		{
			subSegments = segments[4].Split('#');
			gameCommand.IntData= new int[subSegments.Length];
			for (int i = 0; i < subSegments.Length; i++)
			{
				gameCommand.IntData[i] = Convert.ToInt32(subSegments[i]);
			}
		}

		if (segments[5].Length > 0)
		{
			subSegments = segments[5].Split('#');
			gameCommand.LongData= new long[subSegments.Length];
			for (int i = 0; i < subSegments.Length; i++) {
				gameCommand.LongData[i] = Convert.ToInt64(subSegments[i]);
			}
		}

		if (segments[6].Length > 0)
		{
			gameCommand.StringData= segments[6].Split('#');
		}

		// An empty session field leaves GameSessionIndex at the 0 set by the pool.
		if (segments[7].Length > 0)
		{
			gameCommand.GameSessionIndex= Convert.ToInt32(segments[7]);
		}
		
		return gameCommand;
	}
}
