/*
 * Models one block on a GameBoard: where it is in scaled integer simulation units, which grid tile
 * it claims, which chain it belongs to, and its dying and formation animations. Each game cycle,
 * Move applies fall or jump motion. It then resolves contact with other blocks, wall tiles and the
 * floor by pushing blocks upward through ShiftUpwards. It claims a tile once the block is
 * grid-aligned, and may run a game-over check or emit a stream on a hard landing. EmitStream turns
 * a click or an incoming stream into Chain membership and new streams through
 * Game.Instance.AddStream. Blocks are pooled: GetNextFree hands out released instances, and
 * Release runs Reset before putting a block back in the static list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//A single block that has fallen into the board.

public class Block{
  /// <summary>
  /// Downward speed in simulation units, added to YSim on each Move while no tile is claimed.
  /// Landing on a slower falling block copies that block's rate; landing otherwise, and any swap,
  /// set it to zero.
  /// </summary>
  public int CurrentFallRate;
  /// <summary>
  /// A nonzero value marks the block as jumping. Move then drops the tile claim and lifts the block
  /// by this amount each cycle. The rate grows by BlockJumpAccelerationSim per cycle, capped at
  /// BlockJumpMaxRateSim.
  /// </summary>
  public int CurrentJumpRate;
  /// <summary>
  /// Upward distance still to travel. Once the rate reaches or passes it, the last step moves
  /// exactly this much, and both the rate and this value go back to zero.
  /// </summary>
  public int CurrentJumpRemaining;
  public GameBoard Board;
  /// <summary>
  /// Drawn as an overlay only on plain blocks; RenderOverlay clears it when the block has special
  /// data.
  /// </summary>
  public bool IsDirectionLocked;
  /// <summary>
  /// While set, Render skips the dying animation and RenderOverlay keeps drawing the board overlay
  /// even during dying or formation. For special blocks, RenderOverlay clears it instead.
  /// </summary>
  public bool IsBoardedUp;
  /// <summary>
  /// Recomputed on every SetBlockDesc, from the special data or, for plain blocks, from the color.
  /// </summary>
  public bool IsClickable;
  /// <summary>
  /// Becomes true on the first Move, which is when a special block's formation animation is
  /// started.
  /// </summary>
  public bool HasMovedYet;
  public int YSimAtEndOfLastMove = -999;
  private int LastGameSecondDescSet;

  private BlockColor blockColor;
  private SpecialBlockType special;
  public SpecialBlockGroupData SpecialGroupData;
  private SpecialBlock specialData;
  /// <summary>
  /// Move writes the mirrored living-stone type here when the neighbouring tile on its side is
  /// empty or missing; Reset sets it back to None.
  /// </summary>
  public SpecialBlockType WillBecomeSpecial;
  /// <summary>
  /// When a Charred block is broken, KillBlock restores these. A null color or direction is
  /// replaced by a random one.
  /// </summary>
  public BlockColor ColorBeforeBecomingSpecial;
  public BlockDirection? DirectionBeforeBecomingSpecial;
  /// <summary>
  /// Written by KillBlock, and by Move for blocks removed above the board in Zen.
  /// CauseBlocksAboveToHardFall does nothing for Evaporation.
  /// </summary>
  public BlockClearingMethod? MethodByWhichIWasCleared;
  /// <summary>
  /// Index into BlockManualMarkLetters. Values outside the array's range, including the reset value
  /// -1, draw no manual mark.
  /// </summary>
  public int Mark = -1;

  private BlockDirection direction = BlockDirection.Down;

  public int CountAdjacentToSingleChain;

  /// <summary>
  /// Read by Move when deciding whether a block has settled and whether a column is game over;
  /// Reset clears it.
  /// </summary>
  public bool MovedUpwardsDuringLastMove = false;
  /// <summary>
  /// One-shot scoring flags. On the first Move where YSim &gt;= -BlockSizeSimMinusOne (the block's
  /// top is less than one block above the board), each set flag adds one to its board counter and
  /// is cleared.
  /// </summary>
  public bool ShouldBeCountedForBlockDropping;
  public bool ShouldBeCountedForBlockAddedScoring;

  /// <summary>
  /// Top-left position in simulation units; the Disp values are these divided by SimScale. Move
  /// copies XSim and YSim into LastXSim and LastYSim before moving, and Render compares the pairs
  /// to tell whether the block is standing still.
  /// </summary>
  public int XSim;
  public int YSim;
  public int LastXSim;
  public int LastYSim;
  public int XDisp;
  public int YDisp;

  /// <summary>
  /// Cached far edges, equal to the position plus BlockSizeSim. Only SetX and SetY keep them in
  /// step, so assigning XSim or YSim directly would leave every overlap test reading stale values.
  /// </summary>
  public int BottomSim;
  public int RightSim;

  /// <summary>
  /// Two-way link with GameBoardTile.ClaimedBlock. UnclaimTile and TryToClaimTile set or clear both
  /// sides together.
  /// </summary>
  public GameBoardTile ClaimedTile;


  /// <summary>
  /// Seed values for the chain this block starts if it emits after a hard landing.
  /// CauseBlocksAboveToHardFall copies them from the clearing chain. Move sets them back to 0, 1
  /// and 1 whenever the block is in a chain or has no hard landing pending.
  /// </summary>
  public int NextChainAddedBlockCount;
  public int NextChainNumber = 1;
  public int NextChainNumberWithoutBonuses = 1;

  public int NumberCyclesBeforeNextSoundEffect;

  /// <summary>
  /// -1 means alive, and any value &gt;= 0 means dying. ProcessDyingCountRemaining counts it down
  /// to 0, and the adjacency searches skip any block whose value is &gt;= 0.
  /// </summary>
  public int DyingCountRemaining = -1;
  public GameImageAnimator CurrentDyingAnimation;
  public GameImageAnimator CurrentFormationAnimation;
  /// <summary>
  /// Drawn by Render while set. Move counts CurrentActivationAnimationCountRemaining down and drops
  /// this reference once the count is no longer positive.
  /// </summary>
  public GameImageAnimator CurrentActivationAnimationNonUniqueReference;
  public int CurrentActivationAnimationCountRemaining;
  /// <summary>
  /// Stops the formation animation from starting or continuing; ClearFormation sets it back to
  /// false.
  /// </summary>
  public bool SkipsFormation;



  /// <summary>
  /// WillHaveHardLanding marks a block knocked loose by a clear below it. LastWillHaveHardLanding
  /// holds its value from the start of the current Move, because claiming a tile during the move
  /// can clear the live flag before the landing effects are decided.
  /// </summary>
  public bool HasSettled;
  public bool WillHaveHardLanding;
  public bool LastWillHaveHardLanding;

  /// <summary>
  /// Both shakers are advanced in Move and discarded once ShakeCount reaches zero or below.
  /// </summary>
  public Shaker WholeBlockShaker = null;
  public Shaker OverlayShaker = null;
  public bool SkipOverlay = false;
  public bool IsPaletteEmpty;
  public bool IsPaletteWall;
  /// <summary>
  /// When set, Render draws this image at PaletteImageOffsets (plus the shake offsets) in place of
  /// the block's own image. The offset is not derived from XDisp or YDisp.
  /// </summary>
  public GameImage PaletteImage;
  public ZenmevelPoint PaletteImageOffsets;

  public string DebugText = String.Empty;
  private DrawDarkType drawDarkType = DrawDarkType.NotDark;
  
  /// <summary>
  /// Images and animator shared by every block. Render draws selectedBlockImage and
  /// fallingBlockImage, and RenderOverlay draws the full, locked and boarded-up images, without
  /// checking them for null.
  /// </summary>
  public static GameImage selectedBlockImage = null;
  public static GameImage selectedBlockFullImage = null;
  public static GameImage fallingBlockImage = null;
  public static GameImage directionLockedBlockImage = null;
  public static GameImage boardedUpBlockImage = null;
  public static GameImageAnimator StandardDyingAnimator = null;
  
  private int arrowXOffset = 0;//so it jiggles a bit if you shake it
  private int arrowYOffset = 0;//so arrows line up right when you're close to the ceiling
  /// <summary>
  /// Remembered by Render so that RenderOverlay can draw the same arrow image again additively for
  /// a full chain. Render therefore has to run before RenderOverlay each frame.
  /// </summary>
  private GameImage LastBlockDrawnImage = null;
  private bool IsToBeSkipped = false;

  /// <summary>
  /// Lightens a plain block's base tint to ReallyLightGray before hint darkening is applied.
  /// </summary>
  public bool IsSmartDragQuasiLocked = false;
  

  /// <summary>
  /// Indexed directly by Chain.BlocksInChainCount in RenderOverlayGUI, so each array needs an entry
  /// for the largest chain count that can occur.
  /// </summary>
  public static ZenmevelSize[] BlocksInChainSizesSmall = null;
  public static ZenmevelSize[] BlocksInChainSizesLarge = null;

  public static string BlockAutoMarkLetter = String.Empty;
  public static string[] BlockManualMarkLetters = null;
  public static ZenmevelSize[] BlockManualMarkLetterSizes = null;
  public static ZenmevelSize BlockAutoMarkLetterSize;

  /// <summary>
  /// Assigned from Board.LastGameBoardBlockID++ in GetNextFree. It keys Board.BlocksByID and
  /// Chain.OtherBlocksHitByChain. ShiftUpwards also uses it to break ties when two blocks share a
  /// YSim.
  /// </summary>
  public int GameBoardBlockID;
  public Chain CurrentChain;

  /// <summary>
  /// When nonzero, CauseBlocksAboveToHardFall passes this count to the block above instead of the
  /// clearing chain's own block total.
  /// </summary>
  public int StartingBlockCountForChainTriggeredByBlockFallingIntoThisOnesPlace = 0;

  /// <summary>
  /// Sets X and recomputes XDisp and RightSim from it. For example, with block size B, SetX(3B,
  /// false) gives Column 3 and RightSim 4B and leaves LastXSim unchanged.
  /// </summary>
  public void SetX( int XSim, bool SetLastXSim ) {
    this.XSim = XSim;
    this.XDisp = XSim / Configuration.SimScale;
    this.RightSim = this.XSim + (Configuration.BlockSizeSim); 
    if ( SetLastXSim ) {
      this.LastXSim = this.XSim;
    }
  }

  /// <summary>
  /// Vertical counterpart of SetX; YSim grows downward, so falling adds to it.
  /// </summary>
  public void SetY( int YSim, bool SetLastYSim ) {
    this.YSim = YSim;
    this.YDisp = YSim / Configuration.SimScale;
    this.BottomSim = this.YSim + (Configuration.BlockSizeSim); 
    if ( SetLastYSim )
      this.LastYSim = this.YSim;
  }

  /// <summary>
  /// Integer division truncates toward zero. With block size B, a YSim of -B/2 (half above the
  /// board) still reports Row 0, while -B reports -1.
  /// </summary>
  public int Row { get {
    return YSim / Configuration.BlockSizeSim;
  } }
  public int Column { get {
    return XSim / Configuration.BlockSizeSim;
  } }

  public BlockColor BlockColor { get { return blockColor; } }
  public SpecialBlockType Special { get { return special; } }
  public SpecialBlock SpecialData { get { return specialData; } }

  /// <summary>
  /// The stream that last reached this block when it emitted, and the game cycle of that emission.
  /// EmitStream reads both when another chain merges into this block's chain.
  /// </summary>
  private BoardStream LastEmit_Stream;
  private int LastEmit_GameCycle = -1;
  private int SavedFor_ProcessFireOnClearBehavior_KillingChainNumber = -1;

  /// <summary>
  /// Sets the special type and color, then derives SpecialGroupData, the shared SpecialBlock entry
  /// from Game.Instance.SpecialBlocks, and IsClickable. It logs a type that has no group data or
  /// whose group data is marked unused. A plain block is clickable unless its color is null or
  /// matches all colors.
  /// </summary>
  public void SetBlockDesc( SpecialBlockType SpecialType, BlockColor BlockColor ) {
    if ( Board != null )
      LastGameSecondDescSet = Board.GameSecond;

    this.special = SpecialType;

    if ( special != SpecialBlockType.None ) {
      SpecialGroupData = SpecialBlockGroupData.GetGroupDataForType( special );
    } else {
      SpecialGroupData = null;
    }
    if ( (SpecialGroupData != null && SpecialGroupData.IsUnused) || (SpecialGroupData == null && SpecialType != SpecialBlockType.None) ) {
      Debug.Log( "Unused block! " + SpecialType );
    }
      

    if ( Game.Instance.SpecialBlocks.ContainsKey( SpecialType ) ) {
      specialData = Game.Instance.SpecialBlocks[SpecialType];
    } else {
      specialData = null;
    }

    this.blockColor = BlockColor;

    if ( specialData != null ) {
      IsClickable = specialData.IsClickable;
    } else {
      IsClickable = true;
      if ( this.BlockColor == null || this.BlockColor.MatchesAll )
        IsClickable = false;
    }
  }

  public BlockDirection Direction { get { return direction; } }

  /// <summary>
  /// Returns early when the direction is unchanged, so repeated calls cost nothing.
  /// </summary>
  public void SetDirection( BlockDirection NewDirection ) {
    if ( direction == NewDirection )
      return;

    this.direction = NewDirection;
  }

  /// <summary>
  /// Returns the block to a blank pooled state. Remove(false) must run while Board is still set, so
  /// that the block leaves Board.Blocks and BlocksByID before Board is nulled below. The board's
  /// LastSwitchedColorChangeBlock is cleared first for the same reason. Clearing workingBlocks
  /// drops the references to neighbouring blocks.
  /// </summary>
  public void Reset(int GameBoardBlockID ) {

    if ( Board != null && Board.LastSwitchedColorChangeBlock == this )
      Board.LastSwitchedColorChangeBlock = null;

    workingBlocks.Clear();
    Remove( false );
    SetX( 0, true );
    SetY( 0, true );
    CurrentFallRate = 0;
    CurrentJumpRate = 0;
    CurrentJumpRemaining = 0;
    Board = null;
    IsDirectionLocked = false;
    IsBoardedUp = false;
    IsClickable = false;
    HasMovedYet = false;
    LastGameSecondDescSet = 0;
    Mark = -1;

    blockColor = null;
    special = SpecialBlockType.None;
    SpecialGroupData = null;
    specialData = null;
    WillBecomeSpecial = SpecialBlockType.None;
    this.direction = BlockDirection.Down;
    
    NextChainAddedBlockCount = 0;
    NextChainNumber = 1;
    NextChainNumberWithoutBonuses = 1;
    DyingCountRemaining = -1;
    NumberCyclesBeforeNextSoundEffect = 0;
    ClearDying();
    ClearFormation();
    CurrentActivationAnimationNonUniqueReference = null;
    CurrentActivationAnimationCountRemaining = 0;
    HasSettled = false;
    WillHaveHardLanding = false;
    LastWillHaveHardLanding = false;

    DebugText = String.Empty;

    SkipOverlay = false;
    OverlayShaker = null;
    WholeBlockShaker = null;
    IsPaletteEmpty = false;
    PaletteImage = null;
    PaletteImageOffsets = ZenmevelPoint.Create( 0, 0 );
    arrowXOffset = 0;
    arrowYOffset = 0;
    drawDarkType = DrawDarkType.NotDark;
    LastBlockDrawnImage = null;
    IsToBeSkipped = false;

    this.GameBoardBlockID = GameBoardBlockID;

    this.StartingBlockCountForChainTriggeredByBlockFallingIntoThisOnesPlace = 0;

    this.ColorBeforeBecomingSpecial = null;
    this.DirectionBeforeBecomingSpecial = null;
    this.MethodByWhichIWasCleared = null;
    
    LastEmit_GameCycle = -1;
    LastEmit_Stream = null;

    MovedUpwardsDuringLastMove = false;
    YSimAtEndOfLastMove = -999;

    ShouldBeCountedForBlockDropping = false;
    ShouldBeCountedForBlockAddedScoring = false;

    SavedFor_ProcessFireOnClearBehavior_KillingChainNumber = -1;
  }
  
  /// <summary>
  /// Starts the block dying, or reverts a Charred block to a plain one. For chain kills it also
  /// spreads the kill to neighbours in the four directions: Tinder of the matching color, and every
  /// Charred block. Explode adds debris particles when ShowExplosion is true.
  /// </summary>
  public void KillBlock(
    bool IsKilledFromChain, bool IsKilledFromSpecial, int KillingChainNumber,
    bool ShowExplosion, BlockClearingMethod ClearingMethod
  ) {
    // Specials flagged IndestructibleFromSpecials ignore kills that come from special blocks.
    if ( IsKilledFromSpecial && specialData != null && specialData.IndestructibleFromSpecials )
      return;
    // A block that is already dying is not killed again. Because DyingCountRemaining is set before
    // neighbours are visited, recursive kills that reach this block back return here.
    if ( CurrentDyingAnimation != null || DyingCountRemaining >= 0 )
      return;

    this.MethodByWhichIWasCleared = ClearingMethod;
    
    // A block whose top is already below the board floor finishes dying at once: count 0 and no
    // animation.
    if ( YSim > Board.SimPixelHeight ) {
      DyingCountRemaining = 0;
      ClearDying();
      if ( ShowExplosion )
        Explode();
      return;
    }
    
    switch( this.Special ) {
      // Charred blocks do not die. They get a color and direction and become plain blocks with
      // DyingCountRemaining still -1.
      case SpecialBlockType.Charred:
        DyingCountRemaining = -1;
        
        //we don't set the CurrentDyingAnimation so that it does not have the little particle explosion

        BlockColor BlockColor = this.ColorBeforeBecomingSpecial;
        if ( BlockColor == null ) {
          if ( Board.ColorFrequencies == null ) {
          if ( Board.GameStyles.Contains( GameStyle.SunAndMoon ) ) {
            // Random.Next treats the upper bound as exclusive, so this picks index 7 or 8. The
            // other branch picks any index from 0 to NumberOfDistinctColors.
            BlockColor = BlockColor.AllColors[Board.Random.Next( 7, 9 )];
          } else {
            BlockColor = BlockColor.AllColors[Board.Random.Next( 0, 1 + Board.NumberOfDistinctColors )];
          }
          } else {
            // Weighted pick over the nine ColorFrequencies entries. For weights [2,0,3,0,…], total
            // is 5. Random values 0–1 give index 0 and 2–4 give index 2, and the zero-weight index
            // is never chosen.
            int total = 0;
            for ( int i = 0; i < 9; i++ ) {
              total += Board.ColorFrequencies[i];
            }

            // Grab value between 0,total
            int randomValue = Board.Random.Next( 0, total );

            // Cumulative distribution function
            int cdf = 0;
            for ( int i = 0; i < 9; i++ ) {
              cdf += Board.ColorFrequencies[i];
              if ( randomValue < cdf ) {
                BlockColor = BlockColor.AllColors[i];
                break;
              }
            }
          }
        }
        if ( this.DirectionBeforeBecomingSpecial != null ) {
          this.SetDirection( this.DirectionBeforeBecomingSpecial.Value );
        } else {
          // Picks any direction value from Up up to, but not including, Length.
          this.SetDirection( (BlockDirection)Board.Random.Next( (int)BlockDirection.Up, (int)BlockDirection.Length ) );
        }
        Board.TotalBlocksUncharred++;
        SetBlockDesc( SpecialBlockType.None, BlockColor );
        Game.Instance.PlaySound( "CharredBreak" );
        break;
      default:
        // Normal death. The countdown starts at DefaultDyingCount. The dying animator is copied
        // from the special data or the standard animator, so each block advances its own frames.
        DyingCountRemaining = Configuration.DefaultDyingCount;
        if ( specialData != null && specialData.DyingAnimator != null ) {
          CurrentDyingAnimation = specialData.DyingAnimator.GetCopy( false );
        } else if ( StandardDyingAnimator != null ) {
          CurrentDyingAnimation = StandardDyingAnimator.GetCopy( false );
        }
        switch ( Special ) {
          case SpecialBlockType.Tinder:
            Game.Instance.PlaySound( "Tinder" );
            break;
        }


        if ( IsKilledFromChain ) {
          // Uses the four-direction neighbour search and skips blocks already in a chain. The
          // neighbours' kills pass IsKilledFromChain false, so they do not spread any further.
          FillWorkingBlocksWithLimitedAdjacentNonDying( true );
          foreach ( Block block in workingBlocks ) {
            switch ( block.Special ) {
              case SpecialBlockType.Tinder:
                if ( this.BlockColor != null && this.BlockColor.ColorIndex == block.SpecialData.MatchesColorIndex ) {
                  block.KillBlock( false, false, KillingChainNumber, false, BlockClearingMethod.AdjacentChain );
                }
                break;
              case SpecialBlockType.Charred:
                block.KillBlock( false, false, KillingChainNumber, false, BlockClearingMethod.DeCharring );
                break;
            }
          }
        }
      
        if ( ShowExplosion )
          Explode();
        break;
    }
  }

  public void ProcessFireOnClearBehavior(
  ) {
  }

  /// <summary>
  /// Fills workingBlocks with every living block other than this one whose top-left corner lies
  /// within 1.5 block sizes of this block's top-left corner on both axes. Diagonal neighbours are
  /// included. With block size 100 and this block at (300,300), any corner from 150 to 450 on each
  /// axis qualifies. NonChainOnly leaves out blocks already in a chain.
  /// </summary>
  public void FillWorkingBlocksWithAllAdjacentNonDying( 
    bool NonChainOnly
  ) {

    workingBlocks.Clear();
    if ( Board == null )
      return;

    int StartX = this.XSim - (Configuration.BlockSizeSim) - (int)(Configuration.BlockSizeSim*0.5),
        StartY = this.YSim - (Configuration.BlockSizeSim) - (int)(Configuration.BlockSizeSim*0.5),
        EndX = this.RightSim + (int)(Configuration.BlockSizeSim*0.5),
        EndY = this.BottomSim + (int)(Configuration.BlockSizeSim*0.5);
    
    for ( int i = 0; i < Board.Blocks.Count; i ++ ) {
      Block Other = Board.Blocks[i];

      if ( Other.DyingCountRemaining >= 0 )
        continue;
      
      if ( this == Other )
        continue;
      
      if ( NonChainOnly && Other.CurrentChain != null )
        continue;
      
      if ( Other.XSim < StartX || Other.XSim > EndX || 
           Other.YSim < StartY || Other.YSim > EndY )
        continue;

      workingBlocks.Add( Other );
    }
  }

  /// <summary>
  /// Same outer box as the search above, minus the diagonals. With block size 100 and this block at
  /// (300,300), the left column is XSim &lt; 225 and the right column is RightSim &gt; 425. A block
  /// in either side column is kept only when YSim &gt;= 225 and BottomSim &lt;= 425, so (200,300)
  /// is accepted and (200,200) is rejected. In the middle column, blocks above and below are kept.
  /// </summary>
  public void FillWorkingBlocksWithLimitedAdjacentNonDying( 
    bool NonChainOnly
  ) {
    workingBlocks.Clear();
    if ( Board == null )
      return;

    int StartX = this.XSim - (Configuration.BlockSizeSim) - (int)(Configuration.BlockSizeSim*0.5),
        StartY = this.YSim - (Configuration.BlockSizeSim) - (int)(Configuration.BlockSizeSim*0.5),
        EndX = this.RightSim + (int)(Configuration.BlockSizeSim*0.5),
        EndY = this.BottomSim + (int)(Configuration.BlockSizeSim*0.5);
    int SlimdownValue = (int)(Configuration.BlockSizeSim*0.75);
    int SlimdownEndValue = (int)(Configuration.BlockSizeSim*0.25);
    int SpecialStartX = StartX + SlimdownValue,
        SpecialStartY = StartY + SlimdownValue,
        SpecialEndX = EndX - SlimdownEndValue,
        SpecialEndY = EndY - SlimdownEndValue;
    
    for ( int i = 0; i < Board.Blocks.Count; i ++ ) {
      Block Other = Board.Blocks[i];

      if ( Other.DyingCountRemaining >= 0 )
        continue;
      
      if ( this == Other )
        continue;
      
      if ( NonChainOnly && Other.CurrentChain != null )
        continue;
      
      if ( Other.XSim < StartX || Other.XSim > EndX || 
           Other.YSim < StartY || Other.YSim > EndY )
        continue;

      if ( Other.XSim < SpecialStartX ) {
        //left column
        if ( Other.YSim >= SpecialStartY && Other.BottomSim <= SpecialEndY ) {
          //yes, adjacent
        } else {
          //not adjacent
          continue;
        }
      } else if ( Other.RightSim > SpecialEndX ) {
        //right column
        if ( Other.YSim >= SpecialStartY && Other.BottomSim <= SpecialEndY ) {
          //yes, adjacent
        } else {
          //not adjacent
          continue;
        }
      }

      workingBlocks.Add( Other );
    }
  }

  /// <summary>
  /// After this block is cleared, frees every block resting fully above it in its column so they
  /// fall. The closest one, or the block claiming the tile above, is marked for a hard landing.
  /// When a chain caused the clear, that block inherits chain seeds. For example, chain number 2
  /// with 4 blocks and 1 added block gives it NextChainAddedBlockCount 5 and NextChainNumber 3.
  /// </summary>
  public void CauseBlocksAboveToHardFall( Chain FromChain ) {

    if ( Board == null )
      return;

    if ( YSim > Board.SimPixelHeight )
      return;
    
    switch ( this.MethodByWhichIWasCleared ) {
    case BlockClearingMethod.Evaporation:
      return;
    }

    Block topBlock = null;

    //note: you may want to replace this with working blocks if it gets slow
    List<Block> Blocks = Board.Blocks;
    for ( int i = 0; i < Blocks.Count; i++ ) {
      Block Block = Blocks[i];
      // Only blocks above this one whose horizontal span overlaps this block's column and whose
      // bottom does not reach into it are affected.
      if ( Block.YSim >= this.YSim || Block == this )
        continue;

      if ( Block.XSim + (Configuration.BlockSizeSim) <= XSim || 
           Block.XSim >= XSim+(Configuration.BlockSizeSim) )
        continue;

      if ( Block.BottomSim > this.YSim )
        continue;

      Block.UnclaimTile();

      // A block counts as the one directly on top when its bottom is within SimScale5 of this
      // block's top. The claimed tile above overrides that choice.
      if ( Block.BottomSim >= this.YSim - Configuration.SimScale5 ) {
        topBlock = Block;
      }
    }

    GameBoardTile GameBoardTile = ClaimedTile;
    if ( GameBoardTile != null && GameBoardTile.TileAbove != null && GameBoardTile.TileAbove.ClaimedBlock != null ) {
      topBlock = GameBoardTile.TileAbove.ClaimedBlock;
    }

    // Immobile specials never fall, so they are not given a hard landing.
    if ( topBlock != null && topBlock.specialData != null && topBlock.specialData.IsImmobile )
      topBlock = null;

    if ( topBlock != null ) {
      topBlock.WillHaveHardLanding = true;

      if ( FromChain != null ) {
        if ( StartingBlockCountForChainTriggeredByBlockFallingIntoThisOnesPlace != 0 ) {
          topBlock.NextChainAddedBlockCount = StartingBlockCountForChainTriggeredByBlockFallingIntoThisOnesPlace;
        } else {
          topBlock.NextChainAddedBlockCount = FromChain.BlocksInChainCount + FromChain.AddedBlockCount;
        }
        topBlock.NextChainNumber = FromChain.ChainNumber + 1;
        topBlock.NextChainNumberWithoutBonuses = FromChain.ChainNumberWithoutBonuses + 1;
      }
    }
  }

  /// <summary>
  /// Six debris particles: two fast ones diagonally up, two slower ones diagonally up, and two fast
  /// sideways ones drifting down. A negative Y change moves upward.
  /// </summary>
  public void Explode() {
    DropStreamExplosion( -Configuration.StreamExplosionFullSpeedSim, -Configuration.StreamExplosionFullSpeedSim );
    DropStreamExplosion( Configuration.StreamExplosionFullSpeedSim, -Configuration.StreamExplosionFullSpeedSim );
    DropStreamExplosion( -Configuration.StreamExplosionPartSpeedSim, -Configuration.StreamExplosionPartSpeedSim );
    DropStreamExplosion( Configuration.StreamExplosionPartSpeedSim, -Configuration.StreamExplosionPartSpeedSim );
    DropStreamExplosion( -Configuration.StreamExplosionFullSpeedSim, Configuration.StreamExplosionPartSpeedSim );
    DropStreamExplosion( Configuration.StreamExplosionFullSpeedSim, Configuration.StreamExplosionPartSpeedSim );
  }

  /// <summary>
  /// Flood-fills the kill through touching plain blocks of the same color index, including diagonal
  /// neighbours. Blocks that are in chains or are special are skipped. The recursion ends because
  /// each killed block is dying and is left out of later searches. Each recursive call fills the
  /// neighbour's own workingBlocks, so this loop's list is not disturbed.
  /// </summary>
  public void DestroyAdjacentBlocksOfSameColor() {
    if ( this.BlockColor == null )
      return;
    
    FillWorkingBlocksWithAllAdjacentNonDying( true );
    foreach( Block Other in workingBlocks ) {
      if ( Other.Special != SpecialBlockType.None )
        continue;
      if ( Other.BlockColor != null && Other.BlockColor.ColorIndex == this.BlockColor.ColorIndex ) {
        Other.KillBlock( false, false, 0, false, BlockClearingMethod.ColorReaction );
        Other.DestroyAdjacentBlocksOfSameColor();
      }
    }
  }

  /// <summary>
  /// QuadRepeater fully matches any color, and Inverter and Energizer give a non-redirecting match
  /// for any color. Otherwise a null or match-all incoming color matches nothing. A block matches
  /// fully when its color is the same instance or is itself match-all.
  /// </summary>
  public BlockMatchType GetBlockMatchesColor( BlockColor Color ) {

    switch ( this.special ) {
      case SpecialBlockType.QuadRepeater: return BlockMatchType.FullMatch;
      case SpecialBlockType.Inverter:
      case SpecialBlockType.Energizer:
        return BlockMatchType.NonRedirectingMatch;
    }
    
    if ( Color == null || Color.MatchesAll )
      return BlockMatchType.NoMatch;
    
    if ( this.BlockColor != null && (
        Color == this.BlockColor || 
        ( this.BlockColor.MatchesAll )
      )
    ) {
      return BlockMatchType.FullMatch;
    }
    
    return BlockMatchType.NoMatch;
  }

  /// <summary>
  /// Solid special types absorb any real color. Other specials absorb only the color index named by
  /// their BlocksColorIndex. Null or match-all colors are never absorbed.
  /// </summary>
  public bool GetBlockAbsorbsColor( BlockColor Color ) {
    if ( Color == null || Color.MatchesAll )
      return false;

    switch ( Special ) {
      case SpecialBlockType.Stone:
      case SpecialBlockType.Tinder:
      case SpecialBlockType.StoneLiving:
      case SpecialBlockType.StoneLiving_FlipX: 
      case SpecialBlockType.Metal: 
      case SpecialBlockType.WallSolid:
        return true;
      default:
        if ( specialData != null && specialData.BlocksColorIndex == Color.ColorIndex ) {
          return true;
        }
        break;
    }
    
    return false;
  }

  public bool GetBlockReactsWithAndAbsorbsColor( BlockColor Color ) {
    if ( Color == null || Color.MatchesAll )
      return false;

    return false;
  }

  /// <summary>
  /// One simulation step. It advances shakes and animations and applies fall or jump motion. It
  /// then stops the block on the floor, on another block or on a wall tile, handles landing above
  /// the top, glass breaks and hard-landing emission, and finally advances dying. Returning early
  /// at several stages skips the dying tick for that cycle.
  /// </summary>
  public void Move( bool AllowEmission, bool IsForInitialSetup) {

    if (!HasMovedYet) {
      // The formation animation starts on the first Move, unless SkipsFormation is set.
      if (specialData != null && specialData.FormationAnimator != null && !SkipsFormation) {
        CurrentFormationAnimation = specialData.FormationAnimator.GetCopy(false);
      }
      HasMovedYet = true;
    }

    // --- OVERLAY SHAKE ---
    if (OverlayShaker != null) {
      OverlayShaker.Update();
      if (OverlayShaker.ShakeCount <= 0) {
        OverlayShaker = null;
      }
    }
    // --- WHOLE BLOCK SHAKE ---
    if (WholeBlockShaker != null) {
      WholeBlockShaker.Update();
      if (WholeBlockShaker.ShakeCount <= 0) {
        WholeBlockShaker = null;
      }
    }
    // --- FORMATION ANIM ---
    if (CurrentFormationAnimation != null) {
      // While a formation animation is running, the block does not move. Dying cancels the
      // animation. During initial setup the animation is left where it is; otherwise it advances
      // one frame and is cleared when it reaches its end.
      if (DyingCountRemaining >= 0 || CurrentDyingAnimation != null || SkipsFormation) {
        ClearFormation();
      } else {
        if (IsForInitialSetup) {
          return;
        } else {
          CurrentFormationAnimation.SetAnimation();
          if (CurrentFormationAnimation.HasReachedEnd) {
            ClearFormation();
          }
          return;
        }
      }
    }
    // --- CANT MOVE AT ALL ---
    if (IsForInitialSetup && SpecialGroupData != null && !SpecialGroupData.CanMoveDuringInitialSetup) {
      return;
    }
    // --- Activation ANIM ---
    if (CurrentActivationAnimationCountRemaining > 0) {
      // The activation animation is drawn by Render until this countdown runs out, after which the
      // reference is dropped.
      CurrentActivationAnimationCountRemaining--;
    } else if (CurrentActivationAnimationNonUniqueReference != null) {
      CurrentActivationAnimationNonUniqueReference = null;
    }

    // --- EMIT THROUGH CHAINS ---
    if (ShouldBeCountedForBlockDropping && YSim >= -Configuration.BlockSizeSimMinusOne && Board != null) {
      Board.TotalBlocksDropped++;
      ShouldBeCountedForBlockDropping = false;
    }
    if (ShouldBeCountedForBlockAddedScoring && YSim >= -Configuration.BlockSizeSimMinusOne && Board != null) {
      Board.BoardScore++;
      ShouldBeCountedForBlockAddedScoring = false;
    }


    // Keep around for later
    this.LastXSim = this.XSim;
    this.LastYSim = this.YSim;
    this.LastWillHaveHardLanding = WillHaveHardLanding;

    // Immobile blocks never fall; they only claim their tile once grid-aligned.
    if ( this.specialData != null && this.specialData.IsImmobile ) {
      WillHaveHardLanding = false;
      if ( this.ClaimedTile == null ) {
        TryToClaimTile( true );
      }
      return;
    }

    switch ( this.Special ) {
      case SpecialBlockType.StoneLiving:
      case SpecialBlockType.StoneLiving_FlipX:
        // On the first cycle of every tenth game second (after second 0), a living stone that
        // holds a tile swaps with its neighbour: StoneLiving with the block to its right, the
        // FlipX variant with the block to its left. If that side has no tile or no block, it
        // schedules the mirrored type and ends this Move.
        if ( this.ClaimedTile != null && Board != null && Board.GameSecondCycleCount == 0 && Board.GameSecond > 0 && 
             (Board.GameSecond % 10) == 0 ) {
          Block swapTarget = null;
          if ( this.Special == SpecialBlockType.StoneLiving ) {
            if ( this.ClaimedTile.TileToRight == null || this.ClaimedTile.TileToRight.ClaimedBlock == null ) {
              this.WillBecomeSpecial = SpecialBlockType.StoneLiving_FlipX;
              Game.Instance.PlaySound( "Living" );
              return;
            } 
            swapTarget = this.ClaimedTile.TileToRight.ClaimedBlock;
          } else {
            if ( this.ClaimedTile.TileToLeft == null || this.ClaimedTile.TileToLeft.ClaimedBlock == null ) {
              this.WillBecomeSpecial = SpecialBlockType.StoneLiving;
              Game.Instance.PlaySound( "Living" );
              return;
            } 
            swapTarget = this.ClaimedTile.TileToLeft.ClaimedBlock;
          }
          if ( swapTarget != null ) {
            this.SwapWithBlock( swapTarget );
            Game.Instance.PlaySound( "Living" );
          }
        }
        break;
    }


    int PixelHeight = Board.SimPixelHeight;

    bool IsJumping = false;
    bool IsWater = false;
    
    if ( this.BottomSim > PixelHeight ) {
      this.UnclaimTile();
    }
    
    // Check if moving is allowed.
    if ( CurrentJumpRate != 0 ) {
      IsJumping = true;
      UnclaimTile();
    }
    
    if ( ClaimedTile == null ) {
      // Graviton adds twice the acceleration per cycle with no cap. Otherwise the rate rises by
      // one acceleration step up to BlockFallMaxRateSim; with a step of a and a cap of 3a, the
      // rate goes 0, a, 2a, 3a and then stays at 3a.
      if ( Board.GameStyles.Contains( GameStyle.Graviton ) ) {
        this.CurrentFallRate += Configuration.BlockFallAccelerationSim + Configuration.BlockFallAccelerationSim;
      } else {
        if ( CurrentFallRate < Configuration.BlockFallMaxRateSim ) {
          CurrentFallRate += Configuration.BlockFallAccelerationSim;
          if ( CurrentFallRate > Configuration.BlockFallMaxRateSim ) {
            CurrentFallRate = Configuration.BlockFallMaxRateSim;
          }
        }
      }
      if ( IsJumping ) {
        TryToClaimTile( true );
      } else {
        this.SetY( (this.YSim + CurrentFallRate), false );
        if ( IsWater && this.BottomSim > PixelHeight ) {
          ShiftUpwards( PixelHeight-(Configuration.BlockSizeSim) );
          TryToClaimTile( true );
        }
      }

      bool Settle = false;
      bool CurrentFallRateIsZero = true;
      bool ChildBlockHadFallSpeed = false;
      bool ChildBlockAccepts = false;
      // Jump step. The rate grows and is capped, and the block rises by the rate while the rate is
      // below the remaining distance. The last step covers exactly the remainder and ends the
      // jump.
      if ( CurrentJumpRate != 0 ) {
        if ( ( CurrentJumpRate += Configuration.BlockJumpAccelerationSim) > Configuration.BlockJumpMaxRateSim ) {
          CurrentJumpRate = Configuration.BlockJumpMaxRateSim;          
        }
        if ( CurrentJumpRate < CurrentJumpRemaining ) { CurrentJumpRemaining -= CurrentJumpRate;  ShiftUpwards(YSim - CurrentJumpRate); }
        else { ShiftUpwards(YSim-CurrentJumpRemaining); CurrentJumpRemaining = 0; CurrentJumpRate = 0; }
      }

      // Now, let's check whether we need to stop.
      switch( this.Special ) {
        case SpecialBlockType.QuadRepeater:
        case SpecialBlockType.FlipperBig:
        case SpecialBlockType.FlipperSmall:
        case SpecialBlockType.FlipperSmall_Inverse:
        case SpecialBlockType.StoneLiving:
        case SpecialBlockType.StoneLiving_FlipX:
        case SpecialBlockType.Inverter:
        case SpecialBlockType.Energizer:
        case SpecialBlockType.Stone:
        case SpecialBlockType.MetalGrille:
          // These hard types do not land on the floor. Once their top passes below it they die:
          // during setup instantly and silently, otherwise with a fall-through kill and a metal or
          // stone sound.
          if( YSim > PixelHeight ) {
            if ( IsForInitialSetup ) {
              DyingCountRemaining = 0;
            } else {
              KillBlock( false, false, NextChainNumber, false, BlockClearingMethod.FallThrough );
              switch ( this.Special ) {
              case SpecialBlockType.QuadRepeater:
              case SpecialBlockType.FlipperBig:
              case SpecialBlockType.FlipperSmall:
              case SpecialBlockType.FlipperSmall_Inverse:
              case SpecialBlockType.Inverter:
              case SpecialBlockType.Energizer:
              case SpecialBlockType.MetalGrille:
                Game.Instance.PlaySound( "MetalDeath" );
                break;
              default:
                Game.Instance.PlaySound( "StoneBreak" );
                break;
              }
            }
            return;
          }
          break;
        case SpecialBlockType.Glass:
          // Glass breaks as soon as its bottom passes the floor, but Move goes on with the rest of
          // the step.
          if( BottomSim > PixelHeight ) {
            if ( IsForInitialSetup ) {
              DyingCountRemaining = 0;
            } else {
              KillBlock( false, false, NextChainNumber, false, BlockClearingMethod.BreakFromFall );
              Game.Instance.PlaySound( "GlassBreak" );
            }
          }
          break;
        default:
          // Ordinary blocks stop on the floor. The bottom is snapped to the board height, then any
          // block now overlapping this one in the same column is resolved. This block takes that
          // block's fall rate if it is falling slower, otherwise stops, and moves to sit just
          // above it.
          if( BottomSim > PixelHeight ) {
            Settle = true;
            if ( !IsWater ) {
              ShiftUpwards(Board.SimPixelHeight-(Configuration.BlockSizeSim));
              for ( int i = 0; i < Board.Blocks.Count; i ++ ) {
                Block Block = Board.Blocks[i];
                if (Block==this) {
                  continue;
                }
              
                if (Block.XSim + (Configuration.BlockSizeSim) <= XSim || 
                    Block.XSim >= XSim+(Configuration.BlockSizeSim)) {
                  continue;
                }
              
                if ( ( Block.YSim > this.YSim && Block.YSim < this.BottomSim ) || (YSim==Block.YSim) ) {
                  if ( Block.CurrentFallRate > 0 && Block.CurrentFallRate < this.CurrentFallRate ) {
                    this.CurrentFallRate = Block.CurrentFallRate;
                  } else {
                    this.CurrentFallRate = 0;
                  }
                  CurrentFallRateIsZero = false;
                  ShiftUpwards(Block.YSim-(Configuration.BlockSizeSim));
                  TryToClaimTile( true );
                }
              }
            } else if ( IsWater ) {
              int ValueToSet = this.YSim+Configuration.BlockRiseInWaterRate;
              if ( ValueToSet + (Configuration.BlockSizeSim) < PixelHeight ) {
                ValueToSet = PixelHeight - (Configuration.BlockSizeSim);
                ShiftUpwards( ValueToSet );
                TryToClaimTile( true );
              } else {
                ShiftUpwards( ValueToSet );
              }
            }
          }
          break;
      }
           
      if (!Settle) {
        // Checks for blocks below in the same column that this block's new span has reached, or
        // that share its YSim. Each one settles this block directly on top of it.
        // ChildBlockAccepts is true when the block below is still falling, which defers the
        // landing effects. If this block falls at 5a and lands on one falling at 2a, it continues
        // at 2a and ChildBlockHadFallSpeed is true.
        bool LandsOnDyingBlocks = this.SpecialData != null && this.SpecialData.LandsOnDyingBlocks && this.LastWillHaveHardLanding;
        bool ParentForStillCausingAutoJump = false;
        for ( int k = 0; k < Board.Blocks.Count; k ++ ) {
          Block Block = Board.Blocks[k];
          if (Block==this) {
            continue;
          }
          if (Block.XSim + (Configuration.BlockSizeSim) <= XSim || 
              Block.XSim >= XSim+(Configuration.BlockSizeSim)) {
            continue;
          }
          if ( ( Block.YSim > YSim && Block.YSim < BottomSim ) || (YSim == Block.YSim) ) {
            ParentForStillCausingAutoJump = false;
            if ( !ParentForStillCausingAutoJump ) {

              switch ( this.Special ) {
                default:
                  if ( LandsOnDyingBlocks && Block.DyingCountRemaining >= 0 ) {
                    Settle = true;
                  } else {
                    Settle = true;
                    ChildBlockAccepts = Settle && Block.CurrentFallRate > 0;
                    ChildBlockHadFallSpeed = ChildBlockAccepts && Block.CurrentFallRate > 0 && Block.CurrentFallRate < this.CurrentFallRate;
                  }
                  break;
              }

              if ( Block.CurrentFallRate > 0 && Block.CurrentFallRate < this.CurrentFallRate ) {
                this.CurrentFallRate = Block.CurrentFallRate;
              } else {
                this.CurrentFallRate = 0;
              }
              CurrentFallRateIsZero = false;
              ShiftUpwards(Block.YSim-(Configuration.BlockSizeSim));
            }
          }
        }
      }
      //If you didn't find anything to stop you, maybe there's a wall that stops you.
      if ( !Settle ) {
        // Scans the whole tile grid for wall tiles in this block's column whose top lies inside
        // the block's span, and rests the block on top of the wall.
        GameBoardTile BoardTile;
        GameBoardTile[,] Grid = Board.Tiles;
        int GridWidth = Grid.GetLength(0);
        int GridHeight = Grid.GetLength(1);
        for ( int i = 0; i < GridWidth; i ++ ) {
          for ( int j = 0; j < GridHeight; j ++ ) {
            BoardTile = Grid[i, j];
            if ( !BoardTile.IsWall ) {
              continue;
            }
            if ( BoardTile.Col != this.Column ) {
              continue;
            }
            if ( BoardTile.YSim > YSim && BoardTile.YSim < BottomSim ) {
              Settle = true;
              ShiftUpwards(BoardTile.YSim-(Configuration.BlockSizeSim));
            }
          }
        }
      }
      
      if ( Settle || MovedUpwardsDuringLastMove ) {
        // A block collision leaves the fall rate it already chose; otherwise the rate is set to
        // zero.
        if ( CurrentFallRateIsZero ) {
          CurrentFallRate = 0;
        }
        // The block came to rest with its top above the board. Zen clears a block that is fully
        // above the board when its column has no dying blocks. Other non-puzzle games end when the
        // column holds more blocks than Board.Height and nothing in it is dying. A falling,
        // unclaimed block lower in the column holds off game over, because the column may still
        // settle.
        if ( YSim < 0 && ( !ChildBlockAccepts || (MovedUpwardsDuringLastMove && !LastWillHaveHardLanding) ) ) {
          if ( MovedUpwardsDuringLastMove && ( YSim >= -(Configuration.BlockSizeSim/2) || YSim < -(Configuration.BlockSizeSim/2 + 17625) ) ) {
            //do not do road particles
          } else if ( Board.GameStyles.Contains( GameStyle.Zen ) ) {
            if ( BottomSim <= 0 && Board.GetBlockDyingCountInColumn( this.Column ) == 0 ) {
              Explode();
              this.DyingCountRemaining = 0;
              this.MethodByWhichIWasCleared = BlockClearingMethod.AboveBoardInZen;
            }
          } else {
            if ( !Board.GameStyles.Contains( GameStyle.Puzzle ) && !Board.IsGameOver && BottomSim >= 0 ) {
              bool GameOverForColumn = Board.GetBlockDyingCountInColumn( this.Column ) == 0;
              if ( GameOverForColumn )
                GameOverForColumn = Board.GetBlockCountInColumn( this.Column, false ) > Board.Height;
              if ( GameOverForColumn ) {
                for ( int z = 0; z < Board.Blocks.Count; z ++ ) {
                  Block Block = Board.Blocks[z];
                  if ( Block.XSim + (Configuration.BlockSizeSim) <= XSim || 
                    Block.XSim >= XSim+(Configuration.BlockSizeSim)) {
                    //not in the right area
                  } else {
                    if ( Block.YSim > BottomSim && Block.ClaimedTile == null && !Block.MovedUpwardsDuringLastMove ) {
                      GameOverForColumn = false;
                      break;
                    }
                  }
                }
              }
              if ( GameOverForColumn ) {
                Board.SetGameOver( false );
              }
            }
          }
        } else {
          // An in-board landing claims the tile. Glass shatters on a hard landing unless it landed
          // on a still-falling block. Other blocks that land hard outside a chain emit a
          // full-match stream, which can start a chain seeded from the NextChain values.
          TryToClaimTile( true );
          switch ( this.Special ) {
            case SpecialBlockType.Glass:
              if (LastWillHaveHardLanding && AllowEmission && !ChildBlockAccepts ) {
                KillBlock( false, false, NextChainNumber, false, BlockClearingMethod.BreakFromFall );
                Game.Instance.PlaySound( "GlassBreak" );
              } 
              break;
            default: 
              if (LastWillHaveHardLanding && AllowEmission ) {
                if (!ChildBlockAccepts || ChildBlockHadFallSpeed) {
                  WillHaveHardLanding = false;
                  if ( CurrentChain == null ) {
                    EmitStream( null, null, true, true, false, BlockMatchType.FullMatch, null );
                  }
                }
              }
              break;
          }
        }
      }
    } else {
      // Claimed blocks stay still. If the tile below is free, is not a wall, and the block is not
      // on the floor, the claim is dropped so the block falls on the next cycle.
      CurrentFallRate = 0;
      if ( this.ClaimedTile.TileBelow != null && this.ClaimedTile.TileBelow.ClaimedBlock == null &&
          !this.ClaimedTile.TileBelow.IsWall && this.BottomSim != PixelHeight ) {
        UnclaimTile();
      }
    }

    if ( BottomSim > PixelHeight )
      UnclaimTile();

    ProcessDyingCountRemaining( IsForInitialSetup );

    // Chain seeds survive only while a hard landing is pending and the block is not in a chain.
    if ( this.CurrentChain != null || !WillHaveHardLanding ) {
      NextChainNumber = 1;
      NextChainNumberWithoutBonuses = 1;
      NextChainAddedBlockCount = 0;
    }
  }

  /// <summary>
  /// During setup, a dying block finishes at once and its animation is destroyed. Otherwise the
  /// count falls by one per cycle and stops at 0. The end of the animation also forces it to 0.
  /// </summary>
  private void ProcessDyingCountRemaining( bool IsForInitialSetup ) {

    if ( IsForInitialSetup ) {
      if ( DyingCountRemaining > 0 )
        DyingCountRemaining = 0;
      
      if ( CurrentDyingAnimation != null ) {
        ClearDying();
        DyingCountRemaining = 0;
      }
      return;
    }

    if ( DyingCountRemaining > 0 )
      DyingCountRemaining--;

    if ( CurrentDyingAnimation != null ) {
      CurrentDyingAnimation.SetAnimation();
      if ( CurrentDyingAnimation.HasReachedEnd )
        DyingCountRemaining = 0;
    }
  }

  /// <summary>
  /// Moving down is applied directly. Moving up drops the tile claim, then pushes up each block in
  /// the same column that the new top overlaps, so that it sits just above this one; those pushes
  /// cascade. A tie at the same YSim pushes only a block with a higher ID or an immobile block, so
  /// IDs 4 and 7 never push each other back and forth. Blocks flagged
  /// IsDestroyedInsteadOfMovingUpwards are killed instead, and overlapped wall tiles stop being
  /// walls.
  /// </summary>
  public void ShiftUpwards( int NewYSim ) {
    if ( NewYSim == YSim )
      return;

    if ( NewYSim > YSim ) {//if attempting to shift downwards, do so directly, since we have no need for the messy recursive stuff in this scenario
      SetY( NewYSim, false );
      return;
    }
    UnclaimTile();
    SetY( NewYSim, false );

    for ( int i = 0; i < Board.Blocks.Count; i ++ ) {
      Block Block = Board.Blocks[i];
      if ( Block == this )
        continue;

      if ( Block.XSim + (Configuration.BlockSizeSim) <= XSim || 
           Block.XSim >= XSim+(Configuration.BlockSizeSim)) {
        continue;
      }

      if ( (YSim > Block.YSim && YSim < Block.BottomSim) || 
             (Block.YSim == YSim && ( this.GameBoardBlockID < Block.GameBoardBlockID || 
               (Block.specialData != null && Block.specialData.IsImmobile) ) ) ) {
        if ( Block.specialData != null && Block.specialData.IsDestroyedInsteadOfMovingUpwards ) {
          Block.KillBlock( false, false, 0, true, BlockClearingMethod.FallThrough );
          Game.Instance.PlaySound( "WallBreak" );
          continue;
      	} else {
          Block.ShiftUpwards(YSim-(Configuration.BlockSizeSim));
      	}
      }
    }

    GameBoardTile BoardTile;
    GameBoardTile[,] Grid = Board.Tiles;
    int GridWidth = Grid.GetLength(0);
    int GridHeight = Grid.GetLength(1);
    for ( int i = 0; i < GridWidth; i ++ ) {
      for ( int j = 0; j < GridHeight; j ++ ) {
        BoardTile = Grid[i, j];
        if ( !BoardTile.IsWall ) {
          continue;
        }
        if ( BoardTile.Col != this.Column ) {
          continue;
        }
        if ( ( BoardTile.YSim > YSim && BoardTile.YSim < BottomSim ) || 
            ( YSim > BoardTile.YSim && YSim < (BoardTile.YSim+(Configuration.BlockSizeSim)) ) ) {
          BoardTile.IsWall = false;
          Game.Instance.PlaySound( "WallBreak" );
        }
      }
    }
  }

  /// <summary>
  /// Clears both sides of the block–tile link; does nothing when no tile is claimed.
  /// </summary>
  public void UnclaimTile() {
    if ( this.ClaimedTile != null ) {
      this.ClaimedTile.ClaimedBlock = null;
      this.ClaimedTile = null;
    }
  }

  /// <summary>
  /// Claims only when the block is exactly grid-aligned, is not jumping, and lies inside the board.
  /// With block size B, a YSim of 2.5B is not aligned, and -B is aligned but maps to row -1, so no
  /// tile is claimed.
  /// </summary>
  private void TryToClaimTile( bool ClearWillHaveHardLandingIfClaiming ) {
    if ( XSim %(Configuration.BlockSizeSim) != 0 || YSim % (Configuration.BlockSizeSim) != 0 )
      return;

    if ( CurrentJumpRate != 0 )
      return;

    int TileX = XSim / (Configuration.BlockSizeSim);
    int TileY = YSim / (Configuration.BlockSizeSim);

    if ( TileX >= 0 && TileX < this.Board.Width && TileY >= 0 && TileY < Board.Height ) {
      ClaimedTile = Board.Tiles[TileX, TileY];
      ClaimedTile.ClaimedBlock = this;
      if ( ClearWillHaveHardLandingIfClaiming )
        WillHaveHardLanding = false;
    }
  }

  /// <summary>
  /// A plain, colored block holding a tile swaps with the block claiming the neighbouring tile it
  /// faces. UpDown and LeftRight do not match any case, so those blocks do not swap.
  /// </summary>
  public void TrySwapByDirection() {
    if ( this.BlockColor == null || this.Special != SpecialBlockType.None )
      return;
    if ( this.ClaimedTile == null )
      return;

    switch ( this.Direction ) {
      case BlockDirection.Up:
        if ( this.ClaimedTile.TileAbove != null && this.ClaimedTile.TileAbove.ClaimedBlock != null ) {
          this.SwapWithBlock( this.ClaimedTile.TileAbove.ClaimedBlock );
        }
      break;
      case BlockDirection.Down:
        if ( this.ClaimedTile.TileBelow != null && this.ClaimedTile.TileBelow.ClaimedBlock != null ) {
          this.SwapWithBlock( this.ClaimedTile.TileBelow.ClaimedBlock );
        }
      break;
      case BlockDirection.Left:
        if ( this.ClaimedTile.TileToLeft != null && this.ClaimedTile.TileToLeft.ClaimedBlock != null ) {
          this.SwapWithBlock( this.ClaimedTile.TileToLeft.ClaimedBlock );
        }
      break;
      case BlockDirection.Right:
        if ( this.ClaimedTile.TileToRight != null && this.ClaimedTile.TileToRight.ClaimedBlock != null ) {
          this.SwapWithBlock( this.ClaimedTile.TileToRight.ClaimedBlock );
        }
      break;
    }
  }

  /// <summary>
  /// Both blocks give up their tiles and trade positions, including the Last values. Falling stops
  /// for both, and they exchange jump state. No tile is reclaimed here; claiming happens through
  /// later Move calls.
  /// </summary>
  public void SwapWithBlock( Block OtherBlock ) {
    if ( OtherBlock == null || OtherBlock.Board != Board || OtherBlock == this )
      return;

    this.UnclaimTile();
    OtherBlock.UnclaimTile();

    int myX = XSim, myY = YSim;
    int otherX = OtherBlock.XSim, otherY = OtherBlock.YSim;

    OtherBlock.SetX( myX, true );
    OtherBlock.SetY( myY, true );
    this.SetX( otherX, true );
    this.SetY( otherY, true );

    this.CurrentFallRate = 0;
    OtherBlock.CurrentFallRate = 0;

    int CurrentJumpRate = this.CurrentJumpRate, OtherCurrentJumpRate = OtherBlock.CurrentJumpRate;
    this.CurrentJumpRate = OtherCurrentJumpRate;
    OtherBlock.CurrentJumpRate = CurrentJumpRate;

    int CurrentJumpRemaining = this.CurrentJumpRemaining, OtherCurrentJumpRemaining = OtherBlock.CurrentJumpRemaining;
    this.CurrentJumpRemaining = OtherCurrentJumpRemaining;
    OtherBlock.CurrentJumpRemaining = CurrentJumpRemaining;
  }

  public bool CanTryEmit( bool IsStandardClick ) {
    if ( Board == null )
      return false;
    // Emissions are throttled to one per four cycles. If the last was at cycle 100, cycles 101–103
    // are refused and 104 is allowed.
    if ( Board.LastEmissionGameCycle + 3 >= Board.GameCycle )
      return false;
    
    // Outside Frenzy, no new emission starts while any stream is still moving on the board.
    if ( Board.Streams.Count > 0 && !Board.GameStyles.Contains( GameStyle.Frenzy ) )
      return false;
    
    if ( !GetCanBeClicked( IsStandardClick ) )
      return false;
  
    return true;
  }

  public bool GetCanBeClicked( bool IsStandardClick ) {
    if ( CurrentChain != null )
      return false;
    if ( this.BlockColor == null || this.BlockColor.MatchesAll )
      return false;
    // A MoveLimit of 0 or less means unlimited. With a limit of 10, a tenth move already made
    // blocks further clicks.
    if ( Board.MoveLimit > 0 && Board.NumberOfMoves >= Board.MoveLimit ) {
      return false;
    }
    return true;
  }

  public void DropStreamExplosion( int XChangeSim, int YChangeSim ) {
    // Colorless blocks use the first palette color's stream image. The rotation comes from
    // PermanentRandom, which leaves Board.Random's sequence untouched.
    BoardStreamExplosion Explosion = new BoardStreamExplosion( 
      XSim+Configuration.CenterOfBlockSim, YSim+Configuration.CenterOfBlockSim, Board,
      (this.BlockColor == null) ? BlockColor.AllColors[0].streamImage : BlockColor.streamImage,
      (this.BlockColor == null) ? BlockColor.AllColors[0].streamImageShader : BlockColor.streamImageShader );
    Explosion.XChangeSim = XChangeSim;
    Explosion.YChangeSim = YChangeSim;
    Explosion.RotationDegrees = Configuration.PermanentRandom.Next( 0, 360 );
    
    Board.StreamExplosions.Add( Explosion );
  }

  /// <summary>
  /// Handles a block being clicked, landing hard, or being hit by a stream. It merges chains,
  /// applies special-block effects, joins or starts a chain, plays chain sounds, and sends new
  /// streams in the block's direction. A true result means the block emitted or was handled as a
  /// repeater; DoPlayerEmission counts a move only then.
  /// </summary>
  public bool EmitStream( Chain Chain, BlockColor HitByColor, 
    bool AllowAddToExistingChain, bool PlayRicochetSound, bool StartedByPlayer, BlockMatchType MatchType,
    BoardStream PriorStream
  ) {
    int OverridingStreamDistanceSim;
    // -1 means a fresh stream length; a redirect carries over the prior stream's remaining
    // distance.
    if ( PriorStream == null ) {
      OverridingStreamDistanceSim = -1;
    } else {
      OverridingStreamDistanceSim = PriorStream.RemainingDistanceSim;
    }

    // --- NOTICED
    if ( CurrentChain != null ) {
      // Mergers.
      if ( Chain != null &&
      // Is this actually a different chain ?
        CurrentChain != Chain &&
        MatchType == BlockMatchType.FullMatch &&
        Chain.ChainColor != null &&
        CurrentChain.ChainColor != null &&
        !Chain.ChainColor.MatchesAll &&
        !CurrentChain.ChainColor.MatchesAll && (
        (
            Chain.ChainColor == CurrentChain.ChainColor ||
            // Is this a merge setup ?
            (
                Chain.ChainColor.EmitsColorIndex == CurrentChain.ChainColor.ColorIndex ||
                CurrentChain.ChainColor.EmitsColorIndex == Chain.ChainColor.ColorIndex
            )
        ))
      ) {
        // A block already in a chain does not emit again. A different, fully matching chain of a
        // real color may merge into its chain if the colors are equal or one emits the other. The
        // prior stream's larger energized distance then tops up the stream that last reached this
        // block; for example, energized 100 and remaining 300 against a prior 250 become remaining
        // 450 and energized 250. The result is true only when this block emitted in the same
        // cycle.
        if ( CurrentChain.ScheduleMergeOtherIntoThis( Chain ) ) {
          CurrentChain.MergeOtherIntoThis();
          if ( LastEmit_Stream != null && PriorStream.RemainingDistanceEnergizedSim > LastEmit_Stream.RemainingDistanceEnergizedSim ) {
            if ( LastEmit_Stream.RemainingDistanceEnergizedSim == -1 ) {
              LastEmit_Stream.RemainingDistanceEnergizedSim = PriorStream.RemainingDistanceEnergizedSim;
              LastEmit_Stream.RemainingDistanceSim += LastEmit_Stream.RemainingDistanceEnergizedSim;
            } else {
              LastEmit_Stream.RemainingDistanceSim += PriorStream.RemainingDistanceEnergizedSim - LastEmit_Stream.RemainingDistanceEnergizedSim;
              LastEmit_Stream.RemainingDistanceEnergizedSim = PriorStream.RemainingDistanceEnergizedSim;
            }
          }
          LastEmit_Stream = PriorStream;
          return LastEmit_GameCycle == Board.GameCycle;
        }
      }
      return false;
    }

    // --- LENGTH CHECK ---
    if ( PriorStream != null ) {
      // A stream cannot set off the block that emitted it, or the one that emitted its parent
      // stream, while that block still faces the same way.
      if ( PriorStream.EmittingBlock == this && PriorStream.EmittingBlockDirectionAtTimeOfEmit == Direction )
        return false;
      if ( PriorStream.ParentStreamEmittingBlock == this && PriorStream.ParentStreamEmittingBlockDirectionAtTimeOfEmit == Direction )
        return false;
    }
    
    if ( MatchType == BlockMatchType.StreamRedirectMatch && OverridingStreamDistanceSim <= 0 ) {
      return false;
    }
    
    // --- SPECIAL TYPES ---
    switch( this.Special ) {
      case SpecialBlockType.None: break;
      // QuadRepeater fires four streams in the hitting color, once per chain, tracked by block ID.
      // Energizer gives the incoming stream a fixed energized distance of 475000 the first time
      // and adds it to that stream's range. Inverter marks the chain score as inverted. Every
      // other special absorbs the stream.
      case SpecialBlockType.QuadRepeater:
        if ( Chain == null || HitByColor == null ) {
          //This is a bug; we don't know what color to repeat.
          return false;
        } else if ( Chain.OtherBlocksHitByChain.Contains( this.GameBoardBlockID ) ) {
          return false;
        } else {
          Chain.OtherBlocksHitByChain.Add( this.GameBoardBlockID );
          EmitQuadStreams( Chain, HitByColor, StartedByPlayer, (MatchType == BlockMatchType.StreamRedirectMatch) ? OverridingStreamDistanceSim : -1, PriorStream );
        }
        return true;
      case SpecialBlockType.Energizer:
        if ( PriorStream == null ) {
          //error?
        } else if ( PriorStream.RemainingDistanceEnergizedSim < 0 ) {
          Game.Instance.PlaySound( "Energizer" );
          PriorStream.RemainingDistanceEnergizedSim = 475000;
          PriorStream.RemainingDistanceSim += PriorStream.RemainingDistanceEnergizedSim;
        }
        return false;
      case SpecialBlockType.Inverter:
        if ( Chain == null ) {
          return false;
        } else if ( !Chain.IsScoreInvertedChain ) {
          Game.Instance.PlaySound( "Inverter" ); 
        }
        Chain.IsScoreInvertedChain = true;
        return false;
      default:
        return false;
    }

    // --- EMIT FORWARDS ---
    if ( BlockColor == null ) {
      return false;
    }

    // A redirect keeps the incoming color. Otherwise a match-all block takes the chain color, and
    // any color with a different EmitsColorIndex is replaced by that entry of AllColors. A result
    // that is null or match-all cannot form a stream.
    BlockColor StreamColor = BlockColor;

    if ( MatchType == BlockMatchType.StreamRedirectMatch ) {
      StreamColor = HitByColor;
    } else {
      if ( StreamColor.MatchesAll && Chain != null ) {
        StreamColor = Chain.ChainColor;
      }

      if ( StreamColor.EmitsColorIndex != StreamColor.ColorIndex ) {
        StreamColor = BlockColor.AllColors[StreamColor.EmitsColorIndex];
      }
    }
    if ( StreamColor == null ) {
      return false;
    } else {
      if ( StreamColor.MatchesAll ) {
        return false;
      }
    }

    if ( MatchType == BlockMatchType.FullMatch ) {
      if ( Chain == null ) {
        if ( AllowAddToExistingChain ) {
          // Hard-landing emissions pass AllowAddToExistingChain as true, so the new chain starts
          // from the NextChain seeds; a player click starts fresh at 0, 1, 1.
          Chain = new Chain( NextChainAddedBlockCount, NextChainNumber, NextChainNumberWithoutBonuses, Board.GameCycle, Configuration.BaseMinChainSize, StreamColor );
        } else {
          Chain = new Chain( 0, 1, 1, Board.GameCycle, Configuration.BaseMinChainSize, StreamColor );
        }
      }
      Chain.AddLivingBlock( this );

      CurrentChain = Chain;
    }

    // --- EMIT SOUND ---
    if ( Chain == null ) {
      return false;
    }
    if ( MatchType == BlockMatchType.StreamRedirectMatch ) {
      //no sound
    } else {
      // The chain sound is picked by block count, capped at 20, so ChainSounds needs an entry at
      // index 20. A lone block plays the ricochet sound instead when asked to.
      int BlocksInChain = Chain.BlocksInChainCount;
      if ( BlocksInChain > 20 ) {
        BlocksInChain = 20;
      }

      if ( BlocksInChain >= 2 ) {
        GameSoundGroup Group = StreamColor.ChainSounds[BlocksInChain];
        if ( Group != null ) {
          Group.Play();
        }
      } else if ( PlayRicochetSound ) {
        Game.Instance.PlaySound( "BlockRicochet" );
      }
    }

    switch ( Special ) {
      case SpecialBlockType.None:
        break;
      default:
        return true;
    }
    
    // --- SEND ---
    LastEmit_GameCycle = Board.GameCycle;
    LastEmit_Stream = PriorStream;
    // A flood chain sends streams in all four directions when the block was not hit by a color, is
    // match-all, or has the hitting color.
    if ( Chain.IsFloodChain ) {
      if ( HitByColor == null || (
          this.BlockColor != null && ( this.BlockColor.MatchesAll || this.BlockColor == HitByColor ) 
        )
      ) {
        EmitQuadStreams(Chain, StreamColor, StartedByPlayer, (MatchType == BlockMatchType.StreamRedirectMatch) ? OverridingStreamDistanceSim : -1, PriorStream );
        return true;
      }
    }

    int XChangeSim = 0;
    int YChangeSim = 0;
    // UpDown and LeftRight send their first stream up or left here; the second switch sends the
    // opposite one.
    switch ( Direction ) {
      case BlockDirection.Up:
      case BlockDirection.UpDown:
        YChangeSim = - Configuration.StreamSpeedSim;
        break;
      case BlockDirection.Down:
        YChangeSim = Configuration.StreamSpeedSim;
        break;
      case BlockDirection.Left:
      case BlockDirection.LeftRight:
        XChangeSim = - Configuration.StreamSpeedSim;
        break;
      case BlockDirection.Right:
        XChangeSim = Configuration.StreamSpeedSim;
        break;
    }
    Game.Instance.AddStream( XSim+Configuration.CenterOfBlockSim, YSim+Configuration.CenterOfBlockSim, 
      Chain, Board, StreamColor, XChangeSim, YChangeSim,
      (MatchType == BlockMatchType.StreamRedirectMatch) ? OverridingStreamDistanceSim : -1, 
      (PriorStream == null) ? -1 : PriorStream.RemainingDistanceEnergizedSim,
      this, PriorStream );

    switch ( Direction ) {
      case BlockDirection.UpDown:
        YChangeSim = Configuration.StreamSpeedSim;
        break;
      case BlockDirection.LeftRight:
        XChangeSim = Configuration.StreamSpeedSim;
        break;
      default:
        return true;
    }
    Game.Instance.AddStream( XSim+Configuration.CenterOfBlockSim, YSim+Configuration.CenterOfBlockSim, 
      Chain, Board, StreamColor, XChangeSim, YChangeSim,
      (MatchType == BlockMatchType.StreamRedirectMatch) ? OverridingStreamDistanceSim : -1,
      (PriorStream == null) ? -1 : PriorStream.RemainingDistanceEnergizedSim,
      this, PriorStream );
    return true;
  }
  
  /// <summary>
  /// Records the emission cycle even when emission fails, so the throttle in CanTryEmit applies
  /// either way. Success counts a move; failure starts a shake if one is not already running.
  /// </summary>
  public void DoPlayerEmission() {
    Board.LastEmissionGameCycle = Board.GameCycle;

    if ( EmitStream( null, null, false, false, true, BlockMatchType.FullMatch, null ) ) {
      Board.NumberOfMoves++;
      Game.Instance.PlaySound( "BlockPlacement" );
    } else {
      if ( WholeBlockShaker == null ) {
        WholeBlockShaker = new Shaker( 29, 2 );
      }
    }
  }

  /// <summary>
  /// Sends one stream each to the left, right, up and down, all from the block's center.
  /// </summary>
  private void EmitQuadStreams( Chain Chain, BlockColor HitByColor, bool StartedByPlayer, int OverridingStreamDistanceSim, BoardStream PriorStream ) {
    Game.Instance.AddStream( XSim+Configuration.CenterOfBlockSim, YSim+Configuration.CenterOfBlockSim, 
      Chain, Board, HitByColor, - Configuration.StreamSpeedSim, 0, OverridingStreamDistanceSim, 
      (PriorStream == null) ? -1 : PriorStream.RemainingDistanceEnergizedSim,
      this, PriorStream );
    Game.Instance.AddStream( XSim+Configuration.CenterOfBlockSim, YSim+Configuration.CenterOfBlockSim, 
      Chain, Board, HitByColor, Configuration.StreamSpeedSim, 0, OverridingStreamDistanceSim, 
      (PriorStream == null) ? -1 : PriorStream.RemainingDistanceEnergizedSim,
      this, PriorStream );
    Game.Instance.AddStream( XSim+Configuration.CenterOfBlockSim, YSim+Configuration.CenterOfBlockSim, 
      Chain, Board, HitByColor, 0, - Configuration.StreamSpeedSim, OverridingStreamDistanceSim, 
      (PriorStream == null) ? -1 : PriorStream.RemainingDistanceEnergizedSim,
      this, PriorStream );
    Game.Instance.AddStream( XSim+Configuration.CenterOfBlockSim, YSim+Configuration.CenterOfBlockSim, 
      Chain, Board, HitByColor, 0, Configuration.StreamSpeedSim, OverridingStreamDistanceSim, 
      (PriorStream == null) ? -1 : PriorStream.RemainingDistanceEnergizedSim,
      this, PriorStream );
  }

  public void ClearCurrentChain() {
    if ( CurrentChain == null ) {
      return;
    } else {
      // BlocksThatWereInChainButDied is counted only when the block was still among the chain's
      // living blocks.
      if ( CurrentChain.LivingBlocksInChain.Contains( this ) ) {
        CurrentChain.LivingBlocksInChain.Remove( this );
        CurrentChain.BlocksThatWereInChainButDied++;
      }

      this.CurrentChain = null;
    }
  }

  /// <summary>
  /// Order: drop the tile claim, leave the chain, destroy the animations, then detach from the
  /// board's lists. With ShouldRelease, Release resets the block and pools it. Reset calls
  /// Remove(false) again, which finds everything already cleared.
  /// </summary>
  public void Remove( bool ShouldRelease ) {
    this.UnclaimTile();

    this.ClearCurrentChain();

    this.ClearReferences();
    if ( Board != null ) {
      Board.Blocks.Remove( this );
      if ( Board.BlocksByID.ContainsKey( GameBoardBlockID ) ) {
        Board.BlocksByID.Remove( this.GameBoardBlockID );
      }
    }
    
    if ( ShouldRelease )
      Release( this );
  }

  /// <summary>
  /// In hints mode, blocks that cannot take part in the hint color are drawn FullDark. The listed
  /// solid specials stay lit. Other specials stay lit if they match or block the hint color, and
  /// plain blocks stay lit if they have the hint color, are match-all, or are the color the hint
  /// emits. HalfDark is never returned here.
  /// </summary>
  static DrawDarkType GetIfShouldDrawDark(GameBoard board, Block block) {
    DrawDarkType drawDarkType = DrawDarkType.NotDark;
    if ( board == null || block == null )
      return drawDarkType;

    if ( board.IsHintsMode && board.HintColor != null ) {
      if ( block.Special != SpecialBlockType.None ) {
        switch ( block.Special ) {
          case SpecialBlockType.WallSolid:
          case SpecialBlockType.QuadRepeater:
          case SpecialBlockType.FlipperBig:
          case SpecialBlockType.FlipperSmall:
          case SpecialBlockType.FlipperSmall_Inverse:
          case SpecialBlockType.StoneLiving:
          case SpecialBlockType.StoneLiving_FlipX:
          case SpecialBlockType.Inverter:
          case SpecialBlockType.Energizer:
          case SpecialBlockType.Stone:
          case SpecialBlockType.Tinder:
          case SpecialBlockType.Metal: 
          //these are stuff that should always be fully lit, regardless of color
            drawDarkType = DrawDarkType.NotDark;
            break;
          default:
            if ( block.SpecialData.MatchesColorIndex != board.HintColor.ColorIndex &&
                  block.SpecialData.BlocksColorIndex != board.HintColor.ColorIndex ) {
              drawDarkType = DrawDarkType.FullDark;
            }
            break;
        }
      } else if ( block.BlockColor != board.HintColor && !block.BlockColor.MatchesAll && board.HintColor.EmitsColorIndex != block.BlockColor.ColorIndex ) {
        drawDarkType = DrawDarkType.FullDark;
      }
    }

    return drawDarkType;
  }

  public static Color GetDarkColor( DrawDarkType Type, Color BaseColor ) {
    switch( Type ) {
      case DrawDarkType.FullDark: return Color.gray;
      case DrawDarkType.HalfDark: return ColorMath.LightGray;
    }
    return BaseColor;
  }

  /// <summary>
  /// Draws the first layer that applies, in order: the dying animation (unless boarded up), the
  /// formation animation, the activation animation, then the palette image, special rendering or
  /// the plain arrow image. The last three are followed by the chain-selection and falling markers.
  /// </summary>
  public void Render( UnityRenderer R ) {
    this.arrowYOffset = 0;
    // Only a block that did not move this step, and is not immobile, takes the offset for its
    // column's dire level. Levels other than 0–2 leave it at 0.
    if ( Board != null && this.LastXSim == this.XSim && this.LastYSim == this.YSim ) {
      if ( (specialData == null || !specialData.IsImmobile) ) {//walls don't get this effect, since it will burn the wall texture

        int ColumnIndex = this.XDisp / Configuration.BlockSizeDisp;
        if ( ColumnIndex >= 0 && ColumnIndex < Board.ColumnDireLevels.Length ) {
          byte CurrentColumnDireLevel = Board.ColumnDireLevels[ColumnIndex];
          switch ( CurrentColumnDireLevel ) {
            case 0: this.arrowYOffset = GameDisplay.Instance.CloseColumn0Offset; break;
            case 1: this.arrowYOffset = GameDisplay.Instance.CloseColumn1Offset; break;
            case 2: this.arrowYOffset = GameDisplay.Instance.CloseColumn2Offset; break;
          }
        }
      }
    }

    if ( WholeBlockShaker != null ) {
      arrowXOffset = WholeBlockShaker.ShakeOffset;
    } else {
      arrowXOffset = 0;
    }

    // Cached here so that RenderOverlay, drawn afterwards, uses the same darkening.
    drawDarkType = GetIfShouldDrawDark( Board, this );

    if ( CurrentDyingAnimation != null && !IsBoardedUp ) {
      if (CurrentDyingAnimation.CurrentImage != null) {
        R.DrawImageFromCenterPossiblyScaledFromBase(CurrentDyingAnimation.CurrentImage,
            XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset, YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset,
            Color.white, ShaderType.Normal);
      }
      return;
    }

    if ( CurrentFormationAnimation != null ) {
      if (CurrentFormationAnimation.CurrentImage != null) {
        R.DrawImageFromCenterPossiblyScaledFromBase(CurrentFormationAnimation.CurrentImage,
            XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset, YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset,
            Color.white, ShaderType.Normal);
      }
      return;
    }

    if ( CurrentActivationAnimationNonUniqueReference != null ) {
      if (CurrentActivationAnimationNonUniqueReference.CurrentImage != null) {
        R.DrawImageFromCenterPossiblyScaledFromBase(CurrentActivationAnimationNonUniqueReference.CurrentImage,
            XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset, YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset,
            Color.white, ShaderType.Normal);
      }
      return;
    }

    if ( PaletteImage != null ) {
      R.DrawImageFromCenterPossiblyScaledFromBase(PaletteImage,
            PaletteImageOffsets.X + arrowXOffset, PaletteImageOffsets.Y + arrowYOffset,
            Color.white, ShaderType.Normal);
    } else { 
      if ( this.IsToBeSkipped ) {
        return;
      }

      if ( this.specialData != null ) {
        this.specialData.Render(R, this.XDisp + this.arrowXOffset, this.YDisp + this.arrowYOffset, drawDarkType);
      } else {
        Color useColor = GetDarkColor(drawDarkType, 
          IsSmartDragQuasiLocked ? ColorMath.ReallyLightGray : Color.white);
        LastBlockDrawnImage = null;
        switch ( this.Direction ) {
          case BlockDirection.Up:
            LastBlockDrawnImage = this.BlockColor.blockImageUp;
            break;
          case BlockDirection.Down:
            LastBlockDrawnImage = this.BlockColor.blockImageDown;
            break;
          case BlockDirection.Left:
            LastBlockDrawnImage = this.BlockColor.blockImageLeft;
            break;
          case BlockDirection.Right:
            LastBlockDrawnImage = this.BlockColor.blockImageRight;
            break;
          case BlockDirection.UpDown:
            LastBlockDrawnImage = this.BlockColor.blockImageUpDown;
            break;
          case BlockDirection.LeftRight:
            LastBlockDrawnImage = this.BlockColor.blockImageLeftRight;
            break;
        }
        if (LastBlockDrawnImage != null) {
            R.DrawImageFromCenterPossiblyScaledFromBase(LastBlockDrawnImage, 
                XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset, YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset, 
                useColor, ShaderType.Normal);
        }
      }
    
      if ( CurrentChain != null ) {
          R.DrawImageFromCenterPossiblyScaledFromBase(selectedBlockImage, 
              XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset, YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset,
              Color.white, ShaderType.Normal);
      }

      if ( WillHaveHardLanding ) {
          R.DrawImageFromCenterPossiblyScaledFromBase(fallingBlockImage, 
              XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset, YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset, 
              Color.white, ShaderType.Normal);
      }
    }
  }

  /// <summary>
  /// Draws the overlay layer: the color or special overlay animation, a glow for chains at least
  /// MinChainSize long, and the locked and boarded-up marks. Except for boarded-up blocks, it draws
  /// nothing while the block is dying or forming.
  /// </summary>
  public void RenderOverlay( UnityRenderer R ) {
    if ( IsToBeSkipped )
      return;

    if ( !IsBoardedUp ) {
      if ( CurrentDyingAnimation != null || CurrentFormationAnimation != null || DyingCountRemaining >= 0 ) {
        return;
      }
    }

    Color darkColor = GetDarkColor( drawDarkType, Color.white );

    if ( this.BlockColor != null && specialData == null ) {
      if ( this.BlockColor.OverlayAnimator != null && this.BlockColor.OverlayAnimator.CurrentImage != null && !SkipOverlay ) {
        R.DrawImageFromCenterPossiblyScaledFromBase(this.BlockColor.OverlayAnimator.CurrentImage, 
            this.XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset + ((OverlayShaker == null )? 0 : OverlayShaker.ShakeOffset), 
            this.YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset, darkColor, ShaderType.Normal);
      }
    } else if ( specialData != null && specialData.OverlayAnimator != null && specialData.OverlayAnimator.CurrentImage != null && !SkipOverlay ) {
      R.DrawImageFromCenterPossiblyScaledFromBase(specialData.OverlayAnimator.CurrentImage, 
          this.XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset, 
          this.YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset, darkColor, ShaderType.Normal);
    }

    // The glow draws the remembered arrow image again with additive blending, under the
    // full-selection image.
    if ( CurrentChain != null && CurrentChain.BlocksInChainCount >= CurrentChain.MinChainSize ) {
      if (LastBlockDrawnImage != null) {
        R.DrawImageFromCenterPossiblyScaledFromBase(LastBlockDrawnImage, 
            XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset, YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset, 
            darkColor, ShaderType.Additive);
      }
      R.DrawImageFromCenterPossiblyScaledFromBase(selectedBlockFullImage,  
          XDisp + Configuration.BlockSizeDisp / 2 + arrowXOffset, YDisp + Configuration.BlockSizeDisp / 2 + arrowYOffset,
          Color.white, ShaderType.Additive);
    }

    if ( IsDirectionLocked ) {
      if ( specialData != null ) {
        IsDirectionLocked = false;
      } else {
        R.DrawImageFromCenterPossiblyScaledFromBase( directionLockedBlockImage, 
            XDisp+Configuration.BlockSizeDisp / 2 + arrowXOffset + ((OverlayShaker == null)? 0 : OverlayShaker.ShakeOffset), 
            YDisp+Configuration.BlockSizeDisp / 2 + arrowYOffset,
            darkColor, ShaderType.Normal);
      }
    }

    if ( IsBoardedUp ) {
      if ( specialData != null ) {
        IsBoardedUp = false;
      } else {
        R.DrawImageFromCenterPossiblyScaledFromBase( boardedUpBlockImage, 
            XDisp+Configuration.BlockSizeDisp / 2 + arrowXOffset + ((OverlayShaker == null)? 0 : OverlayShaker.ShakeOffset), 
            YDisp+Configuration.BlockSizeDisp / 2 + arrowYOffset,
            darkColor, ShaderType.Normal);
      }
    }
  }

  /// <summary>
  /// Draws GUI text over the block: the chain count, centered, in large green once the chain
  /// reaches MinChainSize and in small red before that. It also draws debug text and the auto mark
  /// for the last switched color-change block, or else a manual mark. Marks alternate color with
  /// the fast flash.
  /// </summary>
  public void RenderOverlayGUI( UnityRenderer R, bool DrawDark ) {
    if ( this.IsToBeSkipped )
      return;

    if ( Board == null )
      return;

    if ( this.CurrentChain != null ) {
      if ( CurrentChain.BlocksInChainCount >= CurrentChain.MinChainSize ) {
        ZenmevelSize ScoreSize = BlocksInChainSizesLarge[CurrentChain.BlocksInChainCount];
        R.DrawGUITextBorderedPossiblyScaledFromBase(CurrentChain.BlocksInChainCount.ToString(), 
          GameDisplay.Instance.EffectiveLeft + XDisp + Configuration.BlockSizeDisp/2 - (ScoreSize.Width / 2), 
          GameDisplay.Instance.EffectiveTop + YDisp + Configuration.BlockSizeDisp/2 - (ScoreSize.Height / 2), 
          1000, 1000, ColorMath.AlmostWhite, ColorMath.DarkGreen, FontType.BlackSemiSmall, false);
      } else {
        ZenmevelSize ScoreSize = BlocksInChainSizesSmall[CurrentChain.BlocksInChainCount];
        R.DrawGUITextBorderedPossiblyScaledFromBase(CurrentChain.BlocksInChainCount.ToString(), 
          GameDisplay.Instance.EffectiveLeft + XDisp + Configuration.BlockSizeDisp/2 - (ScoreSize.Width / 2), 
          GameDisplay.Instance.EffectiveTop + YDisp + Configuration.BlockSizeDisp/2 - (ScoreSize.Height / 2), 
          1000, 1000, ColorMath.AlmostWhite, ColorMath.DarkRed, FontType.BlackSmall, false);
      }
    }

    if ( DebugText != String.Empty ) {
      R.DrawGUITextBorderedPossiblyScaledFromBase(DebugText, 
        GameDisplay.Instance.EffectiveLeft + XDisp, GameDisplay.Instance.EffectiveTop + YDisp, 
        10000, 10000, ColorMath.AlmostWhite, Color.red, FontType.LightSmall, false);
    }

    if ( GameDisplay.Instance.DebugOutputOn ) {
      R.DrawGUITextBorderedPossiblyScaledFromBase("Cl:" + (ClaimedTile != null), 
        GameDisplay.Instance.EffectiveLeft + XDisp, GameDisplay.Instance.EffectiveTop + YDisp + 30, 
        10000, 10000, ColorMath.AlmostWhite, Color.blue, FontType.LightSmall, false);
    }

    if ( Board != null && Board.LastSwitchedColorChangeBlock == this && !Game.Instance.GameSettings.DisableAutoMarking ) {
      R.DrawGUITextBorderedPossiblyScaledFromBase( BlockAutoMarkLetter, 
        GameDisplay.Instance.EffectiveLeft + XDisp + Configuration.BlockSizeDisp - BlockAutoMarkLetterSize.Width,
        GameDisplay.Instance.EffectiveTop + YDisp + Configuration.BlockSizeDisp - BlockAutoMarkLetterSize.Height, 
        10000, 10000, ColorMath.AlmostWhite,                                                      
        GameDisplay.Instance.IsFlashingFast ? ColorMath.RoyalBlue : ColorMath.DarkOrange, 
        FontType.BlackSmall, false );
    } else if ( Mark >= 0 && Mark < BlockManualMarkLetters.Length ) {
      ZenmevelSize Size = BlockManualMarkLetterSizes[Mark];
      R.DrawGUITextBorderedPossiblyScaledFromBase( BlockManualMarkLetters[Mark], 
        GameDisplay.Instance.EffectiveLeft + XDisp + Configuration.BlockSizeDisp - Size.Width,
        GameDisplay.Instance.EffectiveTop + YDisp + Configuration.BlockSizeDisp - Size.Height, 
        10000, 10000, ColorMath.AlmostWhite,                                                      
        GameDisplay.Instance.IsFlashingFast ? ColorMath.RoyalBlue : ColorMath.DarkOrange,
        FontType.BlackSmall, false );
    }
  }

  /// <summary>
  /// Destroys both owned animators; the activation animation is a shared reference and is left
  /// alone.
  /// </summary>
  public void ClearReferences() {
    ClearDying();
    ClearFormation();
  }

  /// <summary>
  /// SkipsFormation is reset even when no formation animation exists.
  /// </summary>
  public void ClearFormation() {
    SkipsFormation = false;
    if ( CurrentFormationAnimation != null ) {
      CurrentFormationAnimation.Destroy();
      CurrentFormationAnimation = null;
    }
  }

  public void ClearDying() {
    if ( CurrentDyingAnimation != null ) {
      CurrentDyingAnimation.Destroy();
      CurrentDyingAnimation = null;
    }
  }

  #region BlockPoolManagement
  /// <summary>
  /// Pool shared by all boards and used last in, first out; every entry has been Reset with ID -1
  /// by Release.
  /// </summary>
  private static List<Block> released = new List<Block>();

  /// <summary>
  /// Reuses the most recently released block if there is one, otherwise creates a new block. Either
  /// way it gets a fresh ID from the board's counter and is tied to ForBoard.
  /// </summary>
  public static Block GetNextFree( GameBoard ForBoard ) {
    if ( released.Count > 0 ) {
      Block Result = released[released.Count - 1];
      released.RemoveAt( released.Count - 1 );
      Result.GameBoardBlockID = ForBoard.LastGameBoardBlockID++;
      Result.Board = ForBoard;
      return Result;
    } else {
      return new Block() { GameBoardBlockID = ForBoard.LastGameBoardBlockID++,
        Board = ForBoard };
    }
  }

  /// <summary>
  /// Empties the pool only; blocks still on boards are untouched.
  /// </summary>
  public static void ReleaseAll() {
    released.Clear();
  }

  public static void Release( Block Item ) {
    Item.Reset( -1 );
    released.Add( Item );
  }
  #endregion

  /// <summary>
  /// Scratch list for the adjacency searches, one per block. KillBlock and
  /// DestroyAdjacentBlocksOfSameColor iterate it, and each Fill call replaces its contents.
  /// </summary>
  public List<Block> workingBlocks = new List<Block>();
}
