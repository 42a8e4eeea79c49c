/*
 * Steps the game one frame at a time and keeps its timing figures. RunFrame times itself and the
 * span of each turn, sets whether the app runs in the background, and raises the menu when there
 * are no boards. While the game is running, it steps each board's effects, blocks, streams and
 * chains in a fixed order and turns finished chains into score, text, sound and commands sent to
 * another board. UpdateStreamingAndAnimations drives animators, colours and the sound pool, then
 * shows or hides the level text, objective display and main menu. Reused working lists hold
 * scratch data between frames.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class GameLoop
{
	/// <summary>
	/// Single shared instance that every caller goes through, so the timing fields and working
	/// lists are shared as well.
	/// </summary>
	public static GameLoop Instance = new GameLoop();

	public const int CyclesPerSecond = 59;
	/// <summary>
	/// Five seconds' worth of cycles, 5 × 59.
	/// </summary>
	public const int CyclesPer5Seconds = 295;
	public int LastSimCycleMS;
	public int MaxSimCycleMS;
	/// <summary>
	/// Sum of per-frame sim times since the last turn boundary; it is averaged and zeroed when
	/// GenericCycleCounter is back at 0.
	/// </summary>
	public int TotalTurnSimCycleMS;
	public int AvgTurnSimCycleMS;
	public int LastCommandMS;
	public int MaxCommandMS;
	public int LastTurnMS;
	public int MaxTurnMS;
	/// <summary>
	/// Moment MaxSimCycleMS was last raised; once ten seconds pass without a new maximum, the
	/// maxima are zeroed.
	/// </summary>
	public DateTime MaxSimCycleTime = DateTime.Now;
	private Stopwatch swSim = new Stopwatch();
	private Stopwatch swTurn = new Stopwatch();
	public int GameSpeed;
	public bool IsRunningCycle = false;
	/// <summary>
	/// Runs 0 to 7 and back to 0, so a turn boundary falls every eighth frame.
	/// </summary>
	public int GenericCycleCounter = 0;
	
	//working variables, to avoid heap garbage
	public List<int> workingInts = new List<int>();
	/// <summary>
	/// Scratch list for the shuffle pass, filled and cleared within one frame.
	/// </summary>
	public List<Block> workingBlocks = new List<Block>();
	private List<string> WorkingStringItemsToRemove = new List<string>();
	private static Comparison<Block> bc;
	/// <summary>
	/// One simulation frame. Timing is measured around all the work, so LastSimCycleMS includes
	/// board stepping, chain resolution and AI.
	/// </summary>
	public void RunFrame()
	{
		this.swSim.Reset();
		this.swSim.Start();
		// On the frame where the counter is 0, the turn stopwatch is read and restarted. The
		// counter then climbs to 7, and the next frame sets it back to 0 without counting.
		if ( this.GenericCycleCounter < 7 )
		{
			if ( this.GenericCycleCounter == 0 )
			{
				this.swTurn.Stop();
				this.LastTurnMS = (int)this.swTurn.ElapsedMilliseconds;
				if ( this.LastTurnMS > this.MaxTurnMS )
					this.MaxTurnMS = this.LastTurnMS;
				this.swTurn.Reset();
				// Averages the sim time summed over the frames since the last boundary. The
				// current frame's time is only added at the end of RunFrame, so it counts toward
				// the next turn.
				this.AvgTurnSimCycleMS = this.TotalTurnSimCycleMS / Configuration.CyclesPerTurn;
				this.TotalTurnSimCycleMS = 0;
				this.swTurn.Start();
			}
			this.GenericCycleCounter++;
		}
		else
		{
			this.GenericCycleCounter = 0;
		}

		// Background running is turned off in fullscreen or while paused. The setting is only
		// written when it differs from the current value.
		bool RunInBackground = true;
		if ( UnityEngine.Screen.fullScreen || Game.Instance.RunStatus == RunStatus.Paused )
			RunInBackground = false;
		// With no boards left, the menu flag is raised so the player has something to interact
		// with.
		if ( Game.Instance.GameBoards.Count == 0 && !Game.Instance.IsMenuShowing )
		{
			Game.Instance.IsMenuShowing = true;
		}
		if ( Application.runInBackground != RunInBackground )
			Application.runInBackground = RunInBackground;
			
		//run the simulation
		if ( Game.Instance.RunStatus == RunStatus.Running )
		{
			// If any board still has its starting screen unviewed, every board skips simulation
			// this frame. Only the current board gets the popup, and only when it isn't already
			// visible.
			bool AtLeastOneBoardIsDisplayingMessage = false;
			foreach ( GameBoard Board in Game.Instance.GameBoards )
			{
				if ( !Board.HasViewedStartingScreen )
				{
					AtLeastOneBoardIsDisplayingMessage = true;
					if ( Board == Game.Instance.CurrentGameBoard && !BeforeLevelPopup.Instance.IsVisible )
					{
						BeforeLevelPopup.Instance.Show( Board, string.Empty, false );
					}
				}
			}

			foreach ( GameBoard Board in Game.Instance.GameBoards )
			{
				// The message fields are cleared on every board before the skip check, so they are
				// empty whenever the starting screen holds the game.
				Board.DisplayMessageInsteadOfBoard = string.Empty;
				Board.DisplayMessageAtTopOfBoard = string.Empty;
				if ( AtLeastOneBoardIsDisplayingMessage )
				{
					//do no simulation on any board if we are displaying this message
					continue;
				}
				// Stepping the index back after RemoveAt makes the element that slid into slot i
				// get processed in this same pass.
				for ( int i = 0; i < Board.StreamExplosions.Count; i++ )
				{
					BoardStreamExplosion StreamExplosion = Board.StreamExplosions[i];
					StreamExplosion.Move();
					if ( StreamExplosion.Opacity <= 0f )
					{
						Board.StreamExplosions.RemoveAt(i);
						i--;
						continue;
					}
				}
				for ( int i = 0; i < Board.ComboTexts.Count; i++ )
				{
					BoardComboText ComboText = Board.ComboTexts[i];
					ComboText.Move();
					// When Move leaves the text with no Board, the index is stepped back and the
					// same slot is read again.
					if ( ComboText.Board == null )
					{
						i--;
						continue;
					}
				}
				for ( int i = 0; i < Board.ScoreTexts.Count; i++ )
				{
					BoardScoreText ScoreText = Board.ScoreTexts[i];
					ScoreText.Move();
					if ( ScoreText.Board == null )
					{
						i--;
						continue;
					}
				}
				for ( int i = 0; i < Board.WinEffects.Count; i++ )
				{
					BoardWinEffect Effect = Board.WinEffects[i];
					Effect.Move();
					if ( Effect.Board == null )
					{
						i--;
						continue;
					}
				}
				// A new win effect is spawned at a random point and angle each time the countdown
				// reaches a multiple of 5. For example, starting at 12, effects appear as it drops
				// to 10, 5 and 0.
				if ( Board.VictoryCountRemaining > 0 )
				{
					Board.VictoryCountRemaining--;
					if ( Board.VictoryCountRemaining % 5 == 0 )
					{
						//do a near spawn
						Board.WinEffects.Add( new BoardWinEffect(
							Configuration.PermanentRandom.Next( 0, Board.SimPixelWidth ),
							Configuration.PermanentRandom.Next( 0, Board.SimPixelHeight ),
							Configuration.PermanentRandom.Next( 0, 360 ),
							Board ) );
					}
				}
				// On a lost game, an explosion lands at a random point whenever the background
				// shaker's count is a multiple of 5.
				if ( !Board.IsVictory && Board.IsGameOver )
				{
					if( GameDisplay.Instance.CurrentBackgroundShaker != null && GameDisplay.Instance.CurrentBackgroundShaker.ShakeCount % 5 == 0 )
					{
						//do an effect all over the board
						Board.ExplodeAtPoint(
							Configuration.PermanentRandom.Next( 0, Board.SimPixelWidth ),
							Configuration.PermanentRandom.Next( 0, Board.SimPixelHeight ),
							BlockColor.AllColors[1] );
					}
				}
				
				//run through and hit each block and stream. Check for any dire conditions. 
				if ( Board.CheckTimer() )
				{
					Board.IsDire = false;
					// A column's dire level is the free rows left, Height minus the blocks counted
					// in it, clamped to 0–10. For example, Height 12 with 10 blocks gives 2, which
					// marks the board dire. Puzzle and Zen fix every column at 5, so they never
					// turn dire.
					for ( int i = 0; i < Board.ColumnDireLevels.Length; i++ )
					{
						if ( Board.GameStyles.Contains( GameStyle.Puzzle ) || 
							Board.GameStyles.Contains( GameStyle.Zen ) )
						{
							Board.ColumnDireLevels[i] = 5;
						}
						else
						{
							int DireLevel = Board.Height - Board.GetBlockCountInColumn( i, true );
							if ( DireLevel < 0 )
								DireLevel = 0;
							if ( DireLevel > 10 )
								DireLevel = 10;
							Board.ColumnDireLevels[i] = (byte)DireLevel;
							if ( DireLevel < 3 )
								Board.IsDire = true;
						}
					}

					Board.CheckCurrentCombo(); //sets some things up that need to run before any movement
					Board.CheckForBlockAdd(); //either queueing or adding blocks, depending on the game style
					Board.CheckIfCanBeWon(); //if the game has ended targeting a specific number of blocks, and we have cleared that many, we're at victory
					Board.blocksToBeRemoved.Clear();
					// Orders blocks by YSim descending, then XSim ascending, then ID. The ID
					// tiebreak gives the same order on every run for blocks at the same spot.
					Board.Blocks.Sort( 
						delegate( Block s1, Block s2 )
						{
							int Result = s2.YSim.CompareTo(s1.YSim);
	
							if( Result != 0 )
								return Result;
	
							Result = s1.XSim.CompareTo(s2.XSim);
	
							if( Result != 0 )
								return Result;
	
							return s1.GameBoardBlockID.CompareTo(s2.GameBoardBlockID);
						});
					// Shuffle fires every 30 game seconds, on the first cycle of that second, and
					// never at second 0.
					if ( Board.GameStyles.Contains( GameStyle.Shuffle ) && Board.GameSecond % 30 == 0 &&
						Board.GameSecondCycleCount == 0 && Board.GameSecond > 0 )
					{
						// Candidates are fixed before any swap runs, so a swap can't change which
						// blocks qualify. Specials, dying blocks (DyingCountRemaining 0 or more)
						// and blocks without a tile are left out.
						this.workingBlocks.Clear();
						foreach ( Block block in Board.Blocks )
						{
							if ( block.Special != SpecialBlockType.None )
								continue;
							if ( block.DyingCountRemaining >= 0 )
								continue;
							if ( block.ClaimedTile == null )
								continue;
							this.workingBlocks.Add( block );
						}
						foreach ( Block block in this.workingBlocks )
						{
							block.TrySwapByDirection();
						}
					}
					// A tile keeps its block only if that block claims it back, which clears
					// one-sided links before blocks move.
					foreach ( GameBoardTile tile in Board.Tiles )
					{
						if ( tile.ClaimedBlock != null &&
							tile.ClaimedBlock.ClaimedTile != tile )
							tile.ClaimedBlock = null; //clear anything from before that shouldn't be hanging around -- makes snaking more bullet proof
					}


					//Move the streams on the board forward
					for ( int i = 0; i < Board.Streams.Count; i++ )
					{
						BoardStream Stream = Board.Streams[i];
						Stream.Move();
					}
					//move/kill stream trails as well!
					for ( int i = 0; i < Board.StreamTrails.Count; i++ )
					{
						BoardStreamTrail StreamTrail = Board.StreamTrails[i];
						StreamTrail.Move();
						if ( StreamTrail.Opacity <= 0f )
						{
							Board.StreamTrails.RemoveAt(i);
							i--;
							continue;
						}
					}
	
	
	
					// Records whether the block rose by comparing its YSim with its value after
					// the last move. Blocks whose death countdown has just reached 0 are queued,
					// because Board.Blocks can't be edited while this loop walks it.
					foreach ( Block Block in Board.Blocks )
					{
						Block.Move( true, false );
	
						Block.MovedUpwardsDuringLastMove = Block.YSimAtEndOfLastMove > Block.YSim;
						Block.YSimAtEndOfLastMove = Block.YSim;
	
						if ( Block.DyingCountRemaining == 0 ) //it finished dying, kill it off
							Board.blocksToBeRemoved.Add( Block );
					}
					foreach ( Block b in Board.blocksToFireClearBehavior )
					{
						b.ProcessFireOnClearBehavior();
					}
					Board.blocksToFireClearBehavior.Clear();
	
	
					// A boarded-up block loses its boarding and survives: its dying state,
					// clearing method and chain are reset, and -1 marks it as not dying.
					foreach ( Block Block in Board.blocksToBeRemoved )
					{
						if ( Block.IsBoardedUp )
						{
							//suppress the destruction
							Block.IsBoardedUp = false;
							Block.DyingCountRemaining = -1;
							Block.ClearDying();
							Block.MethodByWhichIWasCleared = null;
							Block.ClearCurrentChain();
						}
						else
						{
							// Blocks cleared above the board in Zen skip both the hard fall of
							// blocks above and the objective count.
							if( Block.MethodByWhichIWasCleared != BlockClearingMethod.AboveBoardInZen )
								Block.CauseBlocksAboveToHardFall( Block.CurrentChain ); //do this before the block removes itself from the list, so we don't miss the block above it!
							if( Block.MethodByWhichIWasCleared != BlockClearingMethod.AboveBoardInZen )
								Block.Board.CountBlockForClearingObjectives( Block );//apply any level requirements, if there are some
							Block.Remove( true ); //boom, gone
						}
					}
					Board.blocksToBeRemoved.Clear();

					// Queued additions are applied only after removals, so they go into a list
					// that no longer holds the dead blocks.
					foreach ( Block Block in Board.blocksToBeAdded )
					{
						Board.AddBlock( Block, true, true );//add the block, and queue the animation for it. 
					}
					Board.blocksToBeAdded.Clear();
	
					//anything in need of special events
					foreach ( Block Block in Board.Blocks )
					{
						// A pending special conversion is dropped for blocks whose special data
						// says they are indestructible from specials. Colour and direction are
						// saved only when the block has a colour and isn't special yet, so a later
						// conversion doesn't overwrite the original values.
						if ( Block.WillBecomeSpecial != SpecialBlockType.None )
						{
							if ( Block.SpecialData != null && Block.SpecialData.IndestructibleFromSpecials )
							{
								//basically, just ignore this, and move on
								Block.WillBecomeSpecial = SpecialBlockType.None;
								continue;
							}
							if ( Block.BlockColor != null && Block.SpecialData == null )
							{
								Block.ColorBeforeBecomingSpecial = Block.BlockColor;
								Block.DirectionBeforeBecomingSpecial = Block.Direction;
							}
							if ( Block.WillBecomeSpecial == SpecialBlockType.Charred )
							{
								Board.TotalBlocksCharred++;
							}
							Block.SetBlockDesc( Block.WillBecomeSpecial, null );
							Block.WillBecomeSpecial = SpecialBlockType.None;
							Block.ClearCurrentChain();
						}
					}
					//chains that need to join up with other chains
					foreach ( BoardStream Stream in Board.Streams )
					{
						if ( Stream.Chain != null && Stream.Chain.ChainToMergeIntoThis != null )
						{
							Stream.Chain.MergeOtherIntoThis();
						}
					}
					
					// At 400 or more streams, every stream is marked for removal and a centred
					// message is shown. The text size is scaled by SimScale before it is
					// subtracted, because the board size is already in sim pixels.
					if ( Board.Streams.Count >= 400 )
					{
						Game.Instance.PlaySound( "Implosion" );
						for ( int i = 0; i < Board.Streams.Count; i++ )
						{
							BoardStream Stream = Board.Streams[i];
							Stream.IsToBeRemoved = true;
						}
						int x = Board.SimPixelWidth/2;
						int y = Board.SimPixelHeight/2;
						string Words = Language.Current.GetValue( "StreamImplosion" );
						ZenmevelSize Size = GameDisplay.Instance.renderer.MeasureGUIText( Words, FontType.BlackBig, 2 );
						x -= (Size.Width/2) * Configuration.SimScale;
						y -= (Size.Height/2) * Configuration.SimScale;
						Board.ComboTexts.Add( new BoardComboText( x, y, Words, ColorMath.AlmostWhite, ColorMath.FailureRedOuter, Board, BlockColor.AllColors[0] ) );
					}
					//clean up streams that are going to be removed
					for ( int i = 0; i < Board.Streams.Count; i++ )
					{
						BoardStream Stream = Board.Streams[i];
						if ( Stream.IsToBeRemoved )
						{
							Stream.DropStreamTrail( 0, 0 );
						
							Board.Streams.RemoveAt(i);
							i--;
							if ( Stream.Chain != null )
							{
								Stream.Chain.StreamsInChain.Remove( Stream );
								if ( Stream.Chain.StreamsInChain.Count == 0 )
								{
									// Chains below MinChainSize are released instead, which clears
									// CurrentChain on their living blocks.
									if ( Stream.Chain.BlocksInChainCount >= Stream.Chain.MinChainSize )
									{
										Stream.Board.CountChainForClearingObjectives( Stream.Chain );
										foreach ( Block block in Board.Blocks )
											block.CountAdjacentToSingleChain = 0;
		
		
										BlockColor ColorMatching = null;
										// Each living block scores at a rising virtual chain
										// number that starts past the blocks that already died.
										// For example, ChainNumber 2 with 1 dead block and 3
										// living ones gives 3+4+5 = 12 base scores; times
										// ChainNumber that is 24, or 48 with a white block in the
										// chain.
										int VirtualChainNumber = Stream.Chain.ChainNumber + Stream.Chain.BlocksThatWereInChainButDied;
										long TotalScoreForChain = 0;
										long TotalXForChain = 0;
										long TotalYForChain = 0;
										long TotalBlocksForChain = 0;

										foreach ( Block block in Stream.Chain.LivingBlocksInChain )
										{
											TotalXForChain += block.XDisp;
											TotalYForChain += block.YDisp;
											TotalBlocksForChain++;
											block.KillBlock( true, false, 
												Stream.Chain.ChainNumber,
												true, BlockClearingMethod.Chain );
											block.StartingBlockCountForChainTriggeredByBlockFallingIntoThisOnesPlace = Stream.Chain.BlocksInChainCount + Stream.Chain.AddedBlockCount;
											TotalScoreForChain += VirtualChainNumber * Configuration.BaseBlockScore;
											VirtualChainNumber++;
											
											//for detecting which color to display the score in
											if ( ColorMatching == null 
												&& block.BlockColor != null 
												&& !block.BlockColor.MatchesAll )
												ColorMatching = block.BlockColor;
										}
										if ( Stream.Chain.WhiteBlocksInChain > 0 )
											TotalScoreForChain *= Stream.Chain.ChainNumber * 2;
										else
											TotalScoreForChain *= Stream.Chain.ChainNumber;
										if ( Stream.Chain.IsScoreInvertedChain )
											TotalScoreForChain = 0 - TotalScoreForChain;
										Stream.Board.BoardScore += TotalScoreForChain;

										// A chain with no living blocks scores 0, so this check
										// also keeps the averages below from dividing by zero.
										if ( TotalScoreForChain != 0 )
										{
											// The score text is centred on the average display
											// position of the cleared blocks, then scaled by
											// SimScale.
											int ScoreX = (int)(TotalXForChain / TotalBlocksForChain);
											int ScoreY = (int)(TotalYForChain / TotalBlocksForChain);
											string ScoreDesc = TotalScoreForChain.ToString();
											ZenmevelSize ScoreSize = GameDisplay.Instance.renderer.MeasureGUIText( ScoreDesc, FontType.BlackNormal, 2 );
											ScoreX -= ScoreSize.Width/2;
											ScoreY -= ScoreSize.Height/2;
											Color ScoreColor = ColorMath.AlmostBlack;
											if ( ColorMatching != null )
												ScoreColor = ColorMatching.RawColorDark;
											Board.ScoreTexts.Add(
												new BoardScoreText( ScoreX * Configuration.SimScale, ScoreY * Configuration.SimScale, ScoreDesc, ColorMath.AlmostWhite, ScoreColor, Board ) );
										}

										// After this subtraction, the value is dead blocks plus
										// living blocks. With the numbers above, 6 - 2 = 4.
										VirtualChainNumber -= Stream.Chain.ChainNumber;

										if ( Board.PlayerRelationshipData != null )
										{
											// The opponent is the first board in the list other
											// than this one.
											GameBoard OtherBoard = null;
											foreach ( GameBoard board in Game.Instance.GameBoards )
											{
												if ( board == Board )
													continue;
												OtherBoard = board;
												break;
											}
											if ( OtherBoard != null )
											{
												switch( Board.PlayerRelationship )
												{
													case PlayerRelationship.VSEndurance:
													{
														//send garbage to the other player
														if ( VirtualChainNumber >= 6 )
														{
															// The divisor is 11 - ChainNumber, at least 1, and
															// the count is at least 1. For example, ChainNumber
															// 3 with 8 blocks gives 8 / 8 = 1, and ChainNumber 1
															// with 20 blocks gives 20 / 10 = 2. The same count
															// goes to the other board as a positive value and
															// back to this board as a negative one.
															int DividingChainNumber = (11 - Stream.Chain.ChainNumber);
															if ( DividingChainNumber < 1 )
																DividingChainNumber = 1;
															int StreamsToRevert = VirtualChainNumber / DividingChainNumber;
															if ( StreamsToRevert < 1 )
																StreamsToRevert = 1;
															{
																GameCommand command = GameCommand.Create( GameCommandType.SpeedUp, -1, OtherBoard.BoardIndex, OtherBoard.GameSessionIndex );
																command.FillInt( StreamsToRevert );
																NetworkHandling.Instance.SendGameCommandToBoardHost( command );
															}

															{
																GameCommand command = GameCommand.Create( GameCommandType.SpeedUp, -1, Board.BoardIndex, Board.GameSessionIndex );
																command.FillInt( 0 - StreamsToRevert );
																NetworkHandling.Instance.SendGameCommandToBoardHost( command );
															}
														}
														break;
													}
													case PlayerRelationship.CoOpBlockVaporizer:
													{
														this.workingInts.Clear();
														if( Stream.BlockColor != null && !Stream.BlockColor.MatchesAll )
														{
															// One colour entry per full three blocks: 7 blocks
															// give 2 entries and 2 blocks give none, so nothing
															// is sent. Streams without a colour, or with a
															// colour that matches all, send nothing.
															for ( int j = 3; j <= VirtualChainNumber; j += 3 )
															{
																this.workingInts.Add( Stream.BlockColor.ColorIndex );
															}
														}
														if ( this.workingInts.Count >= 1 )
														{
															GameCommand command = GameCommand.Create( GameCommandType.VaporizeByColor, -30, OtherBoard.BoardIndex, OtherBoard.GameSessionIndex );
															command.FillInt( this.workingInts.ToArray() );
															NetworkHandling.Instance.SendGameCommandToBoardHost( command );
														}
														break;
													}
												}
											}
										}
		
										if ( Board.GameStyles.Contains( GameStyle.LimitedStreams ) )
										{
											if ( Stream.Chain.ChainNumber <= 1 )
											{
												// Single chains pay for or earn streams. Credits
												// change by block count minus 6, are capped at 20,
												// and the game ends once they reach 0 or below. For
												// example, 4 blocks cost 2 credits and 9 blocks earn
												// 3.
												int StreamCostValue = VirtualChainNumber - 6;
												Board.StreamCredits += StreamCostValue;
												if ( Board.StreamCredits > 20 )
													Board.StreamCredits = 20;
												if ( Board.StreamCredits <= 0 )
													Board.SetGameOver( false );
											}
										}
		
										if ( Stream.Chain.ChainNumber > 1
											&& TotalBlocksForChain > 0
											&& GameDisplay.Instance.renderer != null )
										{
											//now do the combo count stuff
											int cx = (int)(TotalXForChain / TotalBlocksForChain);
											int cy = (int)(TotalYForChain / TotalBlocksForChain);
											string Words = "x" + Stream.Chain.ChainNumber;
											ZenmevelSize Size = GameDisplay.Instance.renderer.MeasureGUIText( Words, FontType.BlackBig, 2 );
											cx -= Size.Width/2;
											cy -= Size.Height/2;
											Color FontColor = ColorMath.AlmostBlack;
											
											if ( ColorMatching != null )
												FontColor = ColorMatching.RawColorDark;
											Board.ComboTexts.Add(
												new BoardComboText( cx * Configuration.SimScale, cy * Configuration.SimScale, Words, ColorMath.AlmostWhite, FontColor, Board, ColorMatching ) );
		
											// The fanfare name carries the combo size clamped to
											// 2–8, so x11 plays the same sound as x8.
											int ComboSize = Stream.Chain.ChainNumber;
											if ( ComboSize > 8 )
												ComboSize = 8;
											else if ( ComboSize < 2 )
												ComboSize = 2;
		
											Game.Instance.PlaySound( "ComboFanfare" + ComboSize );
										}
										else
										{
											//play different fanfare sounds based on size of combo, if we have a color to it
											//size: 3-6, 7-10, 11-14, 15-21, 21+
											if ( ColorMatching != null )
											{
												// Chains under 3 blocks use slot 0. For example, 12
												// blocks give magnitude 3.
												int Magnitude = 0;
												if ( VirtualChainNumber >= 21 )
													Magnitude = 5;
												else if ( VirtualChainNumber >= 15 )
													Magnitude = 4;
												else if ( VirtualChainNumber >= 11 )
													Magnitude = 3;
												else if ( VirtualChainNumber >= 7 )
													Magnitude = 2;
												else if ( VirtualChainNumber >= 3 )
													Magnitude = 1;
												GameSoundGroup group = ColorMatching.FanfareSounds[Magnitude];
												if ( group != null )
													group.Play();
											}
											else
											{
												Game.Instance.PlaySound( "GeneralItem" );
											}
										}
									}
									else
									{
										foreach ( Block block in Stream.Chain.LivingBlocksInChain )
										{
											block.CurrentChain = null;
										}
									}
								}
							}
						}
					}

					// AI runs last, after the board has finished its step.
					if ( Board.AI != null )
					{
						Board.AI.Run();
					}
				}
			}
		}
		this.swSim.Stop();
		this.LastSimCycleMS = (int)this.swSim.ElapsedMilliseconds;

		this.TotalTurnSimCycleMS += this.LastSimCycleMS;

		if ( this.LastSimCycleMS > this.MaxSimCycleMS )
		{
			this.MaxSimCycleMS = this.LastSimCycleMS;
			this.MaxSimCycleTime = DateTime.Now;
		}
		else
		{
			// If ten seconds pass without a new maximum, the max sim and command times are zeroed.
			// MaxTurnMS is not reset here.
			if ( ( DateTime.Now - this.MaxSimCycleTime ).TotalSeconds > 10 )
			{
				this.MaxSimCycleMS = 0;
				this.MaxCommandMS = 0;
			}
		}
	}

	/// <summary>
	/// Only animators flagged global are stepped here. Every block colour is updated before the
	/// display's fixed-timing work runs.
	/// </summary>
	public void UpdateAllAnimations()
	{
		foreach ( GameImageAnimator animator in Game.Instance.GlobalAnimators.Values )
		{
			if ( animator.IsGlobal )
				animator.SetAnimation();
		}
		foreach ( BlockColor color in BlockColor.AllColors )
		{
			color.Update( false );
		}
		GameDisplay.Instance.FixedTimingUpdates();
	}
	/// <summary>
	/// Steps shared animation and the sound pool, then matches overlay visibility to the current
	/// state.
	/// </summary>
	public void UpdateStreamingAndAnimations()
	{
		UpdateAllAnimations();
		GameSoundObject.CheckSoundPoolPerFrame();
		
		//check level text
		if ( Game.Instance.CurrentGameBoard != null &&
			Game.Instance.CurrentGameBoard.HasLevelTextForCurrentState &&
			!GameOverPopup.Instance.IsVisible &&
			!BeforeLevelPopup.Instance.IsVisible )
		{
			// The level text appears only when no window is open. Once visible, it is hidden only
			// when the outer conditions stop holding, not when a window opens later.
			if ( !LevelTextDisplay.Instance.IsVisible )
			{
				if ( !ZenmevelGUIManager.Instance.GetHasOpenWindow( false, true, true ) )
					LevelTextDisplay.Instance.IsVisible = true;
			}
		}
		else
		{
			if ( LevelTextDisplay.Instance.IsVisible )
				LevelTextDisplay.Instance.IsVisible = false;
		}

		//check level objective
		if ( Game.Instance.CurrentGameBoard != null &&
			!GameOverPopup.Instance.IsVisible &&
			!BeforeLevelPopup.Instance.IsVisible )
		{
			// Works like the level text but needs only a current board, with no level text check.
			if ( !LevelObjectiveDisplay.Instance.IsVisible )
			{
				if ( !ZenmevelGUIManager.Instance.GetHasOpenWindow( false, true, true ) )
					LevelObjectiveDisplay.Instance.IsVisible = true;
			}
		}
		else
		{
			if ( LevelObjectiveDisplay.Instance.IsVisible )
				LevelObjectiveDisplay.Instance.IsVisible = false;
		}

		//check menu
		if ( Game.Instance.RunStatus == RunStatus.GameStart &&
			Game.Instance.CurrentGameBoard == null &&
			Game.Instance.CurrentTheme == null &&
			!ZenmevelGUIManager.Instance.GetHasOpenWindow( true, true, true ) &&
			!MainMenu.Instance.IsVisible )
		{
			MainMenu.Instance.IsVisible = true;
		}
	}
}
