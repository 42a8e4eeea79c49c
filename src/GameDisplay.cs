/*
 * Drives the per-frame drawing and HUD layout for the game boards. FixedTimingUpdates advances
 * shared animation values on a fixed tick: oscillating offsets, rotation, pulse scale, flash
 * toggles, the background shaker and themes. UpdateDisplay fits a centred virtual area of at most
 * 1280x768 into the window, then scales, places and draws every board. UpdateGUI works out whether
 * a menu is showing, stacks HUD text beside the boards, and lazily creates, shows and positions
 * the floating buttons, reading the board positions, sizes, HasRendered and
 * LastWasFullVisualUpdate that UpdateDisplay left behind. The shared renderer has its base point
 * and scale reset per board before each board's drawing, and SetOrthographicPerfect keeps the
 * camera at one unit per pixel.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Zenmevel.Universal;

/// <summary>
/// Splits out common display functions into their own class to avoid spaghetti
/// Note that while this is technically a per-board thing, it probably makes the most sense for it to operate as a singleton
/// </summary>
public class GameDisplay
{    
    /// <summary>
    /// Static animation state is shared by every GameDisplay object and changed only by
    /// FixedTimingUpdates. Each tick it adds 1 degree; once the value passes 360 it snaps to 0, so
    /// it holds 0 through 360 over a 361-tick cycle.
    /// </summary>
    public static float CircleRotation = 0f;
    /// <summary>
    /// Pulses between 0.5 and 0.9 in steps of 0.03 per tick; it starts at 1 while increasing, so
    /// the first tick clamps it straight to 0.9. It is the scale for both mouse cursor images in
    /// UpdateDisplay.
    /// </summary>
    public static float CursorReadyScale = 1f;
    public static bool IsCursorReadyScaleIncreasing = true;
    /// <summary>
    /// Ramps 0 to 1 and back in steps of 0.03, so each direction takes about 34 ticks, because 1 /
    /// 0.03 is about 33.3 and the last step is clamped.
    /// </summary>
    public static float UndulatingZeroToOne = 0f;
    public static bool IsUndulatingZeroToOneIncreasing = true;
    /// <summary>
    /// Created when the type is first used, so Instance is ready before any caller sets fields on
    /// it.
    /// </summary>
    public static GameDisplay Instance = new GameDisplay();

    /// <summary>
    /// Indexes into MainCameraLogic.Instance.CurrentSkin.customStyles; the bottom-left menu buttons
    /// use STYLE_FREESTANDING_SMALL_BUTTON.
    /// </summary>
    public const int STYLE_SINGLE_SELECT_DROPDOWN = 0;
    public const int STYLE_CUSTOM_BUTTON = 1;
    public const int STYLE_FREESTANDING_LARGE_BUTTON = 2;
    public const int STYLE_FREESTANDING_SMALL_BUTTON = 3;
    public const int STYLE_PANEL_TRANS = 4;
    public const int STYLE_PANEL_YELLOW = 5;
    public const int STYLE_PANEL_TEXT = 6;
    public const int STYLE_PANEL_DARKNESS = 7;
    public const int STYLE_BUTTON_HIGHLIGHTED = 8;

    /// <summary>
    /// Pixel gap used for the debug text origin, the right inset of right-aligned HUD text and the
    /// spacing between local messages.
    /// </summary>
    private const int ScreenMargin = 10;

    //This value lets us see the virtual resolution border, so the user can better compensate for weird resolutions
    public bool DebugOutputOn = false;
    /// <summary>
    /// Kept as public state for other code; nothing in this class reads or writes it after
    /// initialisation.
    /// </summary>
    public float SidebarOffset = 0f;
    /// <summary>
    /// Per the note, meant to range over 0 to 255; this class never changes it.
    /// </summary>
    public int AlphaOffset = 0; //0 to 255
    /// <summary>
    /// Advanced by Configuration.StreamRotation on each UpdateDisplay and reset to 0 once it passes
    /// Mat.TwoPID.
    /// </summary>
    public float PaletteRotation = 0f;

    //Top bar/top right
    public ZenmevelCustomButton btnFullScreen = null;
    public GameImage imgFullScreenOff = null;
    public GameImage imgFullScreenOn = null;
    public GameImageAnimator imgCursorReady = null;
    public GameImage imgCursorArrow = null;
    public GameImageAnimator imgSecondaryCursor = null;
    public GameImageAnimator ImgPlushy = null;

    ///Main menu stuff
    // Right side
    public ZenmevelButton btnNextLevel = null;
    public ZenmevelButton btnMainMenu = null;
    public ZenmevelButton btnViewCompletionStats = null;
    public ZenmevelButton btnInGameHelp = null;
    // Left side
    public ZenmevelButton btnSettings = null;
    public ZenmevelButton btnIWantMore = null;
    public ZenmevelButton btnNumberOfPlayers = null;
    public ZenmevelButton btnQuit = null;

    //Right side of the gameboard
    public ZenmevelCustomButton[] btnFastForwards = null;
    public ZenmevelCustomButton[] btnUltraFastForwards = null;
    public ZenmevelCustomButton[] btnClaimVictoryArray = null;
    public ZenmevelCustomButton[] btnAdmitDefeatArray = null;
    public List<ZenmevelCustomButton> btnGameStyles = null;
    public GameImage imgFastForwardOff = null;
    public GameImage imgFastForwardOn = null;
    public GameImage imgUltraFastForwardOff = null;
    public GameImage imgUltraFastForwardOn = null;
    public GameImage imgClaimVictoryOff = null;
    public GameImage imgAdmitDefeatOff = null;    

    //Title screen stuff
    public GameImage imgButtonLarge = null;
    public GameImage imgButtonSmall = null;
    /// <summary>
    /// The Internal values walk up and down each tick; the public CloseColumnNOffset values are
    /// those divided by 5 with truncation, giving a small, slower integer bob.
    /// </summary>
    public int CloseColumn0OffsetInternal = 0;
    public int CloseColumn1OffsetInternal = 0;
    public int CloseColumn2OffsetInternal = 0;
    public int CloseColumn0Offset = 0;
    public int CloseColumn1Offset = 0;
    public int CloseColumn2Offset = 0;
    /// <summary>
    /// Direction flags for the three oscillators; false means the matching internal value is
    /// currently decreasing.
    /// </summary>
    public bool IsCloseColumn0OffsetUp = false;
    public bool IsCloseColumn1OffsetUp = false;
    public bool IsCloseColumn2OffsetUp = false;

    /// <summary>
    /// Always copied into the start of the text drawn by DrawDebugText; NextDebugText is not read
    /// by this class.
    /// </summary>
    public string DebugText = string.Empty;
    public string NextDebugText = string.Empty;
    /// <summary>
    /// Updated each tick by FixedTimingUpdates and dropped to null once its ShakeCount reaches zero
    /// or below.
    /// </summary>
    public Shaker CurrentBackgroundShaker = null;    
    /// <summary>
    /// Filled in creation order (settings, players, I-want-more, quit) the first time UpdateGUI
    /// runs; the list order is the left-to-right layout order.
    /// </summary>
    public List<ZenmevelButton> bottomButtons = new List<ZenmevelButton>();
    /// <summary>
    /// Top edge of the bottom-left button rows, recomputed every UpdateGUI call; it moves up by one
    /// button height plus 10 each time a row wraps.
    /// </summary>
    public int bottomButtonMinY = 10000;

    /// <summary>
    /// Toggled by the two counters below. UpdateGUI draws the time-limit lines only while this is
    /// true, so a close time limit blinks.
    /// </summary>
    public bool IsFlashing = false;
    /// <summary>
    /// The on-phase counter is created with 40 and the off-phase counter with 15; how those numbers
    /// become ticks is up to Counter.IsReady.
    /// </summary>
    private Counter flashCounterOn = new Counter(40);
    private Counter flashCounterOff = new Counter(15);

    /// <summary>
    /// A second, independent blink pair with 15 for both phases; this class updates it but does not
    /// read it for drawing.
    /// </summary>
    public bool IsFlashingFast = false;
    private Counter flashCounterFastOn = new Counter(15);
    private Counter flashCounterFastOff = new Counter(15);

    public GameImage ZenmevelLogo = null;
    public int CurrentAdventureMapOffset = 0;

    /// <summary>
    /// Remembers the flag from the last UpdateDisplay; UpdateGUI hides every board-side button
    /// unless that last pass laid out the boards.
    /// </summary>
    public bool LastWasFullVisualUpdate = false;

    /// <summary>
    /// The one renderer shared by all drawing in this class; board passes change its BaseX, BaseY
    /// and scale, so callers must set these before drawing relative to a board.
    /// </summary>
    public UnityRenderer renderer = new UnityRenderer();
    /// <summary>
    /// Effective sizes are the Actual sizes capped at 1280x768, recalculated by UpdateDisplay; most
    /// layout here works inside that virtual area.
    /// </summary>
    public int EffectiveWidth = 1280;
    public int EffectiveHeight = 768;
    public int ActualWidth = 1280;
    public int ActualHeight = 768;
    /// <summary>
    /// Top-left of the effective area within the window, half the leftover space on each axis so
    /// the area is centred; never negative.
    /// </summary>
    public int EffectiveTop = 0;
    public int EffectiveLeft = 0;

    /// <summary>
    /// Start at 0, so the first SetOrthographicPerfect call with a non-zero size always applies the
    /// camera setup.
    /// </summary>
    private int LastWidth = 0;
    private int LastHeight = 0;

    /// <summary>
    /// Advances all time-based display state by one fixed tick. Each of the three column
    /// oscillators steps toward its limit, flips direction on the tick after crossing it, and is
    /// then divided by 5. Column 0 moves 4 per tick from 0 down to -16, then up to 16, so its
    /// public offset runs -3 to 3. Column 1 moves 3 per tick between -12 and 12, giving -2 to 2.
    /// Column 2 moves 1 per tick between -10 and 10, also giving -2 to 2. On a flip tick the value
    /// holds still. After the oscillators come the rotation and pulse values, the shaker, the
    /// current theme, the title menu theme and the two flash toggles.
    /// </summary>
    public void FixedTimingUpdates()
    {
        if ( this.IsCloseColumn0OffsetUp )
        {
            if ( this.CloseColumn0OffsetInternal < 15 )
                this.CloseColumn0OffsetInternal += 4;
            else
                this.IsCloseColumn0OffsetUp = false;
        }
        else if ( this.CloseColumn0OffsetInternal > -15 )
        {
            this.CloseColumn0OffsetInternal -= 4;
        }
        else
        {
            this.IsCloseColumn0OffsetUp = true;
        }
        // Integer division truncates toward zero, so 16/5 is 3 and -16/5 is -3, and values -4
        // through 4 all give 0.
        this.CloseColumn0Offset = this.CloseColumn0OffsetInternal / 5;

        if ( this.IsCloseColumn1OffsetUp )
        {
            if ( this.CloseColumn1OffsetInternal < 10 )
                this.CloseColumn1OffsetInternal += 3;
            else
                this.IsCloseColumn1OffsetUp = false;
        }
        else if ( this.CloseColumn1OffsetInternal > -10 )
        {
            this.CloseColumn1OffsetInternal -= 3;
        }
        else
        {
            this.IsCloseColumn1OffsetUp = true;
        }
        this.CloseColumn1Offset = this.CloseColumn1OffsetInternal / 5;

        if ( this.IsCloseColumn2OffsetUp )
        {
            if ( this.CloseColumn2OffsetInternal < 10 )
                this.CloseColumn2OffsetInternal += 1;
            else
                this.IsCloseColumn2OffsetUp = false;
        }
        else if ( this.CloseColumn2OffsetInternal > -10 )
        {
            this.CloseColumn2OffsetInternal -= 1;
        }
        else
        {
            this.IsCloseColumn2OffsetUp = true;
        }
        this.CloseColumn2Offset = this.CloseColumn2OffsetInternal / 5;

        // Shared static state, so calling FixedTimingUpdates on more than one instance would speed
        // these animations up.
        CircleRotation += 1f;

        if ( CircleRotation > 360f )
            CircleRotation = 0f;

        // The bounce uses clamping, so the value never goes past the 0.5 and 0.9 limits even
        // though 0.03 does not divide the range evenly.
        if ( IsCursorReadyScaleIncreasing )
        {
            CursorReadyScale += 0.03f;

            if ( CursorReadyScale >= 0.9f )
            {
                CursorReadyScale = 0.9f;
                IsCursorReadyScaleIncreasing = false;
            }
        }
        else
        {
            CursorReadyScale -= 0.03f;

            if ( CursorReadyScale <= 0.5f )
            {
                CursorReadyScale = 0.5f;
                IsCursorReadyScaleIncreasing = true;
            }
        }

        if ( IsUndulatingZeroToOneIncreasing )
        {
            UndulatingZeroToOne += 0.03f;

            if ( UndulatingZeroToOne >= 1f )
            {
                UndulatingZeroToOne = 1f;
                IsUndulatingZeroToOneIncreasing = false;
            }
        }
        else
        {
            UndulatingZeroToOne -= 0.03f;

            if ( UndulatingZeroToOne <= 0f )
            {
                UndulatingZeroToOne = 0f;
                IsUndulatingZeroToOneIncreasing = true;
            }
        }

        // The shaker updates itself and is released as soon as its count runs out, so later ticks
        // skip it until a new one is assigned.
        if ( CurrentBackgroundShaker != null )
        {
            CurrentBackgroundShaker.Update();

            if ( CurrentBackgroundShaker.ShakeCount <= 0 )
                CurrentBackgroundShaker = null;
        }

        if ( Game.Instance.CurrentTheme != null )
            Game.Instance.CurrentTheme.Update();

        // Title menu theme is updated every tick whether or not the menu is visible;
        // DrawTitleMenuScreen only renders it.
        GameTheme.TitleMenu.Update();

        // Only the counter for the current phase is polled, so each phase's counter decides how
        // long that phase lasts before the flag flips.
        if ( this.IsFlashing )
        {
            if ( this.flashCounterOn.IsReady() )
                this.IsFlashing = false;
        }
        else
        {
            if ( this.flashCounterOff.IsReady() )
                this.IsFlashing = true;
        }

        if ( this.IsFlashingFast )
        {
            if ( this.flashCounterFastOn.IsReady() )
                this.IsFlashingFast = false;
        }
        else
        {
            if ( this.flashCounterFastOff.IsReady() )
                this.IsFlashingFast = true;
        }
    }

    /// <summary>
    /// Passing false does nothing; UpdateDisplay calls it that way and then sets the camera
    /// background from the theme itself.
    /// </summary>
    public void ClearDisplay( bool SetToBlack )
    {
        if ( SetToBlack )
            Game.Instance.MainCameraCamera.backgroundColor = ColorMath.AlmostBlack;
    }

    /// <summary>
    /// Draws out the Tiles, stream, etc for the given boards
    /// </summary>
    public void UpdateDisplay( bool IsFullVisualUpdate )
    {
        // Usage counters for the delayed render and GUI text pools are reset first, so this
        // frame's draw calls start from an empty set.
        DelayedRenderer.ResetUsage();
        DelayedGUIText.ResetUsage();

        // Stored before any layout so UpdateGUI can tell whether board positions were refreshed by
        // this frame.
        this.LastWasFullVisualUpdate = IsFullVisualUpdate;

        this.PaletteRotation += Configuration.StreamRotation;

        if ( this.PaletteRotation > Mat.TwoPID )
            this.PaletteRotation = 0;

        ClearDisplay( false );

        // Example: a 1920x1080 window gives a 1280x768 effective area with EffectiveLeft 320 and
        // EffectiveTop 156, while a 1024x600 window keeps 1024x600 with both offsets 0.
        this.EffectiveWidth = this.ActualWidth;
        this.EffectiveHeight = this.ActualHeight;
        if ( EffectiveWidth > 1280 )
            EffectiveWidth = 1280;

        //And now we fix EffectiveHeight, if its just too tall (but width doesn't matter in that case
        if ( EffectiveHeight > 768 )
            EffectiveHeight = 768;

        //Centered in the middle of the screen horizontally
        this.EffectiveLeft = ( ActualWidth - EffectiveWidth ) / 2;

        //In the bottom left if too wide (though that normally won't happen).  Assumes centered in the middle of the screen vertically
        this.EffectiveTop = ( ActualHeight - EffectiveHeight ) / 2;

        // The subtraction cannot go negative after the caps above, so these clamps only guard
        // against later changes to the caps.
        if ( EffectiveTop < 0 )
            EffectiveTop = 0;
        if ( EffectiveLeft < 0 )
            EffectiveLeft = 0;

        // Renderer state is reset before the theme or menu draws; board-specific base and scale
        // are set later inside the board loop.
        renderer.Reset();

        Game.Instance.MainCameraCamera.backgroundColor = GameTheme.GetBackgroundDiffuse();

        // Either the title menu or the in-game theme is drawn as the backdrop, never both.
        if ( Game.Instance.IsMenuShowing )
        {
            DrawTitleMenuScreen( Color.white, ShaderType.Normal );
        }
        else
        {
            if ( Game.Instance.CurrentTheme != null )
                Game.Instance.CurrentTheme.Render( renderer );
        }

        // Board layout and drawing happen only on full updates outside the menu with at least one
        // board; otherwise the boards keep their previous position and scale.
        if ( IsFullVisualUpdate && !Game.Instance.IsMenuShowing && Game.Instance.GameBoards.Count > 0 )
        {
            //take the max size among all the boards, and figure out if all the boards will fit in the display area, at that size (with an 80px buffer between each one, and the right sidebar, and 40 px fore each side of the screen
            int boardFullSize = Game.Instance.GameBoards[0].BaseDisplayPixelWidth;
            // Sizes come from board 0 only, so all boards are laid out as if they shared board 0's
            // base width and height.
            int boardFullHeightSize = Game.Instance.GameBoards[0].BaseDisplayPixelHeight;
            int edgeSoftBufferOnEachSide = 40;
            int rightSideWidth = 200;
            // Local effectiveWidth reserves 200 px for the right-hand button column before the
            // width is split into equal slots.
            int effectiveWidth = this.EffectiveWidth - rightSideWidth;

            // Example: EffectiveWidth 1280 with two boards gives 1080 / 2 = 540 px per slot, and
            // 500 px after the 40 px edge buffer.
            int fullNoBufferNoEdgeEach = effectiveWidth / Game.Instance.GameBoards.Count;
            int fullNoEdgeEach = fullNoBufferNoEdgeEach - edgeSoftBufferOnEachSide;

            // Despite its name, this is true when the board is wider than its slot, which is the
            // case that needs shrinking. With a 600 px board and a 500 px slot the width factor is
            // 500 / 600, about 0.833.
            bool allBoardsHaveRoomToScaleForFullscreenWidth = (boardFullSize > fullNoEdgeEach && boardFullSize > 0);
            float scaledDownWidthness = (allBoardsHaveRoomToScaleForFullscreenWidth) ?
                                        (float)fullNoEdgeEach / boardFullSize : 1.0f;

            // Top bar reserve is 40 px unless the level text window is visible and taller than 40
            // px, in which case its rounded height is used.
            int minTopBar = LevelTextDisplay.Instance.IsVisible && LevelTextDisplay.Instance.windowBoxBounds.height > 40f ? Mathf.RoundToInt( LevelTextDisplay.Instance.windowBoxBounds.height ) : 40;
            int buffer = minTopBar + 40;
            int verticalBufferWeWillUse = buffer + 0; //TopToolbar buffer size would be the 40 below
            // Example: a 700 px tall board with a 40 px top bar needs 700 + 80 = 780 px; 780 >
            // 768, so the height factor is 768 / 780, about 0.985.
            int pixelHeightNeededForFullVersion = boardFullHeightSize + verticalBufferWeWillUse;
            bool boardsExceedHeight = pixelHeightNeededForFullVersion > this.EffectiveHeight;
            float scaledDownHeightness = ( boardsExceedHeight ) ?
                                            (float)this.EffectiveHeight / pixelHeightNeededForFullVersion : 1.0f;
            // When either direction overflows, the smaller factor is used so the board fits both
            // ways; with factors 0.833 and 0.985 the scale is 0.833.
            bool isEitherTooBig = allBoardsHaveRoomToScaleForFullscreenWidth || boardsExceedHeight;
            float scaleToBeWithin = 1.0f;
            if ( isEitherTooBig )
            {
                if ( scaledDownWidthness < scaledDownHeightness )
                    scaleToBeWithin = scaledDownWidthness;
                else
                    scaleToBeWithin = scaledDownHeightness;
            }

            //we need to know where to vertically start the boards, to account for having 20px and being vertically aligned...we'll just always be 20, and the layout will have to just guarantee that, basically
            int verticalOffsetForBoards = ( this.EffectiveHeight - Game.Instance.GameBoards[0].EffectiveDisplayPixelHeight ) / 2; //center on the screen with a 20 px minimum
            // This reads board 0's EffectiveDisplayPixelHeight before the loop below rewrites it,
            // so it centres using the height set on the previous pass.
            if ( verticalOffsetForBoards < minTopBar )
                verticalOffsetForBoards = minTopBar;

            //now do the gigantic wide empty space between boards...but this is predetermined to account for our REAL, i.e. non-shrunk by scale, size
            int horizontalOffsetForBoards = ( isEitherTooBig ) ? 0 : fullNoEdgeEach - boardFullSize; //this is now purely the space between boards, considering edge buffer
            // Leftover slot space is used only when nothing is scaled. Example: a 500 px slot and
            // a 400 px board leave 100 px, which is halved to 50 px on each side.
            if ( horizontalOffsetForBoards < 0 )
                horizontalOffsetForBoards = 0;

            horizontalOffsetForBoards /= 2; //so the space between boards is DIVIDED IN TWO, to be by the edges of the screen as well!

            // Writes the chosen scale and scaled size to every board; unscaled boards get their
            // base size back so a previous shrink does not persist.
            for ( int i = 0; i < Game.Instance.GameBoards.Count; i++ )
            {
                GameBoard board = Game.Instance.GameBoards[i];
                board.UseRenderScale = isEitherTooBig;
                board.RenderScale = scaleToBeWithin;
                if ( isEitherTooBig )
                {
                    board.EffectiveDisplayPixelWidth = Mathf.RoundToInt( board.BaseDisplayPixelWidth * scaleToBeWithin );
                    board.EffectiveDisplayPixelHeight = Mathf.RoundToInt( board.BaseDisplayPixelHeight * scaleToBeWithin );
                }
                else
                {
                    board.EffectiveDisplayPixelWidth = board.BaseDisplayPixelWidth;
                    board.EffectiveDisplayPixelHeight = board.BaseDisplayPixelHeight;
                }
            }

            // A visible level text display can push the boards further down, to its height plus 6
            // px above and below, if that exceeds the offset worked out so far.
            if ( LevelTextDisplay.Instance.IsVisible )
            {
                int positionBuffer = Mathf.RoundToInt( LevelTextDisplay.Instance.Bounds.height ) + 6 + 6;

                if ( positionBuffer > verticalOffsetForBoards )
                    verticalOffsetForBoards = positionBuffer;
            }

            // A single board is centred in the full effective width, then pulled left so its right
            // edge stays 240 px clear of the right side. Example: a 900 px board in 1280 px is
            // centred at X 190; its right edge 1090 exceeds 1040, so X becomes 140.
            if ( Game.Instance.GameBoards.Count == 1 )
            {
                //keep centered; ignore soft buffer
                GameBoard board = Game.Instance.GameBoards[0];
                board.LocationX = ( this.EffectiveWidth - board.EffectiveDisplayPixelWidth ) / 2;
                board.LocationY = verticalOffsetForBoards;

                //make sure it doesn't escape the effective width
                int maxWidth = this.EffectiveWidth - rightSideWidth - edgeSoftBufferOnEachSide;
                if ( board.LocationX + board.EffectiveDisplayPixelWidth > maxWidth )
                    board.LocationX = maxWidth - board.EffectiveDisplayPixelWidth;
                if ( board.LocationX < 0 )
                    board.LocationX = 0;
            }
            else
            {
                // Multiple boards advance by a whole slot each, so board i sits at i * slot plus
                // the halved leftover space, and all share the same top.
                int curX = 0;

                foreach ( GameBoard board in Game.Instance.GameBoards )
                {
                    board.LocationX = curX + horizontalOffsetForBoards;
                    board.LocationY = verticalOffsetForBoards;
                    curX += fullNoBufferNoEdgeEach;
                }
            }

            GameBoard secKeyboard = InputHandling.Instance.BoardSecondaryKeyboard;
            GameBoard thirdKeyboard = InputHandling.Instance.BoardTertiaryKeyboard;

            // Each board is drawn with the renderer's base set to its location and its own render
            // scale, so the draw calls below use board-relative coordinates.
            for ( int iBoard = 0; iBoard < Game.Instance.GameBoards.Count; iBoard++ )
            {
                GameBoard board = Game.Instance.GameBoards[iBoard];
                // HasRendered lets UpdateGUI know this board has real layout values before it
                // draws HUD text from them.
                board.HasRendered = true;
                this.renderer.UseRenderScale = board.UseRenderScale;
                this.renderer.RenderScale = board.RenderScale;
                renderer.BaseX = board.LocationX;
                renderer.BaseY = board.LocationY;

                // Tiles are drawn in two passes, first with false and then with true, so every
                // tile's first pass is issued before any tile's second pass.
                foreach ( GameBoardTile tile in board.Tiles )
                {
                    tile.Render( renderer, false );
                }
                foreach ( GameBoardTile tile in board.Tiles )
                {
                    tile.Render( renderer, true );
                }

                //when a message is shown instead of the board, skip the normal rendering stuff
                if ( board.DisplayMessageInsteadOfBoard == string.Empty )
                {
                    // Blocks flagged IsDrawnAfterAllOtherBlocks are skipped here and issued in the
                    // second pair of passes, after every other block's body and overlay.
                    foreach ( Block block in board.Blocks )
                        if ( !( block.SpecialData != null && block.SpecialData.IsDrawnAfterAllOtherBlocks ) )
                            block.Render( renderer );
                    foreach ( Block block in board.Blocks )
                        if ( !( block.SpecialData != null && block.SpecialData.IsDrawnAfterAllOtherBlocks ) )
                            block.RenderOverlay( renderer );

                    foreach ( Block block in board.Blocks )
                        if ( block.SpecialData != null && block.SpecialData.IsDrawnAfterAllOtherBlocks )
                            block.Render( renderer );
                    foreach ( Block block in board.Blocks )
                        if ( block.SpecialData != null && block.SpecialData.IsDrawnAfterAllOtherBlocks )
                            block.RenderOverlay( renderer );

                    // Tile overlays, explosions, trails, streams, score texts, combo texts and win
                    // effects follow in this fixed issue order after all blocks.
                    foreach ( GameBoardTile tile in board.Tiles )
                        tile.RenderOverlay( renderer );

                    foreach ( BoardStreamExplosion explosion in board.StreamExplosions )
                        explosion.Render( renderer );

                    foreach ( BoardStreamTrail trail in board.StreamTrails )
                        trail.Render( renderer );

                    foreach ( BoardStream stream in board.Streams )
                        stream.Render( renderer );

                    foreach ( BoardScoreText text in board.ScoreTexts )
                        text.Render( renderer );

                    foreach ( BoardComboText text in board.ComboTexts )
                        text.Render( renderer );

                    foreach ( BoardWinEffect effect in board.WinEffects )
                        effect.Render( renderer );
                }

                // The secondary cursor is shown when it is active or when more than one local
                // player is set, but only on the board owned by the secondary keyboard.
                if ( InputHandling.Instance.SecondaryCursorIsActive || Game.Instance.NumberLocalPlayers > 1 )
                {
                    if ( secKeyboard == board )
                    {
                        // Column and row become the pixel centre of that cell. Example: if
                        // BlockSizeDisp is 32 with half 16, column 2 maps to 2 * 32 + 16 = 80.
                        int cursorX = InputHandling.Instance.SecondaryCursorColumn * Configuration.BlockSizeDisp + Configuration.BlockHalfSizeDisp;
                        int cursorY = InputHandling.Instance.SecondaryCursorRow * Configuration.BlockSizeDisp + Configuration.BlockHalfSizeDisp;

                        this.renderer.DrawImageFromCenterPossiblyScaledFromBase( this.imgSecondaryCursor.CurrentImage, cursorX, cursorY, Color.white, ShaderType.Normal );
                    }
                }

                // The tertiary cursor reuses the secondary cursor image on the tertiary keyboard's
                // board.
                if ( InputHandling.Instance.TertiaryCursorIsActive )
                {
                    if ( thirdKeyboard == board )
                    {
                        int cursorX = InputHandling.Instance.TertiaryCursorColumn * Configuration.BlockSizeDisp + Configuration.BlockHalfSizeDisp;
                        int cursorY = InputHandling.Instance.TertiaryCursorRow * Configuration.BlockSizeDisp + Configuration.BlockHalfSizeDisp;

                        this.renderer.DrawImageFromCenterPossiblyScaledFromBase( this.imgSecondaryCursor.CurrentImage, cursorX, cursorY, Color.white, ShaderType.Normal );
                    }
                }

                //now to the right somewhat, we will display the fast forward button
                renderer.UseRenderScale = false;
                int rightSideX = board.LocationX + board.EffectiveDisplayPixelWidth + 4;
                int curY = board.LocationY + 64;

                if ( (this.btnClaimVictoryArray != null) && ( iBoard < this.btnClaimVictoryArray.Length ) && ( this.btnClaimVictoryArray[iBoard] != null ) && ( this.btnClaimVictoryArray[iBoard].IsVisible ) )
                    curY += 32;
                if ( (this.btnAdmitDefeatArray != null) && ( iBoard < this.btnAdmitDefeatArray.Length ) && ( this.btnAdmitDefeatArray[iBoard] != null ) && ( this.btnAdmitDefeatArray[iBoard].IsVisible ) )
                    curY += 32;
            }

            // Mouse cursor art is drawn only while the game runs and the mouse controls a board;
            // the position is the raw full-screen cursor point.
            if ( Game.Instance.RunStatus == RunStatus.Running )
                if ( InputHandling.Instance.BoardMouse != null )
                {
                    // While the clear-streams key bind is held, the arrow image is shown without
                    // rotation, pulsing with CursorReadyScale.
                    if ( InputHandling.Instance.ActiveKeyBinds[(int)KeyBindType.ClearStreams] == true )
                    {
                        renderer.DrawImageScaledFromCenter( this.imgCursorArrow, InputHandling.Instance.CursorZenmevelPointFullRaw.X, InputHandling.Instance.CursorZenmevelPointFullRaw.Y, Color.white, ShaderType.Additive, 0f, CursorReadyScale, false, false, true );
                    }
                    else if ( InputHandling.Instance.BoardMouse.Streams.Count == 0 ||
                        InputHandling.Instance.BoardMouse.GameStyles.Contains( GameStyle.Frenzy ) )
                    {
                        // Otherwise the animated ready cursor appears only when the mouse board
                        // has no streams or is in Frenzy style, spun by CircleRotation; in all
                        // other cases no cursor art is drawn.
                        this.imgCursorReady.SetAnimation();
                        renderer.DrawImageScaledFromCenter( this.imgCursorReady.CurrentImage, InputHandling.Instance.CursorZenmevelPointFullRaw.X, InputHandling.Instance.CursorZenmevelPointFullRaw.Y, Color.white, ShaderType.Additive, CircleRotation, CursorReadyScale, false, false, true, true );
                    }
                }
        }

        //the borders are always present, even if the between-board area is not
        float xBorderOffset = ( this.ActualWidth - this.EffectiveWidth ) / 2f;
        // Border thickness grows with the leftover margin so the lines cover the letterbox area
        // outside the effective region.
        if ( xBorderOffset < 0 )
            xBorderOffset = 0;

        float yBorderOffset = ( this.ActualHeight - this.EffectiveHeight ) / 2f;
        if ( yBorderOffset < 0 )
            yBorderOffset = 0;

        //a rectangle for the normal display area top and bottom borders; should be drawn after the streams
        renderer.DrawLineVertical( 0, -1, this.ActualHeight + 1, 1f + xBorderOffset, this.DebugOutputOn ? ColorMath.DarkRed : ColorMath.AlmostBlack );
        // Example: ActualWidth 1920 gives xBorderOffset 320, so a half width of 321 at x = 0 spans
        // the whole left margin and the line at x = 1920 spans the right one. DebugOutputOn paints
        // these edges dark red so the virtual area border shows.
        renderer.DrawLineHorizontal( -1, this.ActualWidth + 1, 0, 1f + yBorderOffset, this.DebugOutputOn ? ColorMath.DarkRed : ColorMath.AlmostBlack );
        renderer.DrawLineVertical( this.ActualWidth, -1, this.ActualHeight + 1, 1f + xBorderOffset, this.DebugOutputOn ? ColorMath.DarkRed : ColorMath.AlmostBlack );
        renderer.DrawLineHorizontal( -1, this.ActualWidth + 1, this.ActualHeight, 1f + yBorderOffset, this.DebugOutputOn ? ColorMath.DarkRed : ColorMath.AlmostBlack );

        // While the I-want-more popup is visible, one vertical line at mid-screen with a half
        // width equal to the full width covers the entire window in near-black.
        if ( IWantMorePopup.Instance.IsVisible )
        {
            renderer.DrawLineVertical( this.ActualWidth / 2, -1, this.ActualHeight + 1, this.ActualWidth, ColorMath.AlmostBlack );
        }

        // Sorting the delayed draw queue is the last step, after every draw call for the frame has
        // been issued.
        DelayedRenderer.SortToOptimize();
    }

    /// <summary>
    /// Draws the title menu theme and the logo only if both are loaded. The logo sits 200 px in
    /// from the right and 180 px up from the bottom of the effective size. The colour and shader
    /// parameters are not used.
    /// </summary>
    public void DrawTitleMenuScreen( Color C, ShaderType ShaderType )
    {
        if ( GameTheme.TitleMenu == null )
            return;

        if ( ZenmevelLogo == null )
            return;

        GameTheme.TitleMenu.Render( renderer );

        renderer.DrawImage( this.ZenmevelLogo, this.EffectiveWidth - 200, this.EffectiveHeight - 180, ShaderType.Normal, 0f, false );
    }

    /// <summary>
    /// Clears the held state of every board-side button so a press from the previous board does not
    /// carry over. Arrays that UpdateGUI has not created yet are null and are skipped.
    /// </summary>
    public void ResetHUDButtonStatesForNewBoard()
    {
        if ( this.btnFastForwards != null )
        {
            foreach ( ZenmevelCustomButton btn in this.btnFastForwards )
                btn.IsMouseDown = false;
        }

        if ( this.btnUltraFastForwards != null )
        {
            foreach ( ZenmevelCustomButton btn in this.btnUltraFastForwards )
                btn.IsMouseDown = false;
        }

        if ( this.btnClaimVictoryArray != null )
        {
            foreach ( ZenmevelCustomButton btn in this.btnClaimVictoryArray )
                btn.IsMouseDown = false;
        }

        if ( this.btnAdmitDefeatArray != null )
        {
            foreach ( ZenmevelCustomButton btn in this.btnAdmitDefeatArray )
                btn.IsMouseDown = false;
        }
    }

    /// <summary>
    /// Rebuilds the HUD and floating controls for one frame. The menu flag comes first because
    /// nearly every visibility rule below depends on it. With a full update and a current board
    /// that has been rendered, it stacks text top-down by advancing topLeftY and then sizes the
    /// level objective panel. After that it always updates the per-board buttons, the right and
    /// top-right button stacks, the bottom-left menu buttons and the local messages. Buttons are
    /// created on first use and added to ZenmevelGUIManager's floating controls.
    /// </summary>
    public void UpdateGUI( bool IsFullUpdate )
    {
        // IsMenuShowing is recomputed from scratch each call, so it stays true only while the
        // forcing flag or some visible window keeps it true; UpdateDisplay and the rest of this
        // method read the resulting value.
        Game.Instance.IsMenuShowing = Game.Instance.ShowMenuRegardlessOfWindowState;

        if ( !Game.Instance.IsMenuShowing )
        {
            foreach ( AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows )
            {
                if ( !window.IsVisible )
                    continue;

                // Any visible interrupt window, or any visible main-menu window that is not
                // palette-style, counts as the menu showing.
                if ( window.IsInterruptWindow )
                    Game.Instance.IsMenuShowing = true;
                if ( !window.IsPaletteStyleWindow && window.CountsAsMainMenuWindow )
                    Game.Instance.IsMenuShowing = true;
            }
        }

        //Only perform this if they are forced to be full updates
        //Also only perform the updates to values in the upper left putsies hud if there are boards rendering ( so we don't mistakenly wipe them if the
        //board hasn't drawn in time to draw stuff.
        if ( IsFullUpdate )
        {

            //This is all the stuff for the upper left
            //This all assumes that there is 1 player making the call at the moment.
            int topLeftY;
            //If gameboards are attached to the left of this, we push it out to the right instead
            if ( Game.Instance.CurrentGameBoard != null && Game.Instance.GameBoards.Count == 1 && Game.Instance.RunStatus == RunStatus.Running )
                topLeftY = Game.Instance.CurrentGameBoard.LocationY;
            else
                topLeftY = 38;
            // Label lines are followed by a 2 px pull-up so the value sits tight under its label,
            // and value lines by an 18 px gap before the next group.
            int textYSpacer = 18;
            int adjustedTextYSpacer = textYSpacer;
            if ( renderer.UseRenderScale )
                adjustedTextYSpacer = (int)(adjustedTextYSpacer * renderer.RenderScale);

            int verticalTightSpacerForLabels = 2;

            //we want to just use the first board to drive how all the boards display their level info in the UI, at least by default for right now
            //also, relying on the renderer's stuff to be set as expected, currently
            if ( Game.Instance.CurrentGameBoard != null &&
                Game.Instance.CurrentGameBoard.HasRendered )
            {
                //first, draw a copy of some things on the board itself
                if ( !Game.Instance.IsMenuShowing )
                {
                    // Board messages are drawn with each board's base and scale set on the
                    // renderer, and scaling is switched off after each board so the HUD text below
                    // is drawn unscaled.
                    foreach ( GameBoard board in Game.Instance.GameBoards )
                    {
                        renderer.UseRenderScale = board.UseRenderScale;
                        renderer.RenderScale = board.RenderScale;
                        renderer.BaseX = board.LocationX;
                        renderer.BaseY = board.LocationY;
                        // A board showing a message instead of its contents gets that message
                        // centred on its scaled size; otherwise block overlay GUI and an optional
                        // top-of-board message are drawn.
                        if ( board.DisplayMessageInsteadOfBoard != string.Empty )
                        {
                            ZenmevelSize size = renderer.MeasureGUIText( board.DisplayMessageInsteadOfBoard, FontType.BlackNormal, 1 );
                            renderer.DrawGUITextBorderedPossiblyScaledFromBase( board.DisplayMessageInsteadOfBoard,
                                this.EffectiveLeft + (board.EffectiveDisplayPixelWidth - size.Width)/2,
                                this.EffectiveTop + ( board.EffectiveDisplayPixelHeight - size.Height ) / 2, 1000, 1000,
                                ColorMath.AlmostWhite, ColorMath.AlmostBlack, FontType.BlackNormal, true );
                        }
                        else
                        {
                            foreach ( Block block in board.Blocks )
                                block.RenderOverlayGUI( renderer, false );

                            if ( board.DisplayMessageAtTopOfBoard != string.Empty )
                            {
                                ZenmevelSize size = renderer.MeasureGUIText( board.DisplayMessageAtTopOfBoard, FontType.BlackNormal, 1 );
                                renderer.DrawGUITextBorderedPossiblyScaledFromBase( board.DisplayMessageAtTopOfBoard,
                                    this.EffectiveLeft + (board.EffectiveDisplayPixelWidth - size.Width)/2,
                                    this.EffectiveTop, 1000, 1000,
                                    ColorMath.AlmostWhite, ColorMath.AlmostBlack, FontType.BlackNormal, true );
                            }
                        }
                        renderer.UseRenderScale = false;
                    }
                }

                // When only a file name is present it is copied into DisplayName; nothing is drawn
                // this frame, and the name shows from the next call on.
                if ( Game.Instance.CurrentGameBoard.DisplayName != string.Empty )
                {
                    RenderGUIHUDTextLine( Game.Instance.CurrentGameBoard.DisplayName, FontType.BlackSmall, ColorMath.LightYellow, ColorMath.DarkKhaki, ref topLeftY );
                    topLeftY += textYSpacer;
                }
                else if ( Game.Instance.CurrentGameBoard.FileName != string.Empty )
                {
                    Game.Instance.CurrentGameBoard.DisplayName = Game.Instance.CurrentGameBoard.FileName;
                }

                if ( Game.Instance.CurrentGameBoard.AuthorName != string.Empty )
                {
                    RenderGUIHUDTextLine( Language.LevelBy + Game.Instance.CurrentGameBoard.AuthorName, FontType.BlackSmall, ColorMath.LightYellow, ColorMath.DarkKhaki, ref topLeftY );
                    topLeftY += textYSpacer;
                }

                if ( Game.Instance.RunStatus == RunStatus.Running || Game.Instance.RunStatus == RunStatus.Paused )
                {
                    string str = string.Empty;
                    bool IsTimeLimitClose = false;
                    // With a time limit the clock counts down, clamped at 0; otherwise it shows
                    // elapsed GameSecond. Remaining times from 1 to 30 seconds mark the limit as
                    // close.
                    if ( Game.Instance.CurrentGameBoard.TimeLimit > 0 )
                    {
                        int timeRemaining = ( Game.Instance.CurrentGameBoard.TimeLimit - Game.Instance.CurrentGameBoard.GameSecond );
                        if ( timeRemaining < 0 )
                            timeRemaining = 0;

                        if ( timeRemaining <= 30 && timeRemaining > 0 )
                            IsTimeLimitClose = true;

                        TimeSpan timeSpan = new TimeSpan( 0, 0, timeRemaining );
                        str = timeSpan.ToString();
                    }
                    else
                    {
                        TimeSpan timeSpan = new TimeSpan( 0, 0, Game.Instance.CurrentGameBoard.GameSecond );
                        str = timeSpan.ToString();
                    }

                    // TimeSpan prints hh:mm:ss, so a zero hour field is removed. Example: 95
                    // seconds becomes 00:01:35 and then 01:35, while 3725 seconds stays 01:02:05.
                    if ( str.StartsWith( "00:" ) )
                        str = str.Substring( 3 );

                    // The true-or-false argument picks the skip-render overload, so during a close
                    // limit both lines disappear while IsFlashing is false yet still advance
                    // topLeftY, keeping the layout steady.
                    RenderGUIHUDTextLine( Game.Instance.CurrentGameBoard.TimeLimit > 0 ? Language.TimeRemaining : Language.TimeElapsed, FontType.BlackSmall, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY,
                            ( IsTimeLimitClose && !this.IsFlashing ) );
                    topLeftY -= verticalTightSpacerForLabels;
                    RenderGUIHUDTextLine( str, FontType.BlackNormal, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY,
                            ( IsTimeLimitClose && !this.IsFlashing ) );
                    topLeftY += textYSpacer;
                }
                // A single board shows one score block; with several boards, the first is labelled
                // with Score1 and every later board with Score2.
                if ( Game.Instance.GameBoards.Count == 1 )
                {
                    RenderGUIHUDTextLine( Language.Score + ( Game.Instance.CurrentGameBoard.HandicapPercent != 0 ? " " + Game.Instance.CurrentGameBoard.HandicapPercent + "%" : String.Empty ), FontType.BlackSmall, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                    topLeftY -= verticalTightSpacerForLabels;
                    long score = Game.Instance.CurrentGameBoard.BoardScore;
                    // The custom format 0,000 pads to at least four digits with group separators.
                    // Example: 42 prints as 0,042 and 1234567 as 1,234,567. A non-zero handicap
                    // adds a space, the percentage and a % sign to the label.
                    RenderGUIHUDTextLine( score.ToString( "0,000" ), FontType.BlackNormal, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                    topLeftY += textYSpacer;
                }
                else
                {
                    bool IsFirstBoard = true;
                    foreach ( GameBoard board in Game.Instance.GameBoards )
                    {
                        RenderGUIHUDTextLine( ( IsFirstBoard ? Language.Score1 : Language.Score2 ) + ( board.HandicapPercent != 0 ? " " + board.HandicapPercent + "%" : String.Empty ), FontType.BlackSmall, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                        topLeftY -= verticalTightSpacerForLabels;
                        long score = board.BoardScore;
                        RenderGUIHUDTextLine( score.ToString( "0,000" ), FontType.BlackNormal, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                        topLeftY += textYSpacer;
                        IsFirstBoard = false;
                    }
                }

                if ( Game.Instance.RunStatus == RunStatus.Running || Game.Instance.RunStatus == RunStatus.Paused )
                {
                    bool IsFirst = true;
                    // The moves label appears only when the current board has a move limit, but
                    // every board then gets a line: remaining moves where a limit exists, the
                    // elapsed-moves text plus the count where it does not.
                    if ( Game.Instance.CurrentGameBoard.MoveLimit > 0 )
                    {
                        RenderGUIHUDTextLine( Language.MovesRemaining, FontType.BlackSmall, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                        topLeftY -= verticalTightSpacerForLabels;
                    }
                    foreach ( GameBoard board in Game.Instance.GameBoards )
                    {
                        if ( board.MoveLimit > 0 )
                        {
                            // Example: a limit of 20 with 7 moves made shows 13; #,##0 prints 1234
                            // as 1,234 and never pads small numbers.
                            int movesRemaining = (board.MoveLimit - board.NumberOfMoves);

                            RenderGUIHUDTextLineForBoard( IsFirst, movesRemaining.ToString( "#,##0" ), FontType.BlackNormal, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                        }
                        else
                        {
                            RenderGUIHUDTextLineForBoard( IsFirst, Language.MovesElapsed + board.NumberOfMoves.ToString( "#,##0" ), FontType.BlackSmall, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                        }
                        topLeftY += textYSpacer;
                        IsFirst = false;
                    }

                    // Stream credit and speed-up lines appear only if the current board has that
                    // style, then list every board with a per-board prefix.
                    if ( Game.Instance.CurrentGameBoard.GameStyles.Contains( GameStyle.LimitedStreams ) )
                    {
                        IsFirst = true;

                        RenderGUIHUDTextLine( Language.StreamCredits, FontType.BlackSmall, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                        topLeftY -= verticalTightSpacerForLabels;

                        foreach ( GameBoard board in Game.Instance.GameBoards )
                        {
                            RenderGUIHUDTextLineForBoard( IsFirst, board.StreamCredits.ToString( "#,##0" ), FontType.BlackNormal, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                            topLeftY += textYSpacer;
                            IsFirst = false;
                        }
                    }

                    if ( Game.Instance.CurrentGameBoard.GameStyles.Contains( GameStyle.SpeedUp ) )
                    {
                        IsFirst = true;

                        RenderGUIHUDTextLine( Language.SpeedIncrease, FontType.BlackSmall, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                        topLeftY -= verticalTightSpacerForLabels;

                        foreach ( GameBoard board in Game.Instance.GameBoards )
                        {
                            RenderGUIHUDTextLineForBoard( IsFirst, "+" + board.BlockFallSpeedIncrease.ToString(), FontType.BlackNormal, ColorMath.RoyalBlue, ColorMath.AlmostWhite, ref topLeftY );
                            topLeftY += textYSpacer;
                            IsFirst = false;
                        }
                    }
                }

                if ( Game.Instance.GetIsOverallGameOver( false ) )
                {
                    // The outcome line picks win, tutorial-friendly loss or loss text together
                    // with matching inner and outer colours, all from the current board.
                    RenderGUIHUDTextLine( Game.Instance.CurrentGameBoard.IsVictory ? Language.Win : ( Game.Instance.CurrentGameBoard.HasTutorialFriendlyLoss ) ? Language.TutorialFriendlyLose : Language.Lose, FontType.BlackNormal, Game.Instance.CurrentGameBoard.IsVictory ? ColorMath.SuccessGreenInner : ( Game.Instance.CurrentGameBoard.HasTutorialFriendlyLoss ) ? ColorMath.MatchCompleteYellowInner : ColorMath.FailureRedInner, Game.Instance.CurrentGameBoard.IsVictory ? ColorMath.SuccessGreenOuter : ( Game.Instance.CurrentGameBoard.HasTutorialFriendlyLoss ) ? ColorMath.MatchCompleteYellowOuter : ColorMath.FailureRedOuter, ref topLeftY );
                    topLeftY += 10;
                }
                else
                {
                    if ( Game.Instance.RunStatus == RunStatus.Paused )
                    {
                        RenderGUIHUDTextLine( Language.Paused, FontType.BlackNormal, ColorMath.DarkOrange, ColorMath.AlmostWhite, ref topLeftY );
                        topLeftY += textYSpacer;
                    }
                }

                //** GAME STYLES **//
                if ( this.btnGameStyles == null )
                {
                    // One hidden button is created per GameStyle value, up to GameStyle.Length,
                    // and reused every frame; only buttons for the current board's styles are
                    // shown.
                    this.btnGameStyles = new List<ZenmevelCustomButton>();
                    for ( int iStyle = 0; iStyle < (int)GameStyle.Length; iStyle++ )
                    {
                        ZenmevelCustomButton btn = new ZenmevelCustomButton();
                        btn.childBounds = new Rect( 0, 0, 32, 32 );
                        btn.IsVisible = false;
                        // The loop index is copied so each tooltip delegate keeps its own index
                        // instead of sharing the loop variable.
                        int indexForDelegate = iStyle;
                        btn.SetMouseoverDelegate( delegate()
                        {
                            // The tooltip reads the style at that index from whatever board is
                            // current when hovered, and returns quietly when that index is out of
                            // range.
                            if ( Game.Instance.CurrentGameBoard == null || Game.Instance.CurrentGameBoard.GameStyles.Count <= indexForDelegate )
                                return;

                            GameStyleData def = GameStyleData.Dictionary[Game.Instance.CurrentGameBoard.GameStyles[indexForDelegate]];
                            ZenmevelGUIManager.Instance.AddToolTipLine( Language.Current.GetValue( "GS_" + def.Type + "_ToolTip" ) );
                        } );
                        this.btnGameStyles.Add( btn );
                        ZenmevelGUIManager.Instance.FloatingControls.Add( btn );
                    }
                }

                // Every style button is hidden first, so buttons for styles the board no longer
                // has do not linger.
                foreach ( ZenmevelCustomButton btn in this.btnGameStyles )
                    btn.IsVisible = false;

                int curGameStyleX = 0;
                int largestInRow = 0;
                // Icons are laid out three per row. In the right-aligned case each sits one icon
                // width plus 2 further left. Example: with EffectiveWidth 1280 and 32 px icons,
                // columns land at X 1236, 1202 and 1168. In the single-board case they step right
                // from 50 px past the board.
                for ( int i = 0; i < Game.Instance.CurrentGameBoard.GameStyles.Count; i++ )
                {
                    GameStyle gs = Game.Instance.CurrentGameBoard.GameStyles[i];
                    GameStyleData def = GameStyleData.Dictionary[gs];
                    ZenmevelCustomButton btn = this.btnGameStyles[i];
                    if ( def.Image != null && def.Image.Texture != null )
                    {
                        // largestInRow holds the height plus 15 of the most recent style with an
                        // image, not a true maximum, and is what the final row contributes to
                        // topLeftY.
                        largestInRow = def.Image.Height + 15;
                        btn.Image = def.Image;

                        btn.childBounds = new Rect( this.GetGUIHUDXOffset( ( btn.Image.Width + 2 ) * ( curGameStyleX + 1 ), (btn.Image.Width + 2) * curGameStyleX ), topLeftY, btn.Image.Width, btn.Image.Height );
                        btn.IsVisible = true;
                    }

                    curGameStyleX++;
                    // A row wraps only after three icons and only if more styles follow, so a full
                    // last row does not open an empty one.
                    if ( curGameStyleX >= 3 )
                        if ( i + 1 < Game.Instance.CurrentGameBoard.GameStyles.Count )
                        {
                            curGameStyleX = 0; //wrap to next line
                            topLeftY += ( def.Image != null ? def.Image.Height : largestInRow - 15 ) + 2; // an image-less style takes the row's image height
                        }
                }
                topLeftY += largestInRow;

                // The objective panel is pinned beside a single running board; otherwise its X is
                // set further down, once its width is known.
                bool isAlignedToSingleBoard = this.GetIsAlignedToSingleBoard();
                if ( isAlignedToSingleBoard )
                    LevelObjectiveDisplay.Instance.SetX( this.EffectiveLeft + GetGUIHUDXOffset( 0, 0 ) + 6 );
                LevelObjectiveDisplay.Instance.SetY( this.EffectiveTop + topLeftY + 6 );

                // Vertical room runs from the panel's top to the bottom of the effective area,
                // minus the completion-stats button height, and is capped at 5 px above the top of
                // the completion-stats and next-level buttons when they are visible.
                int maxY = this.EffectiveTop + this.EffectiveHeight - Mathf.FloorToInt( LevelObjectiveDisplay.Instance.Bounds.y );
                if ( this.btnViewCompletionStats != null && this.btnViewCompletionStats.IsVisible )
                    maxY -= Mathf.CeilToInt( this.btnViewCompletionStats.childBounds.height );
                if ( this.btnViewCompletionStats != null && this.btnViewCompletionStats.IsVisible )
                {
                    int thisOneY = Mathf.FloorToInt( ( this.EffectiveTop + this.btnViewCompletionStats.childBounds.y - 5 ) - LevelObjectiveDisplay.Instance.Bounds.y );
                    if ( thisOneY < maxY )
                        maxY = thisOneY;
                }
                if ( this.btnNextLevel != null && this.btnNextLevel.IsVisible )
                {
                    int thisOneY = Mathf.FloorToInt( ( this.EffectiveTop + this.btnNextLevel.childBounds.y - 5 ) - LevelObjectiveDisplay.Instance.Bounds.y );
                    if ( thisOneY < maxY )
                        maxY = thisOneY;
                }
                // Height choice: content taller than the room is clamped to the room less 6 px per
                // side; content under 20 px is raised to 20; otherwise the content height is used
                // and the flag records that case.
                bool isResizingVertically = false;
                if ( LevelObjectiveDisplay.Instance.LastMaxYTotal > maxY )
                {
                    LevelObjectiveDisplay.Instance.SetHeight( maxY - 6 - 6 );
                    //since we are resizing vertically, we need to recalculate our width needs
                    //because we are breaking more words into broken words...one recalc will
                    //solve for this, assuming it does not actually cause the height to grow.
                    //if it causes the width to grow, we're stopping permanently
                }
                else if ( LevelObjectiveDisplay.Instance.LastMaxYTotal < 20 )
                {
                    LevelObjectiveDisplay.Instance.SetHeight( 20 );
                }
                else
                {
                    isResizingVertically = true; //lets us know we are more wider now than we'd otherwise be
                    LevelObjectiveDisplay.Instance.SetHeight( LevelObjectiveDisplay.Instance.LastMaxYTotal );
                }

                bool isResizingHorizontally = false;
                // Width room is from the panel's left to the right edge when pinned to one board,
                // or the space right of the rightmost board, with at least 200 px.
                int maxX = 0;
                if ( isAlignedToSingleBoard )
                {
                    maxX = (this.EffectiveLeft + this.EffectiveWidth) - Mathf.FloorToInt( LevelObjectiveDisplay.Instance.Bounds.x );
                }
                else
                {
                    int maxBoardX = 0;
                    foreach ( GameBoard gb in Game.Instance.GameBoards )
                    {
                        if ( gb.LocationX + gb.EffectiveDisplayPixelWidth > maxBoardX )
                            maxBoardX = gb.LocationX + gb.EffectiveDisplayPixelWidth;
                    }
                    maxX = (this.EffectiveLeft + this.EffectiveWidth) - maxBoardX;
                    if ( maxX < 200 )
                        maxX = 200;
                }

                // Width follows the same pattern as height: clamp to the room less 12, raise to at
                // least 50, or use the content width and set the flag.
                if ( LevelObjectiveDisplay.Instance.LastMaxXTotal > maxX )
                {
                    LevelObjectiveDisplay.Instance.SetWidth( maxX - 6 - 6 );
                }
                else if ( LevelObjectiveDisplay.Instance.LastMaxXTotal < 50 )
                {
                    LevelObjectiveDisplay.Instance.SetWidth( 50 );
                }
                else
                {
                    isResizingHorizontally = true; //lets us know we are more wider now than we'd otherwise be
                    LevelObjectiveDisplay.Instance.SetWidth( LevelObjectiveDisplay.Instance.LastMaxXTotal );
                }

                // Each dimension whose flag was set is then shrunk by 20 px from the panel's
                // current bounds.
                if ( isResizingVertically && isResizingHorizontally )
                {
                    //if we're out of bounds on both, shrink again
                    LevelObjectiveDisplay.Instance.SetWidth( Mathf.CeilToInt( LevelObjectiveDisplay.Instance.Bounds.width ) - 20 );
                    LevelObjectiveDisplay.Instance.SetHeight( Mathf.CeilToInt( LevelObjectiveDisplay.Instance.Bounds.height ) - 20 );
                }
                else if ( isResizingVertically )
                {
                    LevelObjectiveDisplay.Instance.SetHeight( Mathf.CeilToInt( LevelObjectiveDisplay.Instance.Bounds.height ) - 20 );
                }
                else if ( isResizingHorizontally )
                {
                    LevelObjectiveDisplay.Instance.SetWidth( Mathf.CeilToInt( LevelObjectiveDisplay.Instance.Bounds.width ) - 20 );
                }

                // For the unpinned layout the panel is right-aligned using its final width, 6 px
                // inside the HUD edge.
                if ( !isAlignedToSingleBoard )
                    LevelObjectiveDisplay.Instance.SetX( this.EffectiveLeft + GetGUIHUDXOffset( Mathf.CeilToInt( LevelObjectiveDisplay.Instance.Bounds.width ), 0 ) + 6 );

                topLeftY += Mathf.CeilToInt( LevelObjectiveDisplay.Instance.Bounds.height );
            }
        }

        //Fast button
        //Need to get the state from the board  This assumes only one player, for now.
        bool isModalPopupBlockingOtherInput = ZenmevelGUIManager.Instance.GetIsPopupBlockingOtherInput();
        // Button images are loaded from these paths on first use and cached in the fields.
        if ( this.imgFastForwardOff == null )
            this.imgFastForwardOff = Game.Instance.GetGameImage( "Buttons/FastForwardOff" );
        if ( this.imgFastForwardOn == null )
            this.imgFastForwardOn = Game.Instance.GetGameImage( "Buttons/FastForwardOn" );
        if ( this.imgUltraFastForwardOff == null )
            this.imgUltraFastForwardOff = Game.Instance.GetGameImage( "Buttons/UltraFastForwardOff" );
        if ( this.imgUltraFastForwardOn == null )
            this.imgUltraFastForwardOn = Game.Instance.GetGameImage( "Buttons/UltraFastForwardOn" );
        if ( this.imgClaimVictoryOff == null )
            this.imgClaimVictoryOff = Game.Instance.GetGameImage( "Buttons/ClaimVictoryOff" );
        if ( this.imgAdmitDefeatOff == null )
            this.imgAdmitDefeatOff = Game.Instance.GetGameImage( "Buttons/GiveUpOff" );

        // Each board-side button kind is an array of two, indexed by board, so only the first two
        // boards get these controls. Fast-forward buttons are repeat buttons and stay held while
        // pressed.
        if ( this.btnFastForwards == null )
        {
            this.btnFastForwards = new ZenmevelCustomButton[2];
            for ( int i = 0; i < this.btnFastForwards.Length; i++ )
            {
                this.btnFastForwards[i] = new ZenmevelCustomButton();
                this.btnFastForwards[i].childBounds = new Rect( 0, 0, 32, 32 );
                this.btnFastForwards[i].IsRepeatButton = true;
                this.btnFastForwards[i].Image = this.imgFastForwardOff;
                this.btnFastForwards[i].IsVisible = false;

                ZenmevelGUIManager.Instance.FloatingControls.Add( this.btnFastForwards[i] );
            }
        }

        if ( this.btnUltraFastForwards == null )
        {
            this.btnUltraFastForwards = new ZenmevelCustomButton[2];
            for ( int i = 0; i < this.btnUltraFastForwards.Length; i++ )
            {
                this.btnUltraFastForwards[i] = new ZenmevelCustomButton();
                this.btnUltraFastForwards[i].childBounds = new Rect( 0, 0, 32, 32 );
                this.btnUltraFastForwards[i].IsRepeatButton = true;
                this.btnUltraFastForwards[i].Image = this.imgUltraFastForwardOff;
                this.btnUltraFastForwards[i].IsVisible = false;

                ZenmevelGUIManager.Instance.FloatingControls.Add( this.btnUltraFastForwards[i] );
            }
        }

        if ( this.btnClaimVictoryArray == null )
        {
            this.btnClaimVictoryArray = new ZenmevelCustomButton[2];
            for ( int i = 0; i < this.btnClaimVictoryArray.Length; i++ )
            {
                this.btnClaimVictoryArray[i] = new ZenmevelCustomButton();
                this.btnClaimVictoryArray[i].childBounds = new Rect( 0, 0, 32, 32 );
                this.btnClaimVictoryArray[i].Image = this.imgClaimVictoryOff;
                this.btnClaimVictoryArray[i].IsVisible = false;

                ZenmevelGUIManager.Instance.FloatingControls.Add( this.btnClaimVictoryArray[i] );
            }
        }

        if ( this.btnAdmitDefeatArray == null )
        {
            this.btnAdmitDefeatArray = new ZenmevelCustomButton[2];
            for ( int i = 0; i < this.btnAdmitDefeatArray.Length; i++ )
            {
                this.btnAdmitDefeatArray[i] = new ZenmevelCustomButton();
                this.btnAdmitDefeatArray[i].childBounds = new Rect( 0, 0, 32, 32 );
                this.btnAdmitDefeatArray[i].Image = this.imgAdmitDefeatOff;
                this.btnAdmitDefeatArray[i].IsVisible = false;

                ZenmevelGUIManager.Instance.FloatingControls.Add( this.btnAdmitDefeatArray[i] );
            }
        }

        // Index i pairs board i with its four buttons; boards beyond the second are never given
        // buttons.
        for ( int i = 0; i < 2; i++ )
        {

            ZenmevelCustomButton btnFastForward = this.btnFastForwards[i];
            ZenmevelCustomButton btnUltraFastForward = this.btnUltraFastForwards[i];
            ZenmevelCustomButton btnClaimVictory = this.btnClaimVictoryArray[i];
            ZenmevelCustomButton btnAdmitDefeat = this.btnAdmitDefeatArray[i];

            if ( btnFastForward == null ||
                btnUltraFastForward == null ||
                btnClaimVictory == null ||
                btnAdmitDefeat == null )
                continue;

            // Buttons hide when there is no board i or when the last UpdateDisplay was not a full
            // layout, because board positions might be stale.
            if ( Game.Instance.GameBoards.Count <= i || !this.LastWasFullVisualUpdate || Game.Instance.GameBoards[i] == null )
            {
                btnFastForward.IsVisible = false;
                btnUltraFastForward.IsVisible = false;
                btnClaimVictory.IsVisible = false;
                btnAdmitDefeat.IsVisible = false;
            }
            else
            {
                // All four buttons sit 4 px right of the board's scaled right edge.
                GameBoard board = Game.Instance.GameBoards[i];
                btnFastForward.childBounds.x = board.LocationX + board.EffectiveDisplayPixelWidth + 4;
                btnUltraFastForward.childBounds.x = board.LocationX + board.EffectiveDisplayPixelWidth + 4;
                btnClaimVictory.childBounds.x = board.LocationX + board.EffectiveDisplayPixelWidth + 4;
                btnAdmitDefeat.childBounds.x = board.LocationX + board.EffectiveDisplayPixelWidth + 4;

                // Vertical stacking uses visibility left from the previous frame, since visibility
                // is decided further down. Example: with both fast-forward buttons and claim
                // victory visible, they land at 0, 32 and 64 px below the board top.
                int curY = 0;
                if ( btnFastForward.IsVisible )
                {
                    btnFastForward.childBounds.y = board.LocationY + curY;
                    curY += 32;
                    btnUltraFastForward.childBounds.y = board.LocationY + curY;
                    curY += 32;
                }
                if ( btnClaimVictory.IsVisible )
                {
                    btnClaimVictory.childBounds.y = board.LocationY + curY;
                    curY += 32;
                }
                if ( btnAdmitDefeat.IsVisible )
                {
                    btnAdmitDefeat.childBounds.y = board.LocationY + curY;
                    curY += 32;
                }
                //if the fast forwarding changed just now, it might be the result of, like, the scripts system
                //giving some instructions to change the speed
                //so the GUI system is what needs to change to match it

                if ( board.AI == null )
                {
                    // Only boards without AI take speed from input. Mouse buttons apply to the
                    // mouse board, FastForward with UltraFastForward2 to the secondary keyboard,
                    // and FastForward2 with UltraFastForward4 to the tertiary keyboard. Ultra
                    // always also sets plain fast-forward.
                    bool isFastForwarding = false;
                    bool isUltraFastForwarding = false;
                    if ( board == InputHandling.Instance.BoardMouse )
                    {
                        if ( btnFastForward.IsMouseDown || btnUltraFastForward.IsMouseDown )
                            isFastForwarding = true;
                        if ( btnUltraFastForward.IsMouseDown )
                            isUltraFastForwarding = true;
                    }
                    if ( board == InputHandling.Instance.BoardSecondaryKeyboard )
                    {
                        if ( InputHandling.Instance.ActiveKeyBinds[(int)KeyBindType.FastForward] )
                            isFastForwarding = true;
                        if ( InputHandling.Instance.ActiveKeyBinds[(int)KeyBindType.FastForward]
                            && InputHandling.Instance.ActiveKeyBinds[(int)KeyBindType.UltraFastForward2] )
                            isUltraFastForwarding = true;
                    }
                    if ( board == InputHandling.Instance.BoardTertiaryKeyboard )
                    {
                        if ( InputHandling.Instance.ActiveKeyBinds[(int)KeyBindType.FastForward2] )
                            isFastForwarding = true;
                        if ( InputHandling.Instance.ActiveKeyBinds[(int)KeyBindType.FastForward2]
                            && InputHandling.Instance.ActiveKeyBinds[(int)KeyBindType.UltraFastForward4] )
                            isUltraFastForwarding = true;
                    }

                    // The board is told only when the input state differs from what was last set,
                    // so speed changes made elsewhere are not overwritten every frame while the
                    // input stays the same.
                    if ( isFastForwarding != board.LastSetIsFastForwarding
                        || isUltraFastForwarding != board.LastSetIsUltraFastForwarding )
                        board.SetIsFastForwarding( isFastForwarding, isUltraFastForwarding, "Buttons", true );
                }
                // A press opens a confirmation popup. Its delegate holds a copy of this board, and
                // the held flag is cleared so one press shows one popup.
                if ( btnClaimVictory.IsMouseDown )
                {
                    GameBoard boardForDelegate = board;
                    ConfirmPopup.Instance.Show( Language.Current.GetValue( "ClaimVictoryText" ), delegate ()
                    {
                        boardForDelegate.ClaimVictoryOrDefeat( true );
                    }, null );
                    btnClaimVictory.IsMouseDown = false;
                }
                if ( btnAdmitDefeat.IsMouseDown )
                {
                    GameBoard boardForDelegate = board;
                    ConfirmPopup.Instance.Show( Language.Current.GetValue( "AdmitDefeatText" ), delegate ()
                    {
                        boardForDelegate.ClaimVictoryOrDefeat( false );
                    }, null );
                    btnAdmitDefeat.IsMouseDown = false;
                }

                // The plain fast-forward image lights only for normal fast-forward; during ultra
                // only the ultra button lights.
                if ( board.IsFastForwarding && !board.IsUltraFastForwarding )
                {
                    if ( btnFastForward.Image != this.imgFastForwardOn )
                        btnFastForward.Image = this.imgFastForwardOn;
                }
                else
                {
                    if ( btnFastForward.Image != this.imgFastForwardOff )
                        btnFastForward.Image = this.imgFastForwardOff;
                }
                if ( board.IsUltraFastForwarding )
                {
                    if ( btnUltraFastForward.Image != this.imgUltraFastForwardOn )
                        btnUltraFastForward.Image = this.imgUltraFastForwardOn;
                }
                else
                {
                    if ( btnUltraFastForward.Image != this.imgUltraFastForwardOff )
                        btnUltraFastForward.Image = this.imgUltraFastForwardOff;
                }
                if ( btnClaimVictory.Image != this.imgClaimVictoryOff )
                    btnClaimVictory.Image = this.imgClaimVictoryOff;
                if ( btnAdmitDefeat.Image != this.imgAdmitDefeatOff )
                    btnAdmitDefeat.Image = this.imgAdmitDefeatOff;

                // Outside a running game, or while a menu shows, all four buttons hide regardless
                // of the board's styles.
                if ( Game.Instance.RunStatus != RunStatus.Running || Game.Instance.IsMenuShowing )
                {
                    btnFastForward.IsVisible = false;
                    btnUltraFastForward.IsVisible = false;
                    btnClaimVictory.IsVisible = false;
                    btnAdmitDefeat.IsVisible = false;
                }
                else
                {
                    // Fast-forward buttons show for Solitaire boards, or for boards that are
                    // neither Zen nor Puzzle, and the ultra button always matches.
                    btnFastForward.IsVisible = ( board.GameStyles.Contains( GameStyle.Solitaire ) ||
                                                ( !board.GameStyles.Contains( GameStyle.Zen ) &&
                                                !board.GameStyles.Contains( GameStyle.Puzzle ) ) );
                    btnUltraFastForward.IsVisible = btnFastForward.IsVisible;
                    // Claim victory needs no special loss or win objective; admit defeat needs no
                    // loss objective but a win objective. So the two never show together.
                    btnClaimVictory.IsVisible = !board.SpecialLossObjective.HasObjectivesOrExtraDisplayStrings
                        && !board.SpecialWinObjective.HasObjectivesOrExtraDisplayStrings;
                    btnAdmitDefeat.IsVisible = !board.SpecialLossObjective.HasObjectivesOrExtraDisplayStrings
                        && board.SpecialWinObjective.HasObjectivesOrExtraDisplayStrings;
                }
            }
        }

        // Right-side buttons stack upward from the bottom of the effective area, each taking its
        // bottom from yPosition and then moving it 10 px above itself.
        float yPosition = this.EffectiveHeight;

        if ( btnNextLevel == null )
        {
            btnNextLevel = new ZenmevelButton();
            btnNextLevel.childBounds = new Rect( 0, 0, 200, 32 );
            btnNextLevel.SetClickDelegate( new ZenmevelButtonClickDelegate( InputHandling.Instance.btnNextLevel_MouseDown ) );
            btnNextLevel.SetText( Language.NextPuzzle );
            ZenmevelGUIManager.Instance.FloatingControls.Add( btnNextLevel );
        }
        // Text and visibility are set only when nothing modal blocks input and a current board is
        // running outside the menu; in every other case the button hides.
        if ( !isModalPopupBlockingOtherInput && Game.Instance.CurrentGameBoard != null && Game.Instance.RunStatus == RunStatus.Running && !Game.Instance.IsMenuShowing )
        {
            // A tutorial with no next board keeps its previous text, but the rule below hides it
            // anyway, since a next path is required.
            if ( Game.Instance.CurrentGameBoard.IsTutorialLevel )
            {
                if ( Game.Instance.CurrentGameBoard.NextBoardPath != String.Empty )
                    btnNextLevel.SetText( Language.NextTutorial );
            }
            else
            {
                btnNextLevel.SetText( Language.NextPuzzle );
            }
            // Next level appears only after an overall game over that this board won, on a puzzle
            // or tutorial board that has a next board path.
            if ( Game.Instance.GetIsOverallGameOver( false ) &&
                Game.Instance.CurrentGameBoard.IsVictory &&
                (
                ( Game.Instance.CurrentGameBoard.GameStyles.Contains( GameStyle.Puzzle ) ||
                Game.Instance.CurrentGameBoard.IsTutorialLevel ) &&
                Game.Instance.CurrentGameBoard.NextBoardPath != String.Empty ) )
                btnNextLevel.IsVisible = true;
            else
                btnNextLevel.IsVisible = false;
        }
        else
        {
            btnNextLevel.IsVisible = false;
        }

        // Bounds are rewritten only when the right or bottom edge is off, so a button already in
        // place is left alone. Example: with EffectiveWidth 1280 and EffectiveHeight 768, next
        // level sits at X 1080, Y 736.
        if ( btnNextLevel.IsVisible )
        {
            //tether
            if ( btnNextLevel.childBounds.xMax != this.EffectiveWidth )
                btnNextLevel.childBounds.x = this.EffectiveWidth - btnNextLevel.childBounds.width;

            if ( btnNextLevel.childBounds.yMax != yPosition )
                btnNextLevel.childBounds.y = ( (int)( yPosition ) ) - btnNextLevel.childBounds.height;

            //move over
            yPosition = btnNextLevel.childBounds.y - 10;
        }

        // Its click shows the game over popup only once that popup has been initialised.
        if ( btnViewCompletionStats == null )
        {
            btnViewCompletionStats = new ZenmevelButton();
            btnViewCompletionStats.childBounds = new Rect( 0, 0, 200, 32 );
            btnViewCompletionStats.SetClickDelegate( delegate ()
            {
                if ( GameOverPopup.Instance.HasInitialized )
                {
                    GameOverPopup.Instance.IsVisible = true;
                }
            } );
            btnViewCompletionStats.SetText( Language.Current.GetValue( "ViewCompletionStats" ) );
            ZenmevelGUIManager.Instance.FloatingControls.Add( btnViewCompletionStats );
        }
        // Completion stats show whenever the overall game is over outside the menu, stacked above
        // next level if that is visible.
        if ( Game.Instance.CurrentGameBoard != null &&
            Game.Instance.GetIsOverallGameOver( false ) && !Game.Instance.IsMenuShowing )
        {
            btnViewCompletionStats.IsVisible = true;
        }
        else
        {
            btnViewCompletionStats.IsVisible = false;
        }

        if ( btnViewCompletionStats.IsVisible )
        {
            //tether
            if ( btnViewCompletionStats.childBounds.xMax != this.EffectiveWidth )
                btnViewCompletionStats.childBounds.x = this.EffectiveWidth - btnViewCompletionStats.childBounds.width;

            if ( btnViewCompletionStats.childBounds.yMax != yPosition )
                btnViewCompletionStats.childBounds.y = ( (int)( yPosition ) ) - btnViewCompletionStats.childBounds.height;

            //move over
            yPosition = btnViewCompletionStats.childBounds.y - 10;
        }

        // Top-right controls line up leftward from the effective width: full screen, then help,
        // then menu. Example: at 1280 the 32 px full-screen button sits at 1248; help spans 1118
        // to 1228 and the menu button starts at 998.
        float xPosition = this.EffectiveWidth;

        //draw the size toggle button
        if ( this.imgFullScreenOff == null )
            this.imgFullScreenOff = Game.Instance.GetGameImage( "Buttons/FullScreenOff" );
        if ( this.imgFullScreenOn == null )
            this.imgFullScreenOn = Game.Instance.GetGameImage( "Buttons/FullScreenOn" );

        if ( this.btnFullScreen == null )
        {
            this.btnFullScreen = new ZenmevelCustomButton();
            this.btnFullScreen.childBounds = new Rect( 0, 0, 32, 32 );
            this.btnFullScreen.SetClickDelegate( new ZenmevelButtonClickDelegate( InputHandling.Instance.btnFullScreen_MouseDown ) );
            this.btnFullScreen.Image = this.imgFullScreenOff;
            ZenmevelGUIManager.Instance.FloatingControls.Add( btnFullScreen );
        }
        // The icon follows Screen.fullScreen each frame, so a change made outside the button still
        // updates it. This button is always visible.
        if ( Screen.fullScreen )
        {
            if ( this.btnFullScreen.Image != this.imgFullScreenOn )
                this.btnFullScreen.Image = this.imgFullScreenOn;
        }
        else
        {
            if ( this.btnFullScreen.Image != this.imgFullScreenOff )
                this.btnFullScreen.Image = this.imgFullScreenOff;
        }
        if ( !this.btnFullScreen.IsVisible )
            this.btnFullScreen.IsVisible = true;

        // Full screen leaves a 20 px gap to the next button; help and menu leave 10 px.
        if ( this.btnFullScreen.childBounds.xMax != xPosition )
            this.btnFullScreen.childBounds.x = ( (int)( xPosition ) ) - this.btnFullScreen.childBounds.width;
        //move over
        xPosition = this.btnFullScreen.childBounds.x - 20;

        //in-game help
        if ( this.btnInGameHelp == null )
        {
            this.btnInGameHelp = new ZenmevelButton();
            this.btnInGameHelp.childBounds = new Rect( 0, 0, 110, 32 );
            this.btnInGameHelp.SetClickDelegate( new ZenmevelButtonClickDelegate( InputHandling.Instance.btnInGameHelp_MouseDown ) );
            this.btnInGameHelp.SetText( Language.Current.GetValue( "InGameHelp_Header" ) );
            ZenmevelGUIManager.Instance.FloatingControls.Add( btnInGameHelp );
        }
        // Help is visible whenever a game is running or paused, even while a menu or modal popup
        // shows.
        if ( Game.Instance.RunStatus == RunStatus.Running || Game.Instance.RunStatus == RunStatus.Paused )
        {
            this.btnInGameHelp.IsVisible = true;
        }
        else
        {
            this.btnInGameHelp.IsVisible = false;
        }
        if ( this.btnInGameHelp.IsVisible )
        {
            //tether left
            if ( this.btnInGameHelp.childBounds.xMax != xPosition )
                this.btnInGameHelp.childBounds.x = ( (int)( xPosition ) ) - this.btnInGameHelp.childBounds.width;

            //move over
            xPosition = this.btnInGameHelp.childBounds.x - 10;
        }

        //menu button
        if ( this.btnMainMenu == null )
        {
            this.btnMainMenu = new ZenmevelButton();
            this.btnMainMenu.childBounds = new Rect( 0, 0, 110, 32 );
            this.btnMainMenu.SetClickDelegate( new ZenmevelButtonClickDelegate( InputHandling.Instance.btnMainMenu_MouseDown ) );
            this.btnMainMenu.SetText( Language.Current.GetValue( "Menu" ) );
            ZenmevelGUIManager.Instance.FloatingControls.Add( btnMainMenu );
        }
        // The menu button reads Menu while a game runs outside the menu, Resume when paused or
        // when the menu is open over existing boards, and hides under a modal popup or with no
        // game.
        if ( !isModalPopupBlockingOtherInput && Game.Instance.RunStatus == RunStatus.Running && !Game.Instance.IsMenuShowing )
        {
            this.btnMainMenu.SetText( Language.Current.GetValue( "Menu" ) );
            this.btnMainMenu.IsVisible = true;
        }
        else if ( !isModalPopupBlockingOtherInput && ( Game.Instance.RunStatus == RunStatus.Paused || ( Game.Instance.IsMenuShowing && Game.Instance.GameBoards.Count > 0 ) ) )
        {
            this.btnMainMenu.SetText( Language.Current.GetValue( "Resume" ) );
            this.btnMainMenu.IsVisible = true;
        }
        else
        {
            this.btnMainMenu.IsVisible = false;
        }

        if ( this.btnMainMenu.IsVisible )
        {
            //tether left
            if ( this.btnMainMenu.childBounds.xMax != xPosition )
                this.btnMainMenu.childBounds.x = ( (int)( xPosition ) ) - btnMainMenu.childBounds.width;

            //move over
            xPosition = this.btnMainMenu.childBounds.x - 10;
        }

        //  >>> Left Side of Main Menu   -   use 134x44 buttons!

        int y = this.EffectiveHeight - 5;
        // minX is the right limit for the bottom-left button rows; it stays at 10000, so rows
        // never wrap, unless the version string is drawn.
        int minX = 10000;

        // GAME VERSION
        if ( Game.Instance.IsMenuShowing )
        {
            // On the menu the version text is drawn bottom-right with a 5 px inset, and minX is
            // set 5 px further left so buttons wrap before reaching it.
            string versionString = Game.GameVersionString + " " + Language.CurrentWebDemo.GetValue( "Lite" );
            ZenmevelSize size = renderer.MeasureGUIText( versionString, FontType.LightSmall, 1 );
            minX = EffectiveLeft + EffectiveWidth - size.Width - 5 - 5;
            renderer.DrawGUITextBordered( versionString, EffectiveLeft + EffectiveWidth-size.Width-5, y+EffectiveTop-size.Height, 1000, 1000, ColorMath.AlmostWhite, ColorMath.RoyalBlue, FontType.LightSmall, false );
        }

        // All four bottom-left buttons share the small freestanding style at 134x44 and are added
        // to bottomButtons once, when first created.
        if ( this.btnSettings == null )
        {
            this.btnSettings = new ZenmevelButton();
            this.btnSettings.FontType = FontType.BlackSemiSmall;
            this.btnSettings.DoesFontIncludeCorners = true;
            this.btnSettings.FontBorderOffset = 2;
            this.btnSettings.TextOffset.Y = 2;
            this.btnSettings.TextBorderColor = ColorMath.RoyalBlue;
            this.btnSettings.Style = MainCameraLogic.Instance.CurrentSkin.customStyles[STYLE_FREESTANDING_SMALL_BUTTON];
            this.btnSettings.childBounds = new Rect( 5, 0, 134, 44 );
            this.btnSettings.SetText( Language.Current.GetValue( "MainMenuSettings" ) );
            this.btnSettings.SetClickDelegate( new ZenmevelButtonClickDelegate( InputHandling.Instance.btnSettings_MouseDown ) );
            ZenmevelGUIManager.Instance.FloatingControls.Add( btnSettings );
            this.bottomButtons.Add( this.btnSettings );
        }
        // Settings and players show only on the menu with no modal popup and no window open as
        // tested by GetHasOpenWindow; I-want-more and quit copy settings' visibility.
        if ( !isModalPopupBlockingOtherInput && !ZenmevelGUIManager.Instance.GetHasOpenWindow( true, false, false ) && Game.Instance.IsMenuShowing )
        {
            this.btnSettings.IsVisible = true;
        }
        else
        {
            this.btnSettings.IsVisible = false;
        }
        if ( this.btnNumberOfPlayers == null )
        {
            this.btnNumberOfPlayers = new ZenmevelButton();
            this.btnNumberOfPlayers.FontType = FontType.BlackSemiSmall;
            this.btnNumberOfPlayers.DoesFontIncludeCorners = true;
            this.btnNumberOfPlayers.FontBorderOffset = 2;
            this.btnNumberOfPlayers.TextOffset.Y = 2;
            this.btnNumberOfPlayers.TextBorderColor = ColorMath.RoyalBlue;
            this.btnNumberOfPlayers.Style = MainCameraLogic.Instance.CurrentSkin.customStyles[STYLE_FREESTANDING_SMALL_BUTTON];
            this.btnNumberOfPlayers.childBounds = new Rect( 5, 0, 134, 44 );
            this.btnNumberOfPlayers.SetMouseoverDelegate( delegate ()
            {
                ZenmevelGUIManager.Instance.AddToolTipLine( Language.MainMenuPlayersTooltip );
            } );
            this.btnNumberOfPlayers.SetClickDelegate( delegate ()
            {
                if ( !PlayerPreferencesMenu.Instance.IsVisible )
                {
                    PlayerPreferencesMenu.Instance.ForceOnlyOnePlayer = false;
                    PlayerPreferencesMenu.Instance.ShowAndReturnToCurrentWindowWhenDone();
                }
            } );
            ZenmevelGUIManager.Instance.FloatingControls.Add( btnNumberOfPlayers );
            this.bottomButtons.Add( this.btnNumberOfPlayers );
        }
        if ( !isModalPopupBlockingOtherInput && !ZenmevelGUIManager.Instance.GetHasOpenWindow( true, false, false ) && Game.Instance.IsMenuShowing )
        {
            this.btnNumberOfPlayers.IsVisible = true;
            // Text reflects the current local player count: one player gets the single-player
            // label, any other count gets the two-local-players label.
            if ( Game.Instance.NumberLocalPlayers == 1 )
            {
                this.btnNumberOfPlayers.SetText( Language.MainMenuPlayers1 );
            }
            else
            {
                this.btnNumberOfPlayers.SetText( Language.MainMenuPlayers2Local );
            }
        }
        else
        {
            this.btnNumberOfPlayers.IsVisible = false;
        }

        if ( this.btnIWantMore == null )
        {
            this.btnIWantMore = new ZenmevelButton();
            this.btnIWantMore.FontType = FontType.BlackSemiSmall;
            this.btnIWantMore.DoesFontIncludeCorners = true;
            this.btnIWantMore.FontBorderOffset = 2;
            this.btnIWantMore.TextOffset.Y = 2;
            this.btnIWantMore.TextBorderColor = ColorMath.RoyalBlue;
            this.btnIWantMore.Style = MainCameraLogic.Instance.CurrentSkin.customStyles[STYLE_FREESTANDING_SMALL_BUTTON];
            this.btnIWantMore.childBounds = new Rect( 5, 0, 134, 44 );
            this.btnIWantMore.SetText( Language.CurrentWebDemo.GetValue( "WebDemo_IWantMore" ) );
            this.btnIWantMore.SetClickDelegate( new ZenmevelButtonClickDelegate( InputHandling.Instance.btnIWantMore_MouseDown ) );
            ZenmevelGUIManager.Instance.FloatingControls.Add( btnIWantMore );
            this.bottomButtons.Add( this.btnIWantMore );
        }
        this.btnIWantMore.IsVisible = this.btnSettings.IsVisible;
        if ( this.btnQuit == null )
        {
            this.btnQuit = new ZenmevelButton();
            this.btnQuit.FontType = FontType.BlackSemiSmall;
            this.btnQuit.DoesFontIncludeCorners = true;
            this.btnQuit.FontBorderOffset = 2;
            this.btnQuit.TextOffset.Y = 2;
            this.btnQuit.TextBorderColor = ColorMath.RoyalBlue;
            this.btnQuit.Style = MainCameraLogic.Instance.CurrentSkin.customStyles[STYLE_FREESTANDING_SMALL_BUTTON];
            this.btnQuit.childBounds = new Rect( 5, 0, 134, 44 );
            this.btnQuit.SetText( Language.Current.GetValue( "MainMenuQuit" ) );
            this.btnQuit.SetClickDelegate( new ZenmevelButtonClickDelegate( InputHandling.Instance.btnQuit_MouseDown ) );
            ZenmevelGUIManager.Instance.FloatingControls.Add( btnQuit );
            this.bottomButtons.Add( this.btnQuit );
        }
        this.btnQuit.IsVisible = this.btnSettings.IsVisible;

        // Example: with EffectiveHeight 768, y is 763 and the row top is 763 - 44 = 719; four
        // visible buttons fill X 5, 149, 293 and 437.
        this.bottomButtonMinY = Mathf.RoundToInt( y - this.btnSettings.childBounds.height );
        float bottomButtonCurX = 5;

        foreach ( ZenmevelButton btn in this.bottomButtons )
        {
            if ( !btn.IsVisible )
                continue;

            // A button that would reach minX, counting its 10 px gap, starts a new row at X 5 that
            // sits its own height plus 10 above the previous one.
            if ( bottomButtonCurX + btn.childBounds.width + 10 >= minX )
            {
                bottomButtonCurX = 5;
                this.bottomButtonMinY -= Mathf.RoundToInt( btn.childBounds.height + 10 );
            }

            btn.childBounds.y = this.bottomButtonMinY;
            btn.childBounds.x = bottomButtonCurX;
            bottomButtonCurX += btn.childBounds.width + 10;
        }

        // <<< Left Side of Main Menu   -   use 134x44 buttons!

        int messageY = 40;
        int messageX = ScreenMargin;
        // The time is read once so every message in this pass is judged against the same moment.
        DateTime now = DateTime.Now;
        foreach ( TextLine message in ZenmevelGUIManager.Instance.LocalMessages )
        {
            if ( message.IsNew )
                message.IsNew = false;

            // A message's ten-second lifetime starts the first time this loop sees it, not when it
            // was created.
            if ( !message.IsDisplayUntilSet )
            {
                message.DisplayUntil = DateTime.Now.AddSeconds( 10 );
                message.IsDisplayUntilSet = true;
            }

            // Expired messages are skipped but stay in the list; visible ones stack from Y 40,
            // each adding its height plus ScreenMargin.
            if ( message.DisplayUntil >= now )
            {
                message.Render( messageX, messageY );
                messageY += message.TextSize.Height + ScreenMargin;
            }
        }
    }

    /// <summary>
    /// Builds a text block from DebugText and draws it near the top-left corner. Frame timings,
    /// stream counts, run status and per-board command state are added only while DebugOutputOn. A
    /// non-zero game speed and a current board's cycles needing authorisation are added regardless.
    /// Nothing is drawn when the result is empty.
    /// </summary>
    public void DrawDebugText()
    {
        string text = DebugText;
        if ( this.DebugOutputOn
         )
        {
            text += Environment.NewLine + Environment.NewLine +
                "Last Process MS: " + GameLoop.Instance.LastSimCycleMS + Environment.NewLine +
                "Last Turn Avg Process MS: " + GameLoop.Instance.AvgTurnSimCycleMS + Environment.NewLine +
                "Max Process MS: " + GameLoop.Instance.MaxSimCycleMS + Environment.NewLine +
                Environment.NewLine +
                "Last Turn MS: " + GameLoop.Instance.LastTurnMS + Environment.NewLine +
                "Max Turn MS: " + GameLoop.Instance.MaxTurnMS + Environment.NewLine +
                "Rendered Streams: " + ((Game.Instance.CurrentGameBoard != null) ? Game.Instance.CurrentGameBoard.Streams.Count : 0) + Environment.NewLine +
                "Rendered Stream Trails: " + ((Game.Instance.CurrentGameBoard != null) ? Game.Instance.CurrentGameBoard.StreamTrails.Count : 0) + Environment.NewLine +
                "RunStatus: " + Game.Instance.RunStatus;

            foreach ( GameBoard gb in Game.Instance.GameBoards )
            {
                text += Environment.NewLine +
                "---- BOARD" + gb.BoardIndex + " ----" + Environment.NewLine +
                "ExecutedCommandCount: " + gb.ExecutedCommandCount + Environment.NewLine +
                "QueuedGameCommandCount: " + gb.GetQueuedGameCommands().Count + Environment.NewLine +
                "GameCycle: " + gb.GameCycle + Environment.NewLine +
                "Board Status: " + ( gb == InputHandling.Instance.BoardMouse ? "MOUSE " : String.Empty ) + ( gb == InputHandling.Instance.BoardSecondaryKeyboard ? "KEYBOARD " : String.Empty );
            }
        }
        // Positive speeds gain a leading plus sign; negative values carry their own minus sign.
        if ( GameLoop.Instance.GameSpeed != 0 )
            text += Environment.NewLine + Environment.NewLine + ( GameLoop.Instance.GameSpeed > 0 ? "+" : String.Empty ) +
                GameLoop.Instance.GameSpeed + Language.Speed;
        if ( Game.Instance.CurrentGameBoard != null && Game.Instance.CurrentGameBoard.MustAuthorizeCycleCount > 0 )
            text += Environment.NewLine + Environment.NewLine + Game.Instance.CurrentGameBoard.MustAuthorizeCycleCount + Language.AuthorizeCycles;

        if ( text != String.Empty )
            renderer.DrawGUITextBordered( text, ScreenMargin, ScreenMargin, ActualWidth - ScreenMargin, ActualHeight - ScreenMargin, ColorMath.AlmostWhite, ColorMath.DarkBlue, FontType.LightSmall, false );
    }

    /// <summary>
    /// Same placement as RenderGUIHUDTextLine, but it measures and draws with the size-1 overload
    /// at a 1 px offset, with the corner flag off and no border offset argument. It advances Y by
    /// the measured height.
    /// </summary>
    private void RenderGUIHUDTextLineAlwaysWithoutCornersOrOffset( string Text, FontType Type, Color C1, Color C2, ref int Y )
    {
        ZenmevelSize size = renderer.MeasureGUIText( Text, Type, 1 );

        //parent bounds are the whole window; note that the popup window is 550x800, and has medium central text, and small elsewhere
        renderer.DrawGUITextBordered( Text, EffectiveLeft + GetGUIHUDXOffset( size.Width, 0 ) + 1, EffectiveTop + Y + 1, 1000, 1000, C1, C2, Type, false );
        Y += size.Height;
    }

    /// <summary>
    /// Adds the board 1 or board 2 prefix only in multi-board games, so single-board text is drawn
    /// unchanged.
    /// </summary>
    private void RenderGUIHUDTextLineForBoard( bool IsFirstBoard, string Text, FontType Type, Color C1, Color C2, ref int Y )
    {
        if ( Game.Instance.GameBoards.Count > 1 )
        {
            if ( IsFirstBoard )
                Text = Language.Board1 + Text;
            else
                Text = Language.Board2 + Text;
        }

        RenderGUIHUDTextLine( Text, Type, C1, C2, ref Y );
    }

    /// <summary>
    /// Measures the text, then draws it at the HUD X position and EffectiveTop + Y, shifted 2 px
    /// each way. Every font except BlackNormal is drawn with the corner flag set. Y advances by the
    /// measured height, so consecutive calls stack.
    /// </summary>
    private void RenderGUIHUDTextLine( string Text, FontType Type, Color C1, Color C2, ref int Y )
    {
        ZenmevelSize size = renderer.MeasureGUIText( Text, Type, 2 );

        //parent bounds are the whole window; note that the popup window is 550x800, and has medium central text, and small elsewhere
        renderer.DrawGUITextBorderedOffset( Text, EffectiveLeft + GetGUIHUDXOffset( size.Width, 0 ) + 2, EffectiveTop + Y + 2, 1000, 1000, C1, C2,
            Type, !( Type == FontType.BlackNormal ), 2 );
        Y += size.Height;
    }

    /// <summary>
    /// Same as the overload above, but the measurement is limited to MaxWidth.
    /// </summary>
    private void RenderGUIHUDTextLine( string Text, FontType Type, Color C1, Color C2, ref int Y, int MaxWidth )
    {
        ZenmevelSize size = renderer.MeasureGUIText( Text, MaxWidth, Type, 2 );

        //parent bounds are the whole window; note that the popup window is 550x800, and has medium central text, and small elsewhere
        renderer.DrawGUITextBorderedOffset( Text, EffectiveLeft + GetGUIHUDXOffset( size.Width, 0 ) + 2, EffectiveTop + Y + 2, 1000, 1000, C1, C2,
            Type, !( Type == FontType.BlackNormal ), 2 );
        Y += size.Height;
    }

    /// <summary>
    /// Always measures and advances Y, but draws only when SkipActualRender is false, so hidden
    /// lines still take up their space.
    /// </summary>
    private void RenderGUIHUDTextLine( string Text, FontType Type, Color C1, Color C2, ref int Y, bool SkipActualRender )
    {
        ZenmevelSize size = renderer.MeasureGUIText( Text, Type, 2 );
        if ( !SkipActualRender )
        {
            //parent bounds are the whole window; note that the popup window is 550x800, and has medium central text, and small elsewhere
            renderer.DrawGUITextBorderedOffset( Text, EffectiveLeft + GetGUIHUDXOffset( size.Width, 0 ) + 2, EffectiveTop + Y + 2, 1000, 1000, C1, C2,
                Type, !( Type == FontType.BlackNormal ), 2 );
        }
        Y += size.Height;
    }

    /// <summary>
    /// True only for one running board with no menu; the HUD then sits to the right of that board
    /// instead of against the screen edge.
    /// </summary>
    private bool GetIsAlignedToSingleBoard()
    {
        return Game.Instance.CurrentGameBoard != null && Game.Instance.GameBoards.Count == 1 && Game.Instance.RunStatus == RunStatus.Running && !Game.Instance.IsMenuShowing;
    }

    /// <summary>
    /// Returns the HUD's left X within the effective area. Example: with one running board at
    /// LocationX 140 and width 900 it is 140 + 900 + 50 = 1090 plus the left-align width. Otherwise
    /// it is EffectiveWidth - 10 - the right-align width, so 1280 with a 200 px item gives 1070.
    /// </summary>
    private int GetGUIHUDXOffset( int WidthToSubtractOnRightAlign, int WidthToAddOnLeftAlign )
    {
        int xOffset;
        if ( this.GetIsAlignedToSingleBoard() )
            xOffset = Game.Instance.CurrentGameBoard.LocationX + Game.Instance.CurrentGameBoard.EffectiveDisplayPixelWidth + 50 + WidthToAddOnLeftAlign;
        else
            xOffset = this.EffectiveWidth - ScreenMargin - WidthToSubtractOnRightAlign;

        return xOffset;
    }

    /// <summary>
    /// Draws the four edges of a rectangle as separate lines meeting at the corners. Only
    /// coordinates exactly 0 are moved to 1; negative values are used unchanged.
    /// </summary>
    public void RenderZenmevelRectangle( int X, int Y, int Width, int Height, float HalfLineWidth, Color Color )
    {
        if ( X == 0 )
            X = 1;
        if ( Y == 0 )
            Y = 1;

        this.renderer.DrawLineHorizontal( X, X + Width, Y, HalfLineWidth, Color );
        this.renderer.DrawLineHorizontal( X, X + Width, Y + Height, HalfLineWidth, Color );
        this.renderer.DrawLineVertical( X, Y, Y + Height, HalfLineWidth, Color );
        this.renderer.DrawLineVertical( X + Width, Y, Y + Height, HalfLineWidth, Color );
    }
    /// <summary>
    /// Takes the same steps as the integer overload, reading position and size from the rectangle
    /// argument.
    /// </summary>
    public void RenderZenmevelRectangle( ZenmevelRectangle ZenmevelRectangle, float HalfLineWidth, Color Color )
    {
        if ( ZenmevelRectangle.X == 0 )
            ZenmevelRectangle.X = 1;
        if ( ZenmevelRectangle.Y == 0 )
            ZenmevelRectangle.Y = 1;

        this.renderer.DrawLineHorizontal( ZenmevelRectangle.X, ZenmevelRectangle.X + ZenmevelRectangle.Width, ZenmevelRectangle.Y, HalfLineWidth, Color );
        this.renderer.DrawLineHorizontal( ZenmevelRectangle.X, ZenmevelRectangle.X + ZenmevelRectangle.Width, ZenmevelRectangle.Y + ZenmevelRectangle.Height, HalfLineWidth, Color );
        this.renderer.DrawLineVertical( ZenmevelRectangle.X, ZenmevelRectangle.Y, ZenmevelRectangle.Y + ZenmevelRectangle.Height, HalfLineWidth, Color );
        this.renderer.DrawLineVertical( ZenmevelRectangle.X + ZenmevelRectangle.Width, ZenmevelRectangle.Y, ZenmevelRectangle.Y + ZenmevelRectangle.Height, HalfLineWidth, Color );
    }

    /// <summary>
    /// Hides an open popup before filling in the new header and content, then shows it again, so
    /// the popup is shown afresh even if it was already open. A null or empty header falls back to
    /// the GeneralNotice text.
    /// </summary>
    public void ShowExternalPopup( string Header, string Text )
    {
        if ( Popup.Instance.IsVisible )
            Popup.Instance.IsVisible = false;
        if ( Header != null && Header != string.Empty )
            Popup.Instance.ToolbarText = Header;
        else
            Popup.Instance.ToolbarText = Language.Current.GetValue( "GeneralNotice" );
        Popup.Instance.Content = Text;

        Popup.Instance.IsVisible = true;
    }
    /// <summary>
    /// Same steps as ShowExternalPopup, using the single shared popup instance.
    /// </summary>
    public void ShowInternalPopup( string Header, string Text )
    {
        if ( Popup.Instance.IsVisible )
            Popup.Instance.IsVisible = false;
        if ( Header != null && Header != string.Empty )
            Popup.Instance.ToolbarText = Header;
        else
            Popup.Instance.ToolbarText = Language.Current.GetValue( "GeneralNotice" );
        Popup.Instance.Content = Text;

        Popup.Instance.IsVisible = true;
    }

    /// <summary>
    /// Runs only when the actual size has changed since the last call. It sets the orthographic
    /// size to half the camera's pixel height, so one world unit covers one pixel, and centres the
    /// camera at half its pixel width and height at z -1, which puts the screen's bottom-left at
    /// world origin. Example: a 1280x768 camera gets size 384 at position (640, 384, -1). Audio
    /// objects are moved to the same point.
    /// </summary>
    public void SetOrthographicPerfect()
    {
        if ( LastWidth != ActualWidth || LastHeight != ActualHeight )
        {
            LastWidth = ActualWidth;
            LastHeight = ActualHeight;
            Game.Instance.MainCameraCamera.orthographicSize = Game.Instance.MainCameraCamera.pixelHeight / 2f; //point sampling calculation
            Vector3 pos = new Vector3( Game.Instance.MainCameraCamera.pixelWidth / 2f, Game.Instance.MainCameraCamera.pixelHeight / 2f, -1f );
            Game.Instance.MainCameraCamera.transform.position = pos;
            if ( Game.Instance.audioObj != null )
                Game.Instance.audioObj.transform.position = pos;
            foreach ( GameObject audioObj in Game.Instance.audioObjects )
                audioObj.transform.position = pos;
        }
    }
}
