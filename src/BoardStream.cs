/*
 * Simulates and draws the short-lived moving objects on a game board: colored streams that travel
 * from blocks, the fading trail sprites they drop, falling explosion particles, a win animation,
 * and rising combo and score texts. Positions are kept in simulation units and divided by
 * Configuration.SimScale only when drawing, except trails, which store display units. Each object
 * has a Move step that advances it one cycle and a Render step that draws it. Streams signal
 * removal with IsToBeRemoved, while the win effect and texts remove themselves from the board's
 * lists in Destroy. Chain groups the blocks and streams of one chain, and merges another chain in
 * two phases: ScheduleMergeOtherIntoThis records it, MergeOtherIntoThis later moves its contents
 * over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A stream moves each cycle by XChangeSim and YChangeSim until its distance budget runs out, it
/// leaves the board, hits a wall, or is absorbed by a block or hands its color on to one.
/// </summary>
public class BoardStream
{
    /// <summary>
    /// Distance budget in sim units; Move subtracts AmountPerCycleSim each cycle and flags removal
    /// once it goes below zero.
    /// </summary>
    public int RemainingDistanceSim;
	/// <summary>
	/// Extra distance from energizing; -1 or 0 means none. While positive it lengthens the starting
	/// budget, counts down with movement (clamped at 0) and adds energized trail sprites.
	/// </summary>
	public int RemainingDistanceEnergizedSim = -1;
    /// <summary>
    /// Per-cycle velocity in sim units; the constructor leaves both at zero.
    /// </summary>
    public int XChangeSim;
    public int YChangeSim;
    /// <summary>
    /// Stays 0 until the first Move, which fills it from whichever axis is nonzero, X first; a
    /// diagonal stream counts only its X step against its distance.
    /// </summary>
    public int AmountPerCycleSim;
    /// <summary>
    /// Flipper speed doubling happens at most once per stream, on the first flipper hit.
    /// </summary>
    public bool SpeedHasBeenFlippered;
    public GameBoard Board;
    public BlockColor BlockColor;
    public bool IsToBeRemoved;
    //transients below
    public float RotationDegrees;
    /// <summary>
    /// Accumulated downward speed, grown each Move only under the Graviton style.
    /// </summary>
    public int CurrentFallRate;
    public Chain Chain;
    /// <summary>
    /// The flipper that last redirected this stream; the same flipper cannot redirect it again
    /// until another flipper has.
    /// </summary>
    public Block LastHitBySpecial;
	//for styles which emit more streams from the source at certain locations, we store a reference to the original emitting block
	public Block EmittingBlock;
	//contains the direction at the time emitted
        public BlockDirection EmittingBlockDirectionAtTimeOfEmit = BlockDirection.Length;
	//streams which are emitted from in-flight streams (not the block they first hit) store a reference to the in-flight stream
	public Block ParentStreamEmittingBlock;
	//contains the direction at the time emitted
        public BlockDirection ParentStreamEmittingBlockDirectionAtTimeOfEmit = BlockDirection.Length;
    /// <summary>
    /// Shared sprite for energized trails, used by every stream.
    /// </summary>
    public static GameImage imgEnergized;
    public static GameImage imgInverted = null; //only used when a stream is in a chain that is inverted in score
    /// <summary>
    /// Current center in sim units; the Last* pair holds the previous cycle's center so
    /// DoesThisCollideWithBlockCenterline can tell when a block's center line was crossed.
    /// </summary>
    public int LocationCenterXSim;
    public int LocationCenterYSim;
    public int LastLocationCenterXSim;
    public int LastLocationCenterYSim;
    #region Constructors
    /// <summary>
    /// Registers the stream in Chain.StreamsInChain, so Chain must not be null. Distance: a
    /// positive override wins and gets no energized bonus; under Trampoline it is the chain's block
    /// count (at least 1) times Configuration.BlockSizeSimPlusOne, e.g. 3 blocks give 3 ×
    /// BlockSizeSimPlusOne; otherwise Configuration.StreamDefaultDistance. The last two add a
    /// positive energized distance.
    /// </summary>
    public BoardStream(int LocationCenterXSim, int LocationCenterYSim, Chain Chain, GameBoard Board, BlockColor BlockColor, int OverridingStreamDistanceSim, int RemainingDistanceEnergizedSim, Block EmittingBlock, BoardStream ParentStream)
    {
	this.LocationCenterXSim = LocationCenterXSim;
	this.LocationCenterYSim = LocationCenterYSim;
	this.LastLocationCenterXSim = LocationCenterXSim;
	this.LastLocationCenterYSim = LocationCenterYSim;
	this.Chain = Chain;
	this.Board = Board;
	this.BlockColor = BlockColor;
        this.RemainingDistanceEnergizedSim = RemainingDistanceEnergizedSim;
	this.EmittingBlock = EmittingBlock;
	if (this.EmittingBlock != null) this.EmittingBlockDirectionAtTimeOfEmit = this.EmittingBlock.Direction;
	// Only one level is kept: the parent's own emitting block and its recorded direction, not
	// anything further back.
	this.ParentStreamEmittingBlock = (ParentStream == null) ? null : ParentStream.EmittingBlock;
	this.ParentStreamEmittingBlockDirectionAtTimeOfEmit = (ParentStream == null) ? BlockDirection.Length : ParentStream.EmittingBlockDirectionAtTimeOfEmit;
	this.Chain.StreamsInChain.Add(this);
	
	if ( OverridingStreamDistanceSim > 0 )
	    RemainingDistanceSim = OverridingStreamDistanceSim;
	else if ( this.Board.GameStyles.Contains(GameStyle.Trampoline) )
	{
	    int blocksInChainCount = Chain.BlocksInChainCount;
	    // An empty chain still gives the stream one block's worth of distance.
	    if ( blocksInChainCount < 1 ) blocksInChainCount = 1;
	    this.RemainingDistanceSim = blocksInChainCount * Configuration.BlockSizeSimPlusOne;
	    if ( this.RemainingDistanceEnergizedSim > 0 )
		this.RemainingDistanceSim += this.RemainingDistanceEnergizedSim;
	}
	else
	{
	    this.RemainingDistanceSim = Configuration.StreamDefaultDistance;
	    if ( this.RemainingDistanceEnergizedSim > 0 )
		this.RemainingDistanceSim += this.RemainingDistanceEnergizedSim;
	}
    }
    #endregion

    #region Move
    /// <summary>
    /// Order matters: remember the old position, drop trails, move, check bounds, spend distance,
    /// then check walls and finally the block at the new point, which may remove, re-emit, or flip
    /// the stream.
    /// </summary>
    public void Move()
    {
	// Saved before moving so the centerline test compares this cycle's step.
	LastLocationCenterXSim = LocationCenterXSim;
	LastLocationCenterYSim = LocationCenterYSim;
	if ( Board == null )
	{
	    IsToBeRemoved = true;
	    return;
	}
	
	// The counter runs 1 to 5, so trails drop on every fifth Move. They are placed 5 display units
	// to each side of the direction of travel; a diagonal stream drops four.
	StreamTrailSkipCount++;
	if ( StreamTrailSkipCount > 4 )
	{
	    StreamTrailSkipCount = 0;
	    if ( XChangeSim != 0 )
	    {
		DropStreamTrail(0, 5 );
		DropStreamTrail(0, -5 );
	    }
	    
	    if ( YChangeSim != 0 )
	    {
		DropStreamTrail(5, 0 );
		DropStreamTrail(-5, 0 );
	    }
	}
	
	RotationDegrees += Configuration.StreamRotation;
	if ( RotationDegrees > 360f )
	    RotationDegrees = 0f;
	LocationCenterXSim += XChangeSim;
	LocationCenterYSim += YChangeSim;
	// Graviton bends the path downward with a fall speed that grows each cycle.
	if ( Board.GameStyles.Contains(GameStyle.Graviton ) )
	{
	    CurrentFallRate += Configuration.StreamGravitonFallAccelerationSim;
	    LocationCenterYSim += CurrentFallRate;
	}
	// Leaving the board only flags the stream; the rest of this Move still runs and the check at
	// the block stage then stops it.
	if ( LocationCenterXSim < 0 )
	    IsToBeRemoved = true;
	if ( LocationCenterXSim > Board.SimPixelWidth )
	    IsToBeRemoved = true;
	if ( LocationCenterYSim > Board.SimPixelHeight )
	    IsToBeRemoved = true;
	if ( LocationCenterYSim < 0 )
	    IsToBeRemoved = true;
	
	// Example: velocity (0, -4) gives 4 per cycle; (3, 3) gives 3.
	if ( AmountPerCycleSim == 0 )
	{
	    if ( XChangeSim != 0 )
		AmountPerCycleSim = Math.Abs(XChangeSim);
	    else
		AmountPerCycleSim = Math.Abs(YChangeSim);
	}

	RemainingDistanceSim -= AmountPerCycleSim;

	if ( RemainingDistanceEnergizedSim > 0 )
	{
	    RemainingDistanceEnergizedSim -= AmountPerCycleSim;
	    if ( RemainingDistanceEnergizedSim < 0 )
		RemainingDistanceEnergizedSim = 0;
	}
	
	// A budget of exactly 0 keeps the stream for one more cycle.
	if ( RemainingDistanceSim < 0 )
	{
	    IsToBeRemoved = true;
	    return;
	}
	
	// Walls end the stream before any block is looked at.
	GameBoardTile tile = Game.Instance.GetTileAtZenmevelPointSim( Board, LocationCenterXSim, LocationCenterYSim );
	if ( tile != null && tile.IsWall )
	{
	    IsToBeRemoved = true;
	    return;
	}

        // Empty space: the stream just keeps flying.
        Block block = Game.Instance.GetBlockAtZenmevelPointSim( Board, LocationCenterXSim, LocationCenterYSim );
        if (block == null)
        {
	    return;
        }
        
        // Also catches a stream flagged out of bounds earlier in this Move, and one without a
        // color.
        if ( Board == null || this.IsToBeRemoved || this.BlockColor == null) {
        	IsToBeRemoved = true;
        	return;
        }

        //removes a stream if it meets a block with the opposing color, unless that opposing color block is part of a chain
        if ( block.BlockColor != null && block.BlockColor == BlockColor.OpposingColor && block.CurrentChain == null ) {
        	    // An opposing color ends the stream only if the board uses opposing colors or the
        	    // block's color is an extended one.
        	    if (((Board.UsesOpposingColors) || (block.BlockColor.ColorIndex >= BlockColor.FIRST_EXTENDED_COLOR))) {
        		IsToBeRemoved = true;
        		return;
        	    }
        }

        //if the block has styles that absorb streams, absorb the stream
        if ( block.GetBlockAbsorbsColor(BlockColor) )
        {
	    IsToBeRemoved = true;
	    return;
        }
        
        //if the block is holding or emitting a color that the stream matches, emit a new stream
        BlockMatchType blockMatchesColor = block.GetBlockMatchesColor(this.BlockColor);

	//cores which have emitted colors before may match in a color; should only be first match
	if ( blockMatchesColor != BlockMatchType.NoMatch && (block.CurrentChain == null || block.CurrentChain.ChainColor == block.BlockColor) )
	{
	    // A matching block only acts once the stream crosses its center line; until then, or if
	    // EmitStream declines, the stream flies on without checking flippers. A successful emit
	    // replaces this stream.
	    if ( DoesThisCollideWithBlockCenterline(block) && block.EmitStream(Chain, this.BlockColor, false, false, false, blockMatchesColor, this ) )
	    {
	        IsToBeRemoved = true;
	        return;
	    }
	    return;
	}
	
        // Only the three flipper types act on a stream; any other special is passed through.
        switch ( block.Special )
        {
            case SpecialBlockType.FlipperBig:
                // Reverses direction. On the first flipper hit speed, per-cycle step and distance
                // all double, so the number of cycles left stays the same while the stream covers
                // twice the ground. Example: (3, 0) becomes (-6, 0).
                if ((LastHitBySpecial != block) && DoesThisCollideWithBlockCenterline(block) ) {
                	LastHitBySpecial = block;
                	XChangeSim = -XChangeSim;
                	YChangeSim = -YChangeSim;
                	if ( !SpeedHasBeenFlippered )
                	{
								SpeedHasBeenFlippered = true;
								AmountPerCycleSim *= 2;
								RemainingDistanceSim *= 2;
								XChangeSim *= 2;
								YChangeSim *= 2;
                	}

                	Game.Instance.PlaySound("FlipperBig");
                }
                break;
            case SpecialBlockType.FlipperSmall:
                if ((LastHitBySpecial != block) && DoesThisCollideWithBlockCenterline(block) ) {
                	LastHitBySpecial = block;
                	// Copies so the doubled speed feeds the branch mapping below; XChangeSim is
                	// then fully overwritten by whichever branch applies.
                	int xChangeToUse = XChangeSim;
                	int yChangeToUse = YChangeSim;
                	if ( !SpeedHasBeenFlippered )
                	{
								SpeedHasBeenFlippered = true;
								AmountPerCycleSim *= 2;
								RemainingDistanceSim *= 2;
								xChangeToUse = XChangeSim * 2;
								yChangeToUse = YChangeSim * 2;
                	}
                	
                	//X is non-zero and Y is zero, applies when the stream is traveling straight sideways
                	//the new X and the new Y are both the old X in negative
                	if ( xChangeToUse != 0 && yChangeToUse == 0 )
                	{
                		XChangeSim = -xChangeToUse;
                		YChangeSim = -xChangeToUse;
                	}
                
                	//X is zero and Y is non-zero, applies when the stream is traveling straight up and down
                	//the new X is the old Y and the new Y is the old Y in negative
                	else if ( xChangeToUse == 0 && yChangeToUse != 0 )
                	{
                		XChangeSim =  yChangeToUse;
                		YChangeSim = -yChangeToUse;
                	}
                	
                	//X and Y are both positive, or both negative
                	else if ( ( xChangeToUse > 0 && yChangeToUse > 0 ) || ( xChangeToUse < 0 && yChangeToUse < 0 ) )
                	{
                		//x is 0, y is reversed
                		XChangeSim = 0;
                		YChangeSim = -yChangeToUse;
                	}
                	
                	//X is negative and Y is positive, or X is positive and Y is negative
                	else if ( ( xChangeToUse < 0 && yChangeToUse > 0 ) || ( xChangeToUse > 0 && yChangeToUse < 0 ) )
                	{
                		//x is reversed, y is 0
                		XChangeSim = -xChangeToUse;
                		YChangeSim = 0;
                	}

                	Game.Instance.PlaySound("FlipperSmall");
                }
                break;
            case SpecialBlockType.FlipperSmall_Inverse:
                if ((LastHitBySpecial != block) && DoesThisCollideWithBlockCenterline(block) ) {
                	LastHitBySpecial = block;
                	int xChangeToUse = XChangeSim;
                	int yChangeToUse = YChangeSim;
                	if ( !SpeedHasBeenFlippered )
                	{
								SpeedHasBeenFlippered = true;
								AmountPerCycleSim *= 2;
								RemainingDistanceSim *= 2;
								xChangeToUse = XChangeSim * 2;
								yChangeToUse = YChangeSim * 2;
                	}
                	
                	//X is non-zero and Y is zero, applies when the stream is traveling straight sideways
                	//the new X is the old X in negative and the new Y is the old X
                	if ( xChangeToUse != 0 && yChangeToUse == 0 )
                	{
                		XChangeSim = -xChangeToUse;
                		YChangeSim = xChangeToUse;
                	}
                
                	//X is zero and Y is non-zero, applies to streams traveling straight up and down
                	//the new X and the new Y are both the old Y in negative
                	else if ( xChangeToUse == 0 && yChangeToUse != 0 )
                	{
                		XChangeSim = -yChangeToUse;
                		YChangeSim = -yChangeToUse;
                	}
                	
                	//X and Y are both positive, or both negative
                	else if ( ( xChangeToUse > 0 && yChangeToUse > 0 ) || ( xChangeToUse < 0 && yChangeToUse < 0 ) )
                	{
                		//x is reversed, y is 0
                		XChangeSim = -xChangeToUse;
                		YChangeSim = 0;
                	}
                	
                	//X is negative and Y is positive, or X is positive and Y is negative
                	else if ( ( xChangeToUse < 0 && yChangeToUse > 0 ) || ( xChangeToUse > 0 && yChangeToUse < 0 ) )
                	{
                		//x is 0, y is reversed
                		XChangeSim = 0;
                		YChangeSim = -yChangeToUse;
                	}

                	Game.Instance.PlaySound("FlipperSmall");
                }
                break;
        }
    }
    #endregion
    /// <summary>
    /// Tests the axis the stream moved along most in its last step (X on a tie, including no
    /// movement). It takes the signed offset from the block's center line using the block's last
    /// and current position, since the block may move too, and reports a crossing when the sign
    /// goes from negative to zero or above, or from positive to zero or below. Example: Y offset -4
    /// last cycle, 2 now gives true. Starting exactly on the line (offset 0) never counts.
    /// </summary>
    public bool DoesThisCollideWithBlockCenterline(Block Block)
    {
		if (Block == null) return false;

		bool isComparingFromY = ( Math.Abs(LocationCenterYSim - LastLocationCenterYSim) > Math.Abs(LocationCenterXSim - LastLocationCenterXSim ) );
		
		if ( isComparingFromY )
		{
			int lastStreamLine = LastLocationCenterYSim - (Block.LastYSim+Configuration.CenterOfBlockSim);
			int currentStreamLine = LocationCenterYSim - (Block.YSim+Configuration.CenterOfBlockSim);
			if ( lastStreamLine < 0 && currentStreamLine >= 0)
			    return true;
			
			if ( lastStreamLine > 0 && currentStreamLine <= 0)
			    return true;
		}
		else
		{
			int lastStreamLine = LastLocationCenterXSim - (Block.LastXSim+Configuration.CenterOfBlockSim);
			int currentStreamLine = LocationCenterXSim - (Block.XSim+Configuration.CenterOfBlockSim) ;
			if ( lastStreamLine < 0 && currentStreamLine >= 0)
			    return true;
			
			if ( lastStreamLine > 0 && currentStreamLine <= 0)
			    return true;
		}
		
		return false;
    }
    
    #region Render
    public void Render(UnityRenderer R)
    {		
		// Integer division to display units drops any remainder.
		R.DrawImageFromCenterPossiblyScaledFromBase(this.BlockColor.streamImage, LocationCenterXSim / Configuration.SimScale, LocationCenterYSim / Configuration.SimScale, Color.white, BlockColor.streamImageShader, RotationDegrees );
    }
    #endregion
    
    #region DropStreamTrail
    /// <summary>
    /// Offsets are in display units. Past 100 streams on the board the color and inverted trails
    /// are skipped, but energized trails are still added. The color trail starts offset and drifts
    /// into the stream's position; the inverted and energized ones start at the stream and drift
    /// outward.
    /// </summary>
    public void DropStreamTrail(int XOffsetDisp, int YOffsetDisp )
    {
	if ( Board.Streams.Count <= 100 ) //don't render stream trail images if there are massive amounts of streams, too many draws
	{
		if ( this.BlockColor != null &&
			this.BlockColor.streamImage != null )
		{
		    BoardStreamTrail trail = new BoardStreamTrail();
		    trail.TargetXDisp = this.LocationCenterXSim / Configuration.SimScale;
		    trail.TargetYDisp = this.LocationCenterYSim / Configuration.SimScale;
		    trail.XDisp = trail.TargetXDisp + XOffsetDisp;
		    trail.YDisp = trail.TargetYDisp + YOffsetDisp;
		    // Next(0,100) > 50 is true for 49 of the 100 values, so slightly under half the trails
		    // spin forward.
		    trail.RotationDegrees = Configuration.PermanentRandom.Next(0,360);
		    trail.IsRotationIncreasing = Configuration.PermanentRandom.Next(0,100) > 50;
		    trail.Image = this.BlockColor.streamImage;
		    trail.ShaderType = this.BlockColor.streamImageShader;
		    this.Board.StreamTrails.Add(trail);
		}
		
		
		// Chains with inverted score get an extra sprite drawn with the inverse additive shader.
		if ( this.Chain != null && this.Chain.IsScoreInvertedChain )
		{
		    BoardStreamTrail trail = new BoardStreamTrail();
		    trail.XDisp = this.LocationCenterXSim / Configuration.SimScale;
		    trail.YDisp = this.LocationCenterYSim / Configuration.SimScale;
		    trail.TargetXDisp = trail.XDisp + XOffsetDisp;
		    trail.TargetYDisp = trail.YDisp + YOffsetDisp;
		    trail.RotationDegrees = Configuration.PermanentRandom.Next(0,360);
		    trail.IsRotationIncreasing = Configuration.PermanentRandom.Next(0,100) > 50;
		    trail.Image = imgInverted;
		    trail.ShaderType = ShaderType.InverseAdditive;
		    this.Board.StreamTrails.Add(trail);
		}
	}
	
		if ( this.RemainingDistanceEnergizedSim > 0 )
		{
		    BoardStreamTrail trail = new BoardStreamTrail();
		    trail.XDisp = this.LocationCenterXSim / Configuration.SimScale;
		    trail.YDisp = this.LocationCenterYSim / Configuration.SimScale;
		    trail.TargetXDisp = trail.XDisp + XOffsetDisp;
		    trail.TargetYDisp = trail.YDisp + YOffsetDisp;
		    trail.RotationDegrees = Configuration.PermanentRandom.Next(0,360);
		    trail.IsRotationIncreasing = Configuration.PermanentRandom.Next(0,100) > 50;
		    trail.Image = imgEnergized;
		    trail.ShaderType = ShaderType.AdditiveDouble;
		    this.Board.StreamTrails.Add(trail);
		}
		
    }
    #endregion
    
    /// <summary>
    /// Counts Moves since the last trail drop; see Move.
    /// </summary>
    public int StreamTrailSkipCount;
}

/// <summary>
/// A trail sprite that drifts one display unit per axis toward its target each Move, fades and
/// shrinks. Opacity falls 0.03 per Move, so it stops drawing after about 34 Moves.
/// </summary>
public class BoardStreamTrail
{
    #region Member Variables
    public float RotationDegrees;
    public int XDisp;
    public int YDisp;
    public float Opacity = 1f;
    public float Scale = 1f;
    public GameImage Image;
    public int TargetXDisp;
    public int TargetYDisp;
    public bool IsRotationIncreasing;
    public ShaderType ShaderType = ShaderType.Additive;
    #endregion
    #region Constructors
    public BoardStreamTrail()
    {
    }
    #endregion
    #region Move
    /// <summary>
    /// Scale drops 0.005 per Move while above 0.3; after the about 34 visible Moves it is near
    /// 0.83, so the floor is rarely reached.
    /// </summary>
    public void Move()
    {
    	Opacity -= 0.03f;
    	
    	if ( XDisp != TargetXDisp )
	{
	    if ( XDisp > TargetXDisp )
		XDisp -= 1;
	    else
		XDisp += 1;
	}
	
	if ( YDisp != TargetYDisp )
	{
	    if ( YDisp > TargetYDisp )
		YDisp -= 1;
	    else
		YDisp += 1;
	}

	if ( Scale > 0.3f )
	{
	    Scale -= 0.005f;
	}
    }
    #endregion
    #region Render
    /// <summary>
    /// Rotation advances here, once per Render, not in Move, and wraps between 0 and 360.
    /// </summary>
    public void Render(UnityRenderer R)
    {
		if ( Opacity <= 0 )
			return;
		if ( this.IsRotationIncreasing )
		{
		    RotationDegrees += 1f;
		    if ( RotationDegrees > 360f )
			RotationDegrees = 0f;
		}
		else
		{
		    RotationDegrees -= 1f;
		    if ( RotationDegrees < 0f )
			RotationDegrees = 360f;
		}
	R.DrawImageFromCenterPossiblyScaledFromBase(this.Image, XDisp, YDisp, new Color(1f, 1f, 1f, this.Opacity), this.ShaderType, RotationDegrees, this.Scale );
    }
    #endregion
}

/// <summary>
/// An explosion particle that always falls with growing speed on top of its velocity and fades 0.02
/// per Move, so it stops drawing after about 50 Moves.
/// </summary>
public class BoardStreamExplosion
{
    public float RotationDegrees;
    public int LocationCenterXSim;
    public int LocationCenterYSim;
    public int XChangeSim;
    public int YChangeSim;
    public GameImage Image;
    public float Opacity = 1f;
    public GameBoard Board;
    public ShaderType ShaderType = ShaderType.Additive;
    public int CurrentFallRate;
    #region Constructors
    /// <summary>
    /// Velocity is not set here and stays zero unless assigned.
    /// </summary>
    public BoardStreamExplosion(int LocationCenterXSim, int LocationCenterYSim, GameBoard Board, GameImage Image, ShaderType ImageShader)
    {
	this.LocationCenterXSim = LocationCenterXSim;
	this.LocationCenterYSim = LocationCenterYSim;
	this.Board = Board;
	this.Image = Image;
	this.ShaderType = ImageShader;
    }
    #endregion
    #region Move
    public void Move()
    {
	RotationDegrees += Configuration.StreamRotation;
	if ( RotationDegrees > 360f )
	    RotationDegrees = 0f;
	LocationCenterXSim += XChangeSim;
	LocationCenterYSim += YChangeSim;
	CurrentFallRate += Configuration.StreamExplosionFallAccelerationSim;
	LocationCenterYSim += CurrentFallRate;
	Opacity -= .02f;
    }
    #endregion
    #region Render
    public void Render(UnityRenderer R)
    {
		if ( Opacity <= 0 )
			return;
	R.DrawImageFromCenterPossiblyScaledFromBase(Image, LocationCenterXSim / Configuration.SimScale, LocationCenterYSim / Configuration.SimScale, new Color(1f, 1f, 1f, Opacity), ShaderType, RotationDegrees );
    }
    #endregion
}

/// <summary>
/// Plays a copy of the global "Misc/WinEffect" animation at a fixed point and removes itself from
/// Board.WinEffects when it ends.
/// </summary>
public class BoardWinEffect
{
	public int RotationDegrees;
	public int LocationCenterXSim;
	public int LocationCenterYSim;
	public GameBoard Board;
	public GameImageAnimator Animator;
	
	public BoardWinEffect( int LocationCenterXSim, int LocationCenterYSim, int RotationDegrees, GameBoard Board )
	{
		this.LocationCenterXSim = LocationCenterXSim;
		this.LocationCenterYSim = LocationCenterYSim;
		this.RotationDegrees = RotationDegrees;
		this.Board = Board;
		this.Animator = Game.Instance.GlobalAnimators["Misc/WinEffect"].GetCopy(false);
	}
	
	/// <summary>
	/// Each Move advances the animation; reaching the end, or having no animator, destroys the
	/// effect.
	/// </summary>
	public void Move()
	{
		if ( this.Animator != null )
		{
			this.Animator.SetAnimation();
			if ( this.Animator.HasReachedEnd )
			    Destroy();
		}
		else
			Destroy();
	}
	
	public void Render(UnityRenderer R)
	{
		if ( this.Animator == null ) 
			return;
		R.DrawImageFromCenterPossiblyScaledFromBase(this.Animator.CurrentImage, this.LocationCenterXSim / Configuration.SimScale, this.LocationCenterYSim / Configuration.SimScale, Color.white, ShaderType.Additive, this.RotationDegrees );
	}
	
	/// <summary>
	/// Calling twice does nothing further, since the animator and Board are both nulled.
	/// </summary>
	public void Destroy()
	{
		if ( this.Animator != null )
		{
		    this.Animator.Destroy();
		    this.Animator = null;
		}
		if ( this.Board != null && this.Board.WinEffects.Contains(this) )
			this.Board.WinEffects.Remove(this);
		this.Board = null;
	}
}

/// <summary>
/// Text that rises 600 sim units per Move, fades in by 0.012 to 0.6 (about 50 Moves), then fades
/// out by 0.006 (about 100 Moves) and destroys itself.
/// </summary>
public class BoardComboText
{
    public int LocationUpperLeftXSim;
    public int LocationUpperLeftYSim;
    public float Alpha;
    public bool IsFadingIn = true;
    public string Text = string.Empty;
    public Color InnerColor = ColorMath.RoyalBlue;
    public Color OuterColor = ColorMath.AlmostWhite;
    public GameBoard Board;
    public BlockColor ColorForExplosions;
    #region Constructors
    public BoardComboText(int LocationUpperLeftXSim, int LocationUpperLeftYSim, string Text, Color InnerColor, Color OuterColor, GameBoard Board, BlockColor ColorForExplosions)
    {
	this.LocationUpperLeftXSim = LocationUpperLeftXSim;
	this.LocationUpperLeftYSim = LocationUpperLeftYSim;
	this.Text = Text;
	this.InnerColor = InnerColor;
	this.OuterColor = OuterColor;
	this.Board = Board;
	this.ColorForExplosions = ColorForExplosions;
	// Without a color the explosions use the first entry of BlockColor.AllColors.
	if ( this.ColorForExplosions == null ) this.ColorForExplosions = BlockColor.AllColors[0];
    }
    #endregion
    #region Move
    public void Move()
    {
    	LocationUpperLeftYSim -= 600;
    	if ( IsFadingIn )
    	{
    		Alpha += 0.012f;
    		if ( Alpha >= 0.6f )
    		{
			Alpha = 0.6f;
			IsFadingIn = false;
			// Runs once, at the peak of the fade-in, because IsFadingIn turns false; it fires
			// explosions at the four corners of the text box.
			if ( this.Board != null && this.ColorForExplosions != null && GameDisplay.Instance.renderer != null )
			{
				this.Board.ExplodeAtPoint( this.LocationUpperLeftXSim, this.LocationUpperLeftYSim, this.ColorForExplosions );
				ZenmevelSize size = GameDisplay.Instance.renderer.MeasureGUIText(this.Text, FontType.BlackBig, 2 );
				// MeasureGUIText returns display units, so sizes are scaled up to sim units before
				// being added.
				this.Board.ExplodeAtPoint( this.LocationUpperLeftXSim + (size.Width * Configuration.SimScale), this.LocationUpperLeftYSim, this.ColorForExplosions );
				this.Board.ExplodeAtPoint( this.LocationUpperLeftXSim, this.LocationUpperLeftYSim + (size.Height * Configuration.SimScale), this.ColorForExplosions );
				this.Board.ExplodeAtPoint( this.LocationUpperLeftXSim + (size.Width * Configuration.SimScale), this.LocationUpperLeftYSim + (size.Height * Configuration.SimScale), this.ColorForExplosions );
			}
    		}
    	}
    	else
    	{
    		Alpha -= 0.006f;
    		if ( Alpha <= 0f )
    		{
    			Alpha = 0;
    			Destroy();
    		}
    	}
    }
    public void Render(UnityRenderer R)
    {
	R.DrawRawTextBorderedPossiblyScaledFromBase(Text, LocationUpperLeftXSim / Configuration.SimScale, LocationUpperLeftYSim / Configuration.SimScale, ColorMath.FromAlphaAndColor(InnerColor, Alpha ), ColorMath.FromAlphaAndColor(OuterColor, Alpha ), FontType.BlackBig, false, false );
    }
    /// <summary>
    /// Removes the text from Board.ComboTexts and drops the board reference, so later calls do
    /// nothing.
    /// </summary>
    public void Destroy()
    {
    	if ( this.Board != null && this.Board.ComboTexts.Contains(this) )
    		this.Board.ComboTexts.Remove(this);
		Board = null;
    }
    #endregion
}

/// <summary>
/// Like the combo text but rises 1200 sim units per Move, fades in by 0.016 to 0.8 (about 50 Moves)
/// and out by 0.008 (about 100 Moves), with no explosions.
/// </summary>
public class BoardScoreText
{
    public int LocationUpperLeftXSim;
    public int LocationUpperLeftYSim;
    public float Alpha;
    public bool IsFadingIn = true;
    public string Text = string.Empty;
    public Color InnerColor = ColorMath.RoyalBlue;
    public Color OuterColor = ColorMath.AlmostWhite;
    public GameBoard Board;
    #region Constructors
    public BoardScoreText(int LocationUpperLeftXSim, int LocationUpperLeftYSim, string Text, Color InnerColor, Color OuterColor, GameBoard Board)
    {
	this.LocationUpperLeftXSim = LocationUpperLeftXSim;
	this.LocationUpperLeftYSim = LocationUpperLeftYSim;
	this.Text = Text;
	this.InnerColor = InnerColor;
	this.OuterColor = OuterColor;
	this.Board = Board;
    }
    #endregion
    #region Move
    public void Move()
    {
    	LocationUpperLeftYSim -= 1200;
    	if ( IsFadingIn )
    	{
    		Alpha += 0.016f;
    		if ( Alpha >= 0.8f )
    		{
			Alpha = 0.8f;
			IsFadingIn = false;
    		}
    	}
    	else
    	{
    		Alpha -= 0.008f;
    		if ( Alpha <= 0f )
    		{
    			Alpha = 0;
    			Destroy();
    		}
    	}
    }
    public void Render(UnityRenderer R)
    {
	R.DrawRawTextBorderedPossiblyScaledFromBase(Text, LocationUpperLeftXSim / Configuration.SimScale, LocationUpperLeftYSim / Configuration.SimScale, ColorMath.FromAlphaAndColor(InnerColor, Alpha ), ColorMath.FromAlphaAndColor(OuterColor, Alpha ), FontType.BlackNormal, false, false );
    }
    public void Destroy()
    {
    	if ( this.Board != null && this.Board.ScoreTexts.Contains(this) )
    		this.Board.ScoreTexts.Remove(this);
		Board = null;
    }
    #endregion
}

/// <summary>
/// Tracks the blocks and streams of one chain plus counters used when it grows or merges; another
/// chain is merged in only through ScheduleMergeOtherIntoThis followed by MergeOtherIntoThis.
/// </summary>
public class Chain
{
    public List<Block> LivingBlocksInChain = new List<Block>();
    public List<int> OtherBlocksHitByChain = new List<int>();
    /// <summary>
    /// Blocks gone from LivingBlocksInChain still count toward BlocksInChainCount through this
    /// field.
    /// </summary>
    public int BlocksThatWereInChainButDied;
    public int WhiteBlocksInChain;
    public int AddedBlockCount;
    public int ChainNumber = 1;
    public int ChainNumberWithoutBonuses = 1;
    public int CreatedAtGameCycleNumber;
    public int MinChainSize = Configuration.BaseMinChainSize;
    public List<BoardStream> StreamsInChain = new List<BoardStream>();
    public Chain ChainToMergeIntoThis;
    public BlockColor ChainColor;
    public bool IsFloodChain;
    public bool IsScoreInvertedChain;
	
    /// <summary>
    /// Shared across all chains; each new chain takes the next number.
    /// </summary>
    private static int nextDebugIDToIssue = 1;
    public int DebugID = -1;
    #region Constructors
    public Chain(int AddedBlockCount, int ChainNumber, int ChainNumberWithoutBonuses, int CreatedAtGameCycleNumber, int MinChainSize, BlockColor ChainColor)
    {
	this.AddedBlockCount = AddedBlockCount;
	this.ChainNumber = ChainNumber;
	this.ChainNumberWithoutBonuses = ChainNumberWithoutBonuses;
	this.CreatedAtGameCycleNumber = CreatedAtGameCycleNumber;
	this.MinChainSize = MinChainSize;
	this.ChainColor = ChainColor;
	this.DebugID = nextDebugIDToIssue++;
    }
    #endregion
    /// <summary>
    /// A wildcard (MatchesAll) block only raises WhiteBlocksInChain; any other colored block sets
    /// ChainColor, so the last one added wins. Duplicates are not checked.
    /// </summary>
    public void AddLivingBlock( Block B )
    {
	if ( B.BlockColor != null )
	{
	    if ( B.BlockColor.MatchesAll )
		WhiteBlocksInChain++;
	    else
		ChainColor = B.BlockColor;
	}
	this.LivingBlocksInChain.Add(B);
    }
    public int BlocksInChainCount
    {
	get
	{
	    return this.BlocksThatWereInChainButDied + this.LivingBlocksInChain.Count;
	}
    }
    /// <summary>
    /// Only records the pending merge, and only when both chains still have at least one stream; a
    /// later call replaces an earlier pending one.
    /// </summary>
    public bool ScheduleMergeOtherIntoThis(Chain OtherChain)
    {
	if ( OtherChain == null || OtherChain == this )
	    return false;
	
	if ( OtherChain.StreamsInChain.Count == 0 || this.StreamsInChain.Count == 0 )
	    return false;
	
	this.ChainToMergeIntoThis = OtherChain;
	return true;
    }
    /// <summary>
    /// Moves blocks and streams over, pointing each at this chain, adds the died and wildcard
    /// counts, ORs the flood and inverted flags, unions the hit IDs, and keeps the larger of each
    /// number. The other chain's lists end up empty while its counters stay as they were.
    /// </summary>
    public void MergeOtherIntoThis()
    {
	if ( this.ChainToMergeIntoThis == null )
	    return;
	foreach ( Block block in this.ChainToMergeIntoThis.LivingBlocksInChain )
	{
	    if ( !this.LivingBlocksInChain.Contains(block) )
		this.LivingBlocksInChain.Add(block);
	    block.CurrentChain = this;
	}
	// Cleared after the loop, since a list cannot be changed while it is being enumerated.
	this.ChainToMergeIntoThis.LivingBlocksInChain.Clear();
	
	this.BlocksThatWereInChainButDied += this.ChainToMergeIntoThis.BlocksThatWereInChainButDied;
	this.WhiteBlocksInChain += this.ChainToMergeIntoThis.WhiteBlocksInChain;
	
	if ( this.ChainToMergeIntoThis.IsFloodChain )
	    this.IsFloodChain = true;
	
	if ( this.ChainToMergeIntoThis.IsScoreInvertedChain )
	    this.IsScoreInvertedChain = true;
	
	foreach ( BoardStream stream in this.ChainToMergeIntoThis.StreamsInChain )
	{
	    if ( !this.StreamsInChain.Contains(stream) )
		this.StreamsInChain.Add(stream);
	    stream.Chain = this;
	}
	this.ChainToMergeIntoThis.StreamsInChain.Clear();
	
	foreach( int blockID in this.ChainToMergeIntoThis.OtherBlocksHitByChain )
	{
	    if ( !this.OtherBlocksHitByChain.Contains(blockID) )
		this.OtherBlocksHitByChain.Add(blockID);
	}
	this.ChainToMergeIntoThis.OtherBlocksHitByChain.Clear();
	
	if ( this.ChainToMergeIntoThis.ChainNumber > this.ChainNumber )
	    this.ChainNumber = this.ChainToMergeIntoThis.ChainNumber;
	
	if ( this.ChainToMergeIntoThis.ChainNumberWithoutBonuses > this.ChainNumberWithoutBonuses )
	    this.ChainNumberWithoutBonuses = this.ChainToMergeIntoThis.ChainNumberWithoutBonuses;
	
	if ( this.ChainToMergeIntoThis.AddedBlockCount > this.AddedBlockCount )
	    this.AddedBlockCount = this.ChainToMergeIntoThis.AddedBlockCount;
	
	if ( this.ChainToMergeIntoThis.MinChainSize > this.MinChainSize )
	    this.MinChainSize = this.ChainToMergeIntoThis.MinChainSize;
	
	this.ChainToMergeIntoThis = null;
    }
}
/// <summary>
/// Pairs a version number with a download location string.
/// </summary>
public struct VersionData
{
    public int VersionNumber;
    public string DownloadLocation;
    public static VersionData Create(int VersionNumber, string DownloadLocation)
    {
	// All fields of a struct local must be assigned before it can be returned.
	VersionData data;
	data.VersionNumber = VersionNumber;
	data.DownloadLocation = DownloadLocation;
	return data;
    }
}
