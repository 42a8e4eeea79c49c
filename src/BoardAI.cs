/*
 * Drives a computer player for one GameBoard. A Run call that passes its early exits does one of
 * two things. If an eligible block has no stored result yet, it grows candidate chains out from
 * that block. Otherwise it plays the best stored chain: it turns the chain's blocks to their
 * recorded directions and emits a stream from its first block. Candidates are AIBlockChain objects
 * taken from and returned to a static pool. AddNextSteps grows them and appends branch copies to
 * the static workingChains list, which Run drains; the pool and that list are shared by every
 * BoardAI. Difficulty sets the pause between evaluations, the preferred chain length and how often
 * the AI goes past it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Run and handle the logic for the game board's AI
/// </summary>
[Serializable]
public class BoardAI
{
	/// <summary>
	/// The target board of this AI
	/// </summary>
	public GameBoard Board; 
	/// <summary>
	/// The number of skip cycles. Used to make the AI seem less coordinated
	/// </summary>
	public int CyclesToSkip;

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="Board">The target board. Will automatically assign this AI as that board's AI</param>
	public BoardAI(GameBoard Board)
	{
		this.Board = Board;
		// The board keeps a back reference, which Shutdown and Run clear again to detach this AI.
		this.Board.AI = this;
	}

	/// <summary>
	/// Best chain found for each seed block already evaluated, keyed by that seed; the value is
	/// null when no candidate was long enough. A block here is not picked as a seed again until
	/// ClearAll empties the map.
	/// </summary>
	private Dictionary<Block, AIBlockChain> CurrentBoardChains = new Dictionary<Block, AIBlockChain>();

	/// <summary>
	/// A candidate chain of blocks evaluated by the AI. Instances are pooled
	/// </summary>
	private class AIBlockChain
	{	
		/// <summary>
		/// Blocks in chain order; Chain[0] is the seed whose color every later block is tested
		/// against and from which the stream is emitted.
		/// </summary>
		public List<Block> Chain = new List<Block>();
		/// <summary>
		/// Direction chosen for each block already expanded; a block with an entry is not expanded
		/// again.
		/// </summary>
		public Dictionary<Block, BlockDirection> ChainDirections = new Dictionary<Block, BlockDirection>();
		public bool IsChainFinished; 

		public AIBlockChain()
		{
		
		}

		/// <summary>
		/// Chain length at the start of the running AddNextSteps call, compared at its end to see
		/// whether the chain grew; shared by all instances, so it only holds for the call in
		/// progress.
		/// </summary>
		private static int WorkingStartingChainCount = 0;
		/// <summary>
		/// Chains handed back by Release; GetNextFree takes from the end of this list.
		/// </summary>
		private static List<AIBlockChain> released = new List<AIBlockChain>();

        /// <summary>
        /// Extend this block chain by one step, branching into copies when several directions match
        /// </summary>
        /// <param name="Board"></param>
		public void AddNextSteps(GameBoard Board)
		{
			if(IsChainFinished)
				return;

			if(Chain.Count == 0)
			{
				IsChainFinished = true;
				return;
			}

			WorkingStartingChainCount = Chain.Count;
			// Every candidate is judged against the seed's color, so a colorless seed or a
			// MatchesAll seed cannot start a chain.
			BlockColor Color = Chain[0].BlockColor;
			if(Color == null || Color.MatchesAll)
			{
				IsChainFinished = true;
				return;
			}

			Block ActiveBlock = null;
			CheckResult LastResult = CheckResult.Match;
			GameBoardTile ActiveTile = null;
			Block MatchInWorkingDirection = null;
			Block MatchOpposingDirection = null;
			BlockDirection CurrentDirection = BlockDirection.Up;
			BlockDirection EndDirection = BlockDirection.UpDown;
			AIBlockChain SelectedChain = null;
			bool IsWorkingChainBranching = false;
			int CountBeforeBranching = 0;
			// Chain.Count is re-read on each pass, so blocks appended during this call are
			// expanded in the same call.
			for (int i = 0; i < Chain.Count; i++)
			{
				ActiveBlock = Chain[i];
				if(ChainDirections.ContainsKey(ActiveBlock))
				{
					continue;
				}

				// Single-direction blocks try the directions ordered before UpDown, and
				// double-direction blocks try UpDown up to Length. A locked block tries only its
				// current direction.
				CurrentDirection = BlockDirection.Up;
				EndDirection = BlockDirection.UpDown;
				if(ActiveBlock.Direction >= BlockDirection.UpDown)
				{
					CurrentDirection = BlockDirection.UpDown;
					EndDirection = BlockDirection.Length;
				}

				if(ActiveBlock.IsDirectionLocked)
				{
					CurrentDirection = ActiveBlock.Direction;
					EndDirection = ActiveBlock.Direction + 1;
				}

				IsWorkingChainBranching = false;
				for(; CurrentDirection < EndDirection; CurrentDirection++)
				{
					MatchInWorkingDirection = null;
					MatchOpposingDirection = null;
					if(ActiveBlock.ClaimedTile == null)
						continue;

					if(CurrentDirection == BlockDirection.Up || CurrentDirection == BlockDirection.UpDown)
					{
						// Scans at most StreamCrossTiles tiles above the block, clamped at row 0.
						// Example: Row 5 with StreamCrossTiles 3 scans rows 4, 3 and 2.
						int StartTile = ActiveBlock.ClaimedTile.Row - 1;
						int EndTile = StartTile - (Configuration.StreamCrossTiles - 1);
						if(EndTile < 0)
						{
							EndTile = 0;
						}

						for(; StartTile >= EndTile; StartTile--)
						{
							ActiveTile = Board.Tiles[ActiveBlock.ClaimedTile.Col, StartTile];
							LastResult = CheckTile(ActiveTile, Color, Chain.Count);
							if(LastResult == CheckResult.Match)
							{
								MatchInWorkingDirection = ActiveTile.ClaimedBlock;
								break;
							}
							else if(LastResult == CheckResult.Break)
							{
								break;
							}
						}
					}
					if(CurrentDirection == BlockDirection.Down || CurrentDirection == BlockDirection.UpDown)
					{
						// The downward scan covers the same count, stopping at Height. Example:
						// Row 5 with StreamCrossTiles 3 scans rows 6, 7 and 8.
						int StartTile = ActiveBlock.ClaimedTile.Row + 1;
						int EndTile = StartTile + Configuration.StreamCrossTiles;
						if(EndTile > Board.Height)
						{
							EndTile = Board.Height;
						}

						for(; StartTile < EndTile; StartTile++)
						{
							ActiveTile = Board.Tiles[ActiveBlock.ClaimedTile.Col, StartTile];
							LastResult = CheckTile(ActiveTile, Color, Chain.Count);
							if(LastResult == CheckResult.Match)
							{
								MatchOpposingDirection = ActiveTile.ClaimedBlock;
								break;
							}
							else if(LastResult == CheckResult.Break)
							{
								break;
							}
						}
					}
					// Horizontal scans mirror the vertical ones on columns. A left hit fills the
					// same slot as an upward hit and a right hit the same slot as a downward hit,
					// so an UpDown or LeftRight block can add two blocks.
					if(CurrentDirection == BlockDirection.Left || CurrentDirection == BlockDirection.LeftRight)
					{
						int StartTile = ActiveBlock.ClaimedTile.Col - 1;
						int EndTile = StartTile - (Configuration.StreamCrossTiles - 1);
						if(EndTile < 0)
						{
							EndTile = 0;
						}

						for(; StartTile >= EndTile; StartTile--)
						{
							ActiveTile = Board.Tiles[StartTile, ActiveBlock.ClaimedTile.Row];
							LastResult = CheckTile(ActiveTile, Color, Chain.Count);
							if(LastResult == CheckResult.Match)
							{
								MatchInWorkingDirection = ActiveTile.ClaimedBlock;
								break;
							}
							else if(LastResult == CheckResult.Break)
							{
								break;
							}
						}
					}
					if(CurrentDirection == BlockDirection.Right || CurrentDirection == BlockDirection.LeftRight)
					{
						int StartTile = ActiveBlock.ClaimedTile.Col + 1;
						int EndTile = StartTile + Configuration.StreamCrossTiles;
						if(EndTile > Board.Width)
						{
							EndTile = Board.Width;
						}

						for(; StartTile < EndTile; StartTile++)
						{
							ActiveTile = Board.Tiles[StartTile, ActiveBlock.ClaimedTile.Row];
							LastResult = CheckTile(ActiveTile, Color, Chain.Count);
							if(LastResult == CheckResult.Match)
							{
								MatchOpposingDirection = ActiveTile.ClaimedBlock;
								break;
							}
							else if(LastResult == CheckResult.Break)
							{
								break;
							}
						}
					}

					// The first direction that finds a match for this block extends this chain
					// itself and remembers its length before adding. Each later matching direction
					// gets a pooled copy trimmed to that length, added to workingChains so Run
					// expands it too.
					if(MatchInWorkingDirection != null || MatchOpposingDirection != null)
					{
						if(IsWorkingChainBranching)
						{
							SelectedChain = GetCopyMinusLast(CountBeforeBranching);
							workingChains.Add(SelectedChain);
						}
						else
						{
							IsWorkingChainBranching = true;
							SelectedChain = this;
							CountBeforeBranching = Chain.Count;
						}

						if(MatchInWorkingDirection != null)
						{
							SelectedChain.Chain.Add(MatchInWorkingDirection);
						}

						if(MatchOpposingDirection != null)
						{
							SelectedChain.Chain.Add(MatchOpposingDirection);
						}		

						// Records the direction the block must face for this branch to connect;
						// Run applies it with SetDirection.
						SelectedChain.ChainDirections[ActiveBlock] = CurrentDirection;
					}
				}

				// A block with no match keeps its current direction and is marked as expanded so
				// later steps skip it.
				if(!IsWorkingChainBranching && !ChainDirections.ContainsKey(ActiveBlock))
				{
					ChainDirections[ActiveBlock] = ActiveBlock.Direction;
				}
			}

			IsChainFinished = WorkingStartingChainCount == Chain.Count;
		}

		/// <summary>
		/// Classifies one scanned tile. Break ends the scan in that direction, Continue moves to
		/// the next tile, and Match accepts the tile's block. Walls and absorbing blocks stop the
		/// scan; empty tiles and non-matching blocks are passed over.
		/// </summary>
		private CheckResult CheckTile(GameBoardTile Tile, BlockColor Color, int BlocksCurrentlyInChain)
		{
			if(Tile.IsWall)
			{
				return CheckResult.Break;
			}
			if(Tile.ClaimedBlock == null)
			{
				return CheckResult.Continue;
			}

			if(Tile.ClaimedBlock.GetBlockAbsorbsColor(Color))
			{
				return CheckResult.Break;
			}
			// A block that reacts with and absorbs the color is accepted only once the chain
			// already holds two or more blocks; before that it stops the scan.
			if(Tile.ClaimedBlock.GetBlockReactsWithAndAbsorbsColor(Color))
			{
				if(BlocksCurrentlyInChain >= 2 && Tile.ClaimedBlock.CurrentDyingAnimation == null && !Chain.Contains(Tile.ClaimedBlock))
				{
					return CheckResult.Match;
				}
				return CheckResult.Break;
			}

			BlockMatchType MatchType = Tile.ClaimedBlock.GetBlockMatchesColor(Color);
			// Dying blocks, blocks already in this chain and non-redirecting matches are passed
			// over, which keeps a chain from looping back on itself.
			if(Tile.ClaimedBlock.CurrentDyingAnimation == null && MatchType != BlockMatchType.NoMatch && MatchType != BlockMatchType.NonRedirectingMatch && !Chain.Contains(Tile.ClaimedBlock))
			{
				return CheckResult.Match;
			}
			return CheckResult.Continue;
		}

        /// <summary>
        /// Reset this chain and clear out the values
        /// </summary>
		public void Reset()
		{
			Chain.Clear();
			ChainDirections.Clear();
			IsChainFinished = false;
		}

        /// <summary>
        /// Get the next free AI chain object from the pool
        /// </summary>
        /// <returns></returns>
		public static AIBlockChain GetNextFree()
		{
			// Reuses the most recently released chain and clears it; a new one is made only when
			// the pool is empty.
			if(released.Count > 0)
			{
				AIBlockChain chain = released[released.Count - 1];
				released.RemoveAt(released.Count - 1);
				chain.Reset();
				return chain;
			}

			return new AIBlockChain();
		}

        /// <summary>
        /// Empty the pool of released chains
        /// </summary>
		public static void ReleaseAll()
		{
			released.Clear();
		}

        /// <summary>
        /// Return the specified block chain instance to the pool
        /// </summary>
        /// <param name="Item"></param>
		public static void Release(AIBlockChain Item)
		{
			if(Item == null)
				return;
			released.Add(Item);
		}

		/// <summary>
		/// Returns a pooled copy holding the first Count blocks and their recorded directions;
		/// blocks past Count are left out.
		/// </summary>
		public AIBlockChain GetCopyMinusLast(int Count)
		{
			AIBlockChain copy = AIBlockChain.GetNextFree();

			for (int i = 0; i < Count; i++)
			{
				Block Item = Chain[i];
				copy.Chain.Add(Item);
				if(ChainDirections.ContainsKey(Item))
				{
					copy.ChainDirections[Item] = ChainDirections[Item];
				}
			}

			return copy;
		}	
	}	

	/// <summary>
	/// Filled by Run and by branching in AddNextSteps, and emptied at the end of each evaluation or
	/// by ClearAll.
	/// </summary>
	private static List<AIBlockChain> workingChains = new List<AIBlockChain>();
    /// <summary>
    /// Release any resources or references to the AI
    /// </summary>
	public void Shutdown()
	{
		if(Board != null)
		{
			Board.AI = null;
		}
		Board = null;
	}

    /// <summary>
    /// Run all calculations for this game board AI
    /// </summary>
	public void Run()
	{
		if(Board == null)
		{
			ClearAll();
			return;
		}
		// With more than one local player the AI detaches itself from the board and stops.
		if(Game.Instance.NumberLocalPlayers > 1)
		{
			if(Board != null)
			{
				Board.AI = null;
			}
			Board = null;
			return;
		}

		// Fast-forward is switched off on every call that gets here and switched on again below
		// only when the board holds fewer blocks than the target fill.
		Board.SetIsFastForwarding(false, false, "AI1", false);
		if(!Board.IsDire)
		{
			int rowsToKeepFree = 3;
			switch (Board.AIDifficulty)
			{
			case 0:
			case 1:
				rowsToKeepFree = 6;
				break;
			case 2:
			case 3:
			case 4:
				rowsToKeepFree = 5;
				break;
			case 5:
			case 6:
			case 7:
			case 8:
				rowsToKeepFree = 4;
				break;
			}

			// Example: Height 12, Width 8 and difficulty 3 keep 5 rows free, so the target is 7
			// rows, or 56 blocks. A difficulty outside 0 to 8 keeps 3 rows free.
			int targetHeight = Board.Height - rowsToKeepFree;
			if(targetHeight > 0)
			{
				int blockCount = Board.Width * targetHeight;
				if(blockCount > Board.Blocks.Count)
				{
					Board.SetIsFastForwarding(true, true, "AI2", false);
				}
			}
		}

		// While the board is empty, or outside Frenzy while a stream is running, stored results
		// are discarded and nothing is planned.
		if(Board.Blocks.Count == 0 || (Board.Streams.Count > 0 && !Board.GameStyles.Contains(GameStyle.Frenzy)))
		{
			ClearAll();
			return;
		}

		if(!Board.GameStyles.Contains(GameStyle.Frenzy))
		{
			foreach(Block Item in Board.Blocks)
			{
				if(Item.WillHaveHardLanding)
				{
					ClearAll();
					return;
				}
			}
		}

		// A difficulty d below 10 waits 10 - d calls between evaluations; difficulty 7 evaluates
		// and then skips the next 3 calls. At 10 or above, every call evaluates.
		if(CyclesToSkip <= 0)
		{
			if(Board.AIDifficulty < 10)
			{
				CyclesToSkip = (10 - Board.AIDifficulty) * 1;
			}
		}
		else
		{
			CyclesToSkip--;
			return;
		}

		workingChains.Clear();
		// The seed is the first block that is clickable, not in a chain, on a tile, has a
		// non-MatchesAll color and is not yet in CurrentBoardChains, so at most one block is
		// evaluated per call.
		AIBlockChain item = AIBlockChain.GetNextFree();
		Block ActiveBlock = null;
		for (int i = 0; i < Board.Blocks.Count; i++)
		{
			ActiveBlock = Board.Blocks[i];
			if(ActiveBlock.IsClickable && ActiveBlock.CurrentChain == null && ActiveBlock.ClaimedTile != null && ActiveBlock.BlockColor != null && !ActiveBlock.BlockColor.MatchesAll && !CurrentBoardChains.ContainsKey(ActiveBlock))
			{
				item.Chain.Add(ActiveBlock);
				break;
			}
		}

		// A chain longer than MaxChainSize is taken only when Next(0, 2000) rolls at most
		// RandomSwitchChance. Difficulty 0 allows that on 11 of the 2000 values; difficulties
		// outside 0 to 9 keep 2000 and 1400.
		int MaxChainSize = 2000;
		int RandomSwitchChance = 1400;
		switch (Board.AIDifficulty)
		{
			case 0:
				MaxChainSize = 3;
				RandomSwitchChance = 10;
				break;
				
			case 1:
				MaxChainSize = 3;
				RandomSwitchChance = 40;
				break;
				
			case 2:
				MaxChainSize = 4;
				RandomSwitchChance = 60;
				break;
				
			case 3:
				MaxChainSize = 6;
				RandomSwitchChance = 120;
				break;
			
			case 4:
				MaxChainSize = 7;
				RandomSwitchChance = 220;
				break;

			case 5:
				MaxChainSize = 9;
				RandomSwitchChance = 320;
				break;

			case 6:
				MaxChainSize = 10;
				RandomSwitchChance = 420;
				break;

			case 7:
				MaxChainSize = 12;
				RandomSwitchChance = 520;
				break;

			case 8:
				MaxChainSize = 14;
				RandomSwitchChance = 620;
				break;

			case 9:
				MaxChainSize = 20;
				RandomSwitchChance = 720;
				break;

			default:
				break;
		}

		AIBlockChain bestChain = null;
		// No seed left means every eligible block has a stored result, so the best one is played
		// and all results are cleared.
		if(item.Chain.Count == 0)
		{
			AIBlockChain.Release(item);
			item = null;

			bestChain = null;
			foreach(KeyValuePair<Block, AIBlockChain> Item in CurrentBoardChains)
			{
				if(Item.Key.DyingCountRemaining > 0 || !Board.Blocks.Contains(Item.Key) || Item.Key.CurrentChain != null)
					continue;

				if(Item.Value == null || Item.Value.Chain == null || Item.Value.Chain.Count < Configuration.BaseMinChainSize)
					continue;

				// The first surviving entry is taken as is; a longer one replaces it only within
				// MaxChainSize or on a successful roll.
				if(bestChain == null)
				{
					bestChain = Item.Value;
				}

				if(bestChain.Chain.Count < Item.Value.Chain.Count)
				{
					if(Item.Value.Chain.Count <= MaxChainSize || Configuration.PermanentRandom.Next(0, 2000) <= RandomSwitchChance)
					{
						bestChain = Item.Value;
					}
				}
			}

			if(bestChain != null && bestChain.Chain.Count >= Configuration.BaseMinChainSize)
			{
				Block ActiveBlock2 = null;
				// Turns each chain block to its recorded direction before the seed emits the
				// stream; the index stays within both collections.
				for (int i = 0; i < bestChain.ChainDirections.Count; i++)
				{
					if(i >= bestChain.Chain.Count)
						break;

					ActiveBlock2 = bestChain.Chain[i];
					ActiveBlock2.SetDirection(bestChain.ChainDirections[ActiveBlock2]);
				}
				bestChain.Chain[0].EmitStream(null, null, false, false, true, BlockMatchType.FullMatch, null);
			}
			ClearAll();
			return;
		}

		workingChains.Add(item);
		int unfinishedChains = 1;
		// Expands every unfinished candidate one step per pass until none grows. Branches added
		// during a pass are expanded in that pass, and any candidate reaching 30 blocks ends the
		// search.
		while (unfinishedChains > 0)
		{
			unfinishedChains = 0;
			for (int i = 0; i < workingChains.Count; i++)
			{
				bestChain = workingChains[i];
				if(!bestChain.IsChainFinished)
				{
					bestChain.AddNextSteps(Board);
					if(!bestChain.IsChainFinished)
						unfinishedChains++;
				}
				if(bestChain.Chain.Count >= 30)
				{
					unfinishedChains = 0;
					break;
				}
			}
		}

		// First pass keeps the longest candidate of at least BaseMinChainSize; one over
		// MaxChainSize survives only when Next(0, 2000) rolls at most RandomSwitchChance.
		bestChain = null;
		foreach(AIBlockChain Item in workingChains)
		{
			if(Item == null || Item.Chain.Count < Configuration.BaseMinChainSize)
				continue;

			if(Item.Chain.Count > MaxChainSize && Configuration.PermanentRandom.Next(0, 2000) > RandomSwitchChance)
			{
				continue;
			}

			if(bestChain == null)
			{
				bestChain = Item;
			}

			if(bestChain.Chain.Count < Item.Chain.Count)
			{
				bestChain = Item;
			}
		}

		// If the roll rejected every candidate, a second pass applies the stored-chain rule: the
		// first eligible one stands unless a longer one is within the size limit or wins a roll.
		if(bestChain == null)
		{
			foreach(AIBlockChain Item in workingChains)
			{
				if(Item == null || Item.Chain.Count < Configuration.BaseMinChainSize)
					continue;

				if(bestChain == null)
				{
					bestChain = Item;
				}

				if(bestChain.Chain.Count < Item.Chain.Count)
				{
					if(Item.Chain.Count <= MaxChainSize || Configuration.PermanentRandom.Next(0, 2000) <= RandomSwitchChance)
					{
						bestChain = Item;
					}
				}
			}
		}

		// ActiveBlock is still the seed, because the search loop broke on it; a null result is
		// stored too, so the seed is not tried again.
		CurrentBoardChains[ActiveBlock] = bestChain;

 		// Every candidate except the stored one goes back to the pool; the stored one stays out
 		// until ClearAll.
 		foreach(AIBlockChain Item in workingChains)
		{
			if(bestChain == Item)
				continue;
			AIBlockChain.Release(Item);
		}
		workingChains.Clear();
	}

	/// <summary>
	/// Returns stored results and working candidates to the pool and empties both, so the next
	/// round of evaluations starts again from the first eligible block.
	/// </summary>
	private void ClearAll()
	{
		foreach(AIBlockChain item in CurrentBoardChains.Values)
		{
			AIBlockChain.Release(item);
		}
		CurrentBoardChains.Clear();
		
		foreach(AIBlockChain item in workingChains)
		{
			AIBlockChain.Release(item);
		}
		workingChains.Clear();
	}
}
