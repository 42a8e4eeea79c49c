/*
 * Base for one on-screen window drawn with Unity's immediate-mode GUI, whose controls are laid out
 * by a cursor and then rendered each frame. The constructor takes a window ID and registers the
 * window with the manager. The first PreShow runs Init, and Init calls the subclass's
 * SubclassInit, which adds controls through the Add helpers. Every helper goes through AddControl,
 * which gives the control a Rect from the column, row, vertical-group and scroll-area cursors and
 * appends it to the list. Render draws the frame with GUI.Window and WindowFunctionCall, and those
 * draw the controls in list order, opening and closing one scroll view at recorded indices. bounds
 * holds the content area, and windowBoxBounds is that area grown by the padding; Render copies a
 * dragged position back into bounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;
using System.Runtime.CompilerServices;

//The root of an ZenmevelWindow, of which there should be exactly one per window created
public abstract class AbstractZenmevelWindow
{
    /// <summary>
    /// Same value as WINDOW_LEFT_PADDING, so spacing written with GAP follows that padding if it
    /// changes.
    /// </summary>
    protected const int GAP = WINDOW_LEFT_PADDING;
    /// ////////////////////////////////////////
    /// This is the part that must be subclassed
    /// ////////////////////////////////////////
    //Should contain your geometry logic, your instantiations, and AddControl calls for your controls
    protected abstract void SubclassInit();


    /// ////////////////////////////
    /// start core machinery for all ZenmevelWindows
    /// ////////////////////////////
    private const int INVALID_COORDINATE_VALUE = -999;

    //How far each control should be from the next control
    public const int LAYOUT_PADDING = 2;
    /// <summary>
    /// The four paddings grow the content rectangle into the frame. For example, bounds (100, 50,
    /// 200, 80) gives windowBoxBounds (94, 44, 212, 92). Render undoes the offset to get bounds
    /// back from a dragged frame.
    /// </summary>
    public const int WINDOW_TOP_PADDING = 6;
    public const int WINDOW_LEFT_PADDING = 6;
    public const int WINDOW_BOTTOM_PADDING = 6;
    public const int WINDOW_RIGHT_PADDING = 6;
    public const int TOOLTIP_Y_PADDING = 30;

    /// <summary>
    /// Order matters: it is the render order, the scroll-area start and end indices are positions
    /// in this list, and StaggerControlsFromBottomBottomRight walks it backwards.
    /// </summary>
    protected List<AbstractZenmevelControl> controls = new List<AbstractZenmevelControl>();
    /// <summary>
    /// Buttons here are also in controls, because AddFreestandingButton adds them to both. This
    /// list only records which ones they are, and ClearAndResetWindowContent empties both together.
    /// </summary>
    protected List<ZenmevelButton> freestandingButtons = new List<ZenmevelButton>();

    /// <summary>
    /// /////////////////
    /// INSTANCE VARIABLES
    /// /////////////////
    /// </summary>
    private Rect bounds = new Rect(0, 0, 0, 0);


    //These are the coordinates where the next set of controls should be displayed
    //for instance, when you start a new column, this would be shifted to the right
    protected int nextRowOfControlsXMin;
    /// <summary>
    /// Column cursor: outside a row, each control is placed at (nextRowOfControlsXMin,
    /// nextRowOfControlsYMin), and the Y then moves down by the control's height plus
    /// LAYOUT_PADDING.
    /// </summary>
    protected int nextRowOfControlsYMin;

    /// <summary>
    /// Within-row cursor, set to the sentinel whenever no row is open (after EndRow or a reset).
    /// BeginRow, Init and BeginVerticallyScrollableArea overwrite it before row placement reads it.
    /// </summary>
    protected int nextControlWithinRowXMin = INVALID_COORDINATE_VALUE;
    protected int nextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
    
    /// <summary>
    /// Zero or less means no cap. When positive, SetFromControls clips the autosized width to it,
    /// so a 500-wide layout with a cap of 400 gets width 400.
    /// </summary>
    protected int MaxAutosizeWidth;

    private String toolbarText = string.Empty;

    /// <summary>
    /// Width and height are 0 while the toolbar text is empty, and measured from the text
    /// otherwise. The height is added to the window height and pushes controls down in
    /// WindowFunctionCall.
    /// </summary>
    private ZenmevelSize toolbarSize;

    /// <summary>
    /// Furthest right and bottom edges reached by any control. AddControl and WindowFunctionCall
    /// raise them, and EndVerticallyScrollableArea sets controlYMax outright to the scroll area's
    /// bottom, which can also lower it.
    /// </summary>
    private float controlXMax = 0;
    private float controlYMax = 0;

    public bool CanBeAutoClosed = true;
    public bool CountsAsMainMenuWindow = true;

    public bool IsUnavailableInTrialMode = false;
    /// <summary>
    /// Render checks this on every frame and calls BringWindowToFront when it is true and
    /// BringWindowToBack otherwise.
    /// </summary>
    public bool IsAlwaysOnTop;
    public bool IsPopupAndShouldPreventOtherInput;
    public bool IsPaletteStyleWindow;
    public bool SkipsRenderDuringGameOverAnimations;

    public bool IsTooltipStyleWindow;

    /// <summary>
    /// Chooses the Render path. Centered darkness comes first, then a framed GUI.Window when this
    /// is true; otherwise the content is drawn directly with no window and no dragging.
    /// </summary>
    public bool IsWindowBackgroundDrawn = true;
    /// <summary>
    /// Only used in centered-darkness mode. Half of it is added to the horizontal offset of the
    /// toolbar and the controls inside the full-screen box.
    /// </summary>
    public int CenteringOffsetX = 0;
    public bool IsCenteredDarkness = false;

    /// <summary>
    /// Set by AddControl when a ZenmevelTextbox or ZenmevelMultilineTextbox is added. This class
    /// never clears it, ClearAndResetWindowContent included.
    /// </summary>
    public bool ContainsTextbox;

    public bool AllowsTitleScreenWindowOpeningButtons = false;
    public bool AllowsSettingsButton = false;
    public bool IsInterruptWindow;

    private bool isVisible;

    public bool NeedsPreShow = false;

    /// <summary>
    /// Assigned once in the constructor from the manager. GUI.Window, GUI.FocusWindow and the
    /// BringWindowTo calls all use it.
    /// </summary>
    public int WindowID;
    /// <summary>
    /// Created on the first framed Render and then reused, so GUI.Window is given the same delegate
    /// instance every frame.
    /// </summary>
    private GUI.WindowFunction windowFunction;
    private bool hasInitialized;
    /// <summary>
    /// Set by SetFocus and used up by the next Render, which calls GUI.FocusWindow during the GUI
    /// pass and then clears it.
    /// </summary>
    private bool ShouldSetFocusOnNextRender;
    /// <summary>
    /// A negative width marks the frame as not yet computed. Render builds it from bounds in that
    /// case, CenterWindow resets it to this marker, and SetFromControls resizes it only once it has
    /// been built.
    /// </summary>
    public Rect windowBoxBounds = new Rect(-1, -1, -1, -1);

    /// <summary>
    /// Registration happens before the subclass constructor body runs. No controls are built here,
    /// because Init is deferred until PreShow or ClearAndResetWindowContent.
    /// </summary>
    protected AbstractZenmevelWindow()
    {
        WindowID = ZenmevelGUIManager.GetNextWindowID();
        ZenmevelGUIManager.Instance.AllWindows.Add(this);
    }

    /// <summary>
    /// Content rectangle in screen coordinates, without the padding. After GUI.Window returns,
    /// Render sets its position from the possibly dragged windowBoxBounds.
    /// </summary>
    public Rect Bounds
    {
        get { return bounds; }
    }

    public int ToolbarHeight
    {
        get { return toolbarSize.Height; }
    }

    public int ToolbarWidth
    {
        get { return toolbarSize.Width; }
    }

    public bool IsVisible
    {
        get
        {
            return isVisible;
        }
        set
        {
            // Showing a non-palette window first asks the manager to hide all windows. This
            // window's own flag is assigned only after that call, so it finishes as true.
            if (value && !IsPaletteStyleWindow)
                ZenmevelGUIManager.Instance.HideAllWindows();
            // NeedsPreShow is requested only on a false-to-true change and cancelled on hide.
            // Setting true again while already visible does not ask for another PreShow.
            if (!value)
                NeedsPreShow = false;
            else if (!isVisible)
                NeedsPreShow = true; ;
            isVisible = value;
        }
    }

    /// <summary>
    /// Row and column cursors are not reset here. They start at their field defaults on the first
    /// call, and ClearAndResetWindowContent zeroes them before calling this. Only the within-row
    /// cursor is set to (2, 2) before the subclass lays out controls.
    /// </summary>
    public void Init()
    {
        nextControlWithinRowXMin = LAYOUT_PADDING;
        nextControlWithinRowYMin = LAYOUT_PADDING;

        SubclassInit();
    }

    /// <summary>
    /// Rebuilds the content: it drops all controls, zeroes the extents and cursors, and runs
    /// SubclassInit again through Init. bounds, windowBoxBounds, the scroll-area fields and
    /// hasInitialized keep their values.
    /// </summary>
    public void ClearAndResetWindowContent()
    {
        controls.Clear();
        freestandingButtons.Clear();
        controlXMax = 0;
        controlYMax = 0;
        nextRowOfControlsXMin = 0;
        nextRowOfControlsYMin = 0;

        nextControlWithinRowXMin = INVALID_COORDINATE_VALUE;
        nextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
        Init();
    }

    public bool HasInitialized
    {
        get { return hasInitialized; }
    }

    /// <summary>
    /// Init runs only on the first call, guarded by hasInitialized. Every call clears NeedsPreShow
    /// and then gives the subclass its SubclassPreShow hook.
    /// </summary>
    public void PreShow()
    {
        if (!hasInitialized)
        {
            Init();
            hasInitialized = true;
        }
        NeedsPreShow = false;
        SubclassPreShow();
    }
    /// <summary>
    /// Empty hooks for subclasses. PreShow calls SubclassPreShow, Render calls SubclassPreRender
    /// before any drawing, and WindowFunctionCall calls SubclassCustomRender after the controls are
    /// drawn.
    /// </summary>
    protected virtual void SubclassPreShow()
    {

    }
    protected virtual void SubclassPreRender()
    {

    }
    protected virtual void SubclassCustomRender(UnityRenderer R)
    {

    }

    /// <summary>
    /// Leaves windowBoxBounds alone, as SetSize and FillScreen also do. An already built frame
    /// keeps its old rectangle until something rebuilds it.
    /// </summary>
    protected void SetBounds(Rect ZenmevelRectangle)
    {
        bounds = ZenmevelRectangle;
    }
    protected void SetSize(int Width, int Height)
    {
        bounds = new Rect(0, 0, Width, Height);
    }
    /// <summary>
    /// Compares against rounded current coordinates and returns before touching windowBoxBounds
    /// when they match. Otherwise it moves bounds and rebuilds the padded frame, which keeps its
    /// width non-negative.
    /// </summary>
    protected void SetPosition(int NewX, int NewY)
    {
        if (NewX == Mathf.RoundToInt(bounds.x) && NewY == Mathf.RoundToInt(bounds.y))
            return; //no need to set it first
        bounds = new Rect(NewX, NewY, bounds.width, bounds.height);
        windowBoxBounds = new Rect(bounds.x - WINDOW_LEFT_PADDING, bounds.y - WINDOW_TOP_PADDING, bounds.width + WINDOW_RIGHT_PADDING + WINDOW_LEFT_PADDING,
            bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING);
    }
    /// <summary>
    /// Each axis moves toward the permitted rectangle by the smaller of the overhang and the room
    /// left on the far side, so fixing one edge never pushes the other edge out. Example: X lies 50
    /// left of PermittedRectangle.X and Right is 300 short of the permitted Right, so xAdjust is
    /// 50. If Right were only 20 short, xAdjust is 20 and the window stays partly outside. With no
    /// room, meaning the window is bigger than the permitted rectangle, there is no shift. Only one
    /// side per axis is checked, because of the else-if.
    /// </summary>
    protected void SetPositionSuchThatWillRemainFullyWithinRectangle(int NewX, int NewY, ZenmevelRectangle PermittedRectangle)
    {
        ZenmevelRectangle wouldBeBounds = ZenmevelRectangle.Create(NewX, NewY, (int)bounds.width, (int)bounds.height);

        int xAdjust = 0;
        int yAdjust = 0;

        if (wouldBeBounds.X < PermittedRectangle.X )
        {
            int overhang = PermittedRectangle.X - wouldBeBounds.X;
            if (overhang > 0 )
            {
                int theOverhangIfWePushedRightEnough = PermittedRectangle.Right - wouldBeBounds.Right;
                //so if this number is positive, there is actually a solution
                if (theOverhangIfWePushedRightEnough > 0)
                {
                    if (overhang < theOverhangIfWePushedRightEnough)
                        xAdjust = overhang;
                    else
                        xAdjust = theOverhangIfWePushedRightEnough;
                }
                 
            }
        }
        else if (wouldBeBounds.Right > PermittedRectangle.Right)
        {
            int overhang = wouldBeBounds.Right - PermittedRectangle.Right;
            if ( overhang > 0)
            {
                int theOverhangIfWePushedLeftEnough = wouldBeBounds.X - PermittedRectangle.X;
                if (theOverhangIfWePushedLeftEnough > 0)
                {
                    if (overhang < theOverhangIfWePushedLeftEnough )
                        xAdjust = -overhang;
                    else
                        xAdjust = -theOverhangIfWePushedLeftEnough;
                }
            }
        }

        if (wouldBeBounds.Y < PermittedRectangle.Y)
        {
            int overhang = PermittedRectangle.Y - wouldBeBounds.Y;
            if (overhang > 0)
            {
                int theOverhangIfWePushedDownEnough = PermittedRectangle.Bottom - wouldBeBounds.Bottom;
                //so if this number is positive, there is actually a solution
                if (theOverhangIfWePushedDownEnough > 0)
                {
                    if (overhang < theOverhangIfWePushedDownEnough)
                        yAdjust = overhang;
                    else
                        yAdjust = theOverhangIfWePushedDownEnough;
                }

            }
        }
        else if (wouldBeBounds.Bottom > PermittedRectangle.Bottom)
        {
            int overhang = wouldBeBounds.Bottom - PermittedRectangle.Bottom;
            if (overhang > 0)
            {
                int theOverhangIfWePushedUpEnough = wouldBeBounds.Y - PermittedRectangle.Y;
                if (theOverhangIfWePushedUpEnough > 0)
                {
                    if (overhang < theOverhangIfWePushedUpEnough)
                        yAdjust = -overhang;
                    else
                        yAdjust = -theOverhangIfWePushedUpEnough;
                }
            }
        }

        SetPosition(NewX + xAdjust, NewY + yAdjust);
    }
    /// <summary>
    /// SetY and SetX keep the other axis with an (int) cast, which truncates it, while the equality
    /// check uses rounding.
    /// </summary>
    public void SetY(int NewY)
    {
        if (NewY == Mathf.RoundToInt(bounds.y))
            return; //no need to set it first
        SetPosition((int)bounds.x, NewY);
    }
    public void SetX(int NewX)
    {
        if (NewX == Mathf.RoundToInt(bounds.x))
            return; //no need to set it first
        SetPosition(NewX, (int)bounds.y);
    }
    /// <summary>
    /// Changes only the size and rebuilds the frame from the current position. This makes
    /// windowBoxBounds valid, so Render will not rebuild it.
    /// </summary>
    public void SetWidth(int NewWidth)
    {
        if (NewWidth == Mathf.RoundToInt(bounds.width))
            return; //no need to set it first
        bounds.width = NewWidth;
        windowBoxBounds = new Rect(bounds.x - WINDOW_LEFT_PADDING, bounds.y - WINDOW_TOP_PADDING, bounds.width + WINDOW_RIGHT_PADDING + WINDOW_LEFT_PADDING,
            bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING);
    }
    public void SetHeight(int NewHeight)
    {
        if (NewHeight == Mathf.RoundToInt(bounds.height))
            return; //no need to set it first
        bounds.height = NewHeight;
        windowBoxBounds = new Rect(bounds.x - WINDOW_LEFT_PADDING, bounds.y - WINDOW_TOP_PADDING, bounds.width + WINDOW_RIGHT_PADDING + WINDOW_LEFT_PADDING,
            bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING);
    }

    /// <summary>
    /// Starts from the toolbar size as a minimum and takes the largest child xMax and yMax, then
    /// adds the toolbar height to the height. Example: a toolbar of 120x20 with controls reaching
    /// 300 and 150 gives 300x170; with no controls it gives 120x40. Position is kept, and the frame
    /// is resized only if it was already built.
    /// </summary>
    protected void SetFromControls()
    {
        float newWidth = toolbarSize.Width, newHeight = toolbarSize.Height;
        foreach (AbstractZenmevelControl control in controls)
        {
            if (control.childBounds.xMax > newWidth)
                newWidth = control.childBounds.xMax;
            if (control.childBounds.yMax > newHeight)
                newHeight = control.childBounds.yMax;
        }

        bounds.width = newWidth;
        bounds.height = newHeight + toolbarSize.Height;
        if (MaxAutosizeWidth > 0 && MaxAutosizeWidth < bounds.width)
            bounds.width = MaxAutosizeWidth;

        if (windowBoxBounds.width > 0)
        {
            windowBoxBounds.width = bounds.width + WINDOW_LEFT_PADDING + WINDOW_RIGHT_PADDING;
            windowBoxBounds.height = bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING;
        }
    }

    /// <summary>
    /// Centers the content in the effective display area, then shifts it up and left by the
    /// padding. Example: EffectiveLeft 0, EffectiveWidth 1280 and width 400 give x = 640 - 200 - 6
    /// = 434. Resetting windowBoxBounds to the marker makes the next framed Render rebuild the
    /// frame from these bounds.
    /// </summary>
    protected void CenterWindow()
    {
        bounds = new Rect((GameDisplay.Instance.EffectiveLeft + (GameDisplay.Instance.EffectiveWidth / 2 - bounds.width / 2)) - WINDOW_LEFT_PADDING, //negative because the padding means we want to have to move it left
            (GameDisplay.Instance.EffectiveTop + (GameDisplay.Instance.EffectiveHeight / 2 - bounds.height / 2)) - WINDOW_TOP_PADDING, //negative because the padding means we want to have to move it up
            bounds.width, bounds.height) ;
        if (windowBoxBounds.width > 0)
        {
            windowBoxBounds = new Rect(-1, -1, -1, -1);
        }
    }

    protected void FillScreen()
    {
        bounds = new Rect(GameDisplay.Instance.EffectiveLeft, GameDisplay.Instance.EffectiveTop, GameDisplay.Instance.EffectiveWidth, GameDisplay.Instance.EffectiveHeight);
    }

    /// <summary>
    /// Bounds are not resized here, so a new toolbar size only affects the window's dimensions once
    /// SetFromControls runs.
    /// </summary>
    public String ToolbarText
    {
        get { return toolbarText; }
        set
        {
            // Re-measures only when the text actually changes, and uses the same font that
            // WindowFunctionCall draws the toolbar with.
            if (toolbarText != value)
            {
                toolbarText = value;
                if (value == string.Empty)
                {
                    toolbarSize.Width = 0;
                    toolbarSize.Height = 0;
                }
                else
                {
                    toolbarSize = GameDisplay.Instance.renderer.MeasureGUIText(toolbarText, FontType.BlackSemiSmall, 1);
                }
            }
        }
    }

    /// <summary>
    /// Moves the column cursor right by the widest width recorded for the column, which already
    /// includes LAYOUT_PADDING, and returns Y to 0. Example: a column holding controls 100 and 150
    /// wide records 152, so the next column starts 152 to the right.
    /// </summary>
    protected void EndLayoutColumnAndStartAnother()
    {
        nextRowOfControlsXMin += widthOfCurrentColumn;
        widthOfCurrentColumn = 0;
        nextRowOfControlsYMin = 0;
    }

    //use a column for this row, and then it just increments the y
    protected void BeginRow()
    {
        // A row starts at the column cursor. heightOfCurrentRow then collects the tallest extent
        // of the row's controls, measured from the row top.
        addingControlsToRow = true;
        heightOfCurrentRow = 0;
        nextControlWithinRowXMin = nextRowOfControlsXMin;
        nextControlWithinRowYMin = nextRowOfControlsYMin;
    }

    /// <summary>
    /// Moves the column cursor down by the row height and widens the column to the row's width,
    /// which includes trailing padding. Example: a row at X 0 with controls 50 and 60 wide leaves
    /// the cursor at 114, so the column is at least 114 wide.
    /// </summary>
    protected void EndRow()
    {
        addingControlsToRow = false;
        nextRowOfControlsYMin += heightOfCurrentRow;
        heightOfCurrentRow = 0;

        if( widthOfCurrentColumn < (nextControlWithinRowXMin - nextRowOfControlsXMin) )
            widthOfCurrentColumn = nextControlWithinRowXMin - nextRowOfControlsXMin;

        nextControlWithinRowXMin = INVALID_COORDINATE_VALUE;
        nextControlWithinRowYMin = INVALID_COORDINATE_VALUE;
    }

    /// <summary>
    /// Only has effect inside BeginRow/EndRow, because AddControl checks the row flag before the
    /// group flag. Controls in the group stack downward at one X.
    /// </summary>
    protected void BeginVerticalGroupWithinRow()
    {
        addingControlsToVerticalGroupWithinRow = true;
        widthOfCurrentVerticalGroupWithinRow = 0;
    }

    /// <summary>
    /// Moves the row cursor right past the widest group member plus padding, and returns Y to the
    /// row top so the next control sits beside the group.
    /// </summary>
    protected void EndVerticalGroupWithinRow()
    {
        addingControlsToVerticalGroupWithinRow = false;
        nextControlWithinRowXMin += widthOfCurrentVerticalGroupWithinRow;
        widthOfCurrentVerticalGroupWithinRow = 0;
        nextControlWithinRowYMin = nextRowOfControlsYMin;
    }

    /// <summary>
    /// Layout state shared by the Begin/End pairs and AddControl. The pairs must be called in
    /// nesting order (column, then row, then vertical group) for the widths and heights to add up.
    /// </summary>
    private bool addingControlsToRow;
    private bool addingControlsToVerticalGroupWithinRow;
    private int widthOfCurrentColumn;
    private int heightOfCurrentRow;
    private int widthOfCurrentVerticalGroupWithinRow;

    //must end with the EndVerticallyScrollableArea function
    //all parameters are in terms of the window, NOT in terms of the verticallyscrollablearea
    //---------------------
    //WindowToplabelSection (windowtoolbar size)
    //XOffset, YOffset
    //ExpectedWidth, HeightOnScreen
    //inner section goes down to Offset + HeightOfInternalPlane
    //AddControls inside the inner section up until EndVerticallyScrollableArea
    private Rect vertical_ScrollAreaOnScreen = new Rect();
    /// <summary>
    /// Kept across frames, so the user's scroll survives between renders. Only
    /// BeginVerticallyScrollableArea resets it to the top.
    /// </summary>
    private Vector2 vertical_CurrentScrollPosition = Vector2.zero;
    private Rect vertical_ScrollAreaInternalPlane = new Rect();
    /// <summary>
    /// Indices into controls compared against the render loop index: the first starts
    /// GUI.BeginScrollView and the last ends it. -1 means no scroll area. One set of fields means
    /// one scroll area per window.
    /// </summary>
    private int vertical_ScrollAreaFirstEnclosedControlIndex = -1;
    protected int vertical_ScrollAreaLastEnclosedControlIndex = -1;
    private int vertical_currentScrollableAreaMaxY = -1;
    private int vertical_savedForScroll_nextRowOfControlsXMin = -1;
    private int vertical_savedForScroll_nextRowOfControlsYMin = -1;
    /// <summary>
    /// When true, AddControl logs the cursor values and each computed child rectangle to the Unity
    /// console.
    /// </summary>
    protected bool OutputBoundsComputationDebug;
protected GUIStyle OverrideGUIStyle;
    
//ExpectedWidth should include room for the scroll bar on the window itself
//HeightOnScreen should include the height of windows' toolbar, and controls that come before the scrollable area
protected void BeginVerticallyScrollableArea(int XOffset, int YOffset, int ExpectedWidth, int HeightOnScreen, int HeightOfInternalPlane)
    {
        // The area's bottom is the column Y before padding plus HeightOnScreen plus
        // LAYOUT_PADDING. EndVerticallyScrollableArea later writes it into controlYMax.
        vertical_CurrentScrollPosition = Vector2.zero;
        vertical_currentScrollableAreaMaxY = nextRowOfControlsYMin + HeightOnScreen + LAYOUT_PADDING;

        nextRowOfControlsYMin += LAYOUT_PADDING; //so we're inside the bounds a smidgen
        vertical_ScrollAreaOnScreen = new Rect(XOffset, YOffset, ExpectedWidth, HeightOnScreen);

        //the height here should be equal to or less than the height on screen
        vertical_ScrollAreaInternalPlane = new Rect(0, YOffset, ExpectedWidth-/*20 for scroll bar*/20, HeightOfInternalPlane);

        // The next control added gets this index, so rendering opens the scroll view just before
        // it.
        vertical_ScrollAreaFirstEnclosedControlIndex = controls.Count;

        //then we need to temporarily save the row handling state, and set them all to zero
        vertical_savedForScroll_nextRowOfControlsXMin = nextRowOfControlsXMin;
        // Only the within-row cursors are zeroed. The column cursors keep their values, with Y
        // already advanced by LAYOUT_PADDING, so controls added outside a row continue from there.
        nextControlWithinRowXMin = 0;

        vertical_savedForScroll_nextRowOfControlsYMin = nextRowOfControlsYMin;
        nextControlWithinRowYMin = 0;
    }

    protected void EndVerticallyScrollableArea()
    {
        // Overwrites any earlier controlYMax with the area's bottom, even when controls placed
        // before it reached lower.
        controlYMax = vertical_currentScrollableAreaMaxY;
        // If no control was added since the Begin call, this index ends up one below the first
        // enclosed index.
        vertical_ScrollAreaLastEnclosedControlIndex = controls.Count - 1;
        //then we need to do destruction on the fake row handling
        nextRowOfControlsXMin = vertical_savedForScroll_nextRowOfControlsXMin;
        vertical_savedForScroll_nextRowOfControlsXMin = -1;

        // The column resumes below the on-screen area. Example: column Y 40 at Begin is saved as
        // 42, and a height of 200 gives 42 + 200 + 10 = 252.
        nextRowOfControlsYMin = vertical_savedForScroll_nextRowOfControlsYMin 
            + ((int)vertical_ScrollAreaOnScreen.height) + 10; //give a little buffer
        vertical_savedForScroll_nextRowOfControlsYMin = -1;
    }

    protected void AmendVerticallyScrollableYOffset(int CorrectedYOffset)
    {
        vertical_ScrollAreaOnScreen.y = CorrectedYOffset;
        vertical_ScrollAreaInternalPlane.y = CorrectedYOffset;
    }

    //Necessary if you add a control after the end of the vertically scrolling area that changes its internal height
    protected void AmendVerticallyScrollableAreaHeightOfInternalPlane(int CorrectedHeightOfInternalPlane)
    {
        // Only the internal plane's height changes, which sets how far the scroll view can scroll.
        // The on-screen rectangle is unchanged.
        vertical_ScrollAreaInternalPlane.height = CorrectedHeightOfInternalPlane;
    }

    /// <summary>
    /// Three placement modes. Outside a row, controls stack down the column. In a row, they run
    /// rightward. In a vertical group, they stack down within the row. Example in a row starting at
    /// (0, 10): a 50x20 control goes to (0, 10) with the cursor at 52 and row height 22; a
    /// following 60x30 control goes to (52, 10) with the cursor at 114 and row height 32.
    /// </summary>
    void AddControl(AbstractZenmevelControl ControlToAdd, int Width, int Height)
    {
        if (ControlToAdd is ZenmevelTextbox || ControlToAdd is ZenmevelMultilineTextbox)
        {
            ContainsTextbox = true;
        }
        if (OutputBoundsComputationDebug) UnityEngine.Debug.Log("Start");
        if (OutputBoundsComputationDebug) UnityEngine.Debug.Log(nextRowOfControlsXMin);
        if (OutputBoundsComputationDebug) UnityEngine.Debug.Log(nextRowOfControlsYMin);
        if (OutputBoundsComputationDebug) UnityEngine.Debug.Log(nextControlWithinRowXMin);
        if (OutputBoundsComputationDebug) UnityEngine.Debug.Log(nextControlWithinRowYMin);



        int xmin, ymin;

        if (!addingControlsToRow)
        {
            xmin = nextRowOfControlsXMin;
            ymin = nextRowOfControlsYMin;
            nextRowOfControlsYMin += (Height + LAYOUT_PADDING);
            if( widthOfCurrentColumn < (Width + LAYOUT_PADDING) )
                widthOfCurrentColumn = Width + LAYOUT_PADDING;
        }
        else if (!addingControlsToVerticalGroupWithinRow)
        {
            // The row height is measured from the row top, so a control placed lower, after a
            // vertical group, still counts its full bottom edge.
            xmin = nextControlWithinRowXMin;
            ymin = nextControlWithinRowYMin;
            nextControlWithinRowXMin += (Width + LAYOUT_PADDING);
            if (heightOfCurrentRow < (ymin - nextRowOfControlsYMin + Height + LAYOUT_PADDING))
                heightOfCurrentRow = ymin - nextRowOfControlsYMin + Height + LAYOUT_PADDING;
        }
        else
        {
            // Unlike the row branch, the row height here counts the control's bottom without the
            // trailing LAYOUT_PADDING.
            xmin = nextControlWithinRowXMin;
            ymin = nextControlWithinRowYMin;
            nextControlWithinRowYMin += (Height + LAYOUT_PADDING);
            if (widthOfCurrentVerticalGroupWithinRow < (Width + LAYOUT_PADDING))
                widthOfCurrentVerticalGroupWithinRow = Width + LAYOUT_PADDING;

            if (heightOfCurrentRow < (ymin - nextRowOfControlsYMin) + Height)
                heightOfCurrentRow = ymin - nextRowOfControlsYMin + Height;
        }

        Rect childBounds = new Rect(xmin, ymin, Width, Height);
        if (OutputBoundsComputationDebug) UnityEngine.Debug.Log(childBounds);
        ControlToAdd.SetBounds(childBounds);

        // The extents are read back from childBounds after SetBounds, so they reflect whatever the
        // control stored.
        if (ControlToAdd.childBounds.xMax > controlXMax)
            controlXMax = ControlToAdd.childBounds.xMax;
        if (ControlToAdd.childBounds.yMax > controlYMax)
            controlYMax = ControlToAdd.childBounds.yMax;
        
        controls.Add(ControlToAdd);
        if (OutputBoundsComputationDebug) UnityEngine.Debug.Log("Stop");
    }

    protected ZenmevelLabel AddLabel(int Width, int Height, String Text)
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText(Text, FontType.LightNormal);
        AddControl(label, Width, Height);
        return label;
    }
    protected ZenmevelLabel AddLabel(int Width, int Height, String Text, FontType FontType)
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText(Text, FontType);
        AddControl(label, Width, Height);
        return label;
    }
    protected ZenmevelLabel AddLabel(int Width, int Height, String Text, FontType FontType, int BorderOffset)
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText(Text, FontType, BorderOffset);
        AddControl(label, Width, Height);
        return label;
    }
    
    /// <summary>
    /// Width is the measured text plus WINDOW_LEFT_PADDING, and height is fixed at 26 whatever the
    /// font. The overload below does the same with a chosen font.
    /// </summary>
    protected ZenmevelLabel AddAutosizedOneLineLabel(String Text)
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText(Text, FontType.LightNormal);
        ZenmevelSize size = label.GetTextSize();
        AddControl(label, size.Width + WINDOW_LEFT_PADDING, 26);
        return label;
    }
    protected ZenmevelLabel AddAutosizedOneLineLabel(String Text, FontType FontType)
    {
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText(Text, FontType);
        ZenmevelSize size = label.GetTextSize();
        AddControl(label, size.Width + WINDOW_LEFT_PADDING, 26);
        return label;
    }
    /// <summary>
    /// Measures with MaximumWidth as the wrapping width before creating the label, then pads the
    /// width by the left padding and the height by the top padding.
    /// </summary>
    protected ZenmevelLabel AddAutosizedMultiLineLabel(String Text, FontType FontType, int MaximumWidth)
    {
        ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureTextViaRenderer(Text, FontType, MaximumWidth);
        ZenmevelLabel label = new ZenmevelLabel();
        label.SetText(Text, FontType);
        AddControl(label, size.Width + WINDOW_LEFT_PADDING, size.Height + WINDOW_TOP_PADDING);
        return label;
    }

    protected ZenmevelTextbox AddTextbox(int Width, int Height, String InitialText)
    {
        ZenmevelTextbox textbox = new ZenmevelTextbox();
        textbox.SetText(InitialText);
        AddControl(textbox, Width, Height);
        return textbox;
    }

    protected ZenmevelMultilineTextbox AddMultilineTextbox(int Width, int Height, String InitialText)
    {
        ZenmevelMultilineTextbox multilineTextbox = new ZenmevelMultilineTextbox();
        AddControl(multilineTextbox, Width, Height);
        multilineTextbox.SetText(InitialText);
        return multilineTextbox;
    }

    protected ZenmevelButton AddButton(int Width, int Height, String Text, ZenmevelButtonClickDelegate ClickDelegate)
    {
        ZenmevelButton button = new ZenmevelButton();
        button.SetText(Text);
        button.SetClickDelegate(ClickDelegate);
        AddControl(button, Width, Height);
        return button;
    }

    /// <summary>
    /// Default size is 200x60. A negative ButtonStyle keeps the button's default style and size.
    /// Any non-negative index takes that style from the current skin, and only
    /// STYLE_FREESTANDING_SMALL_BUTTON changes the size, to 134x44.
    /// </summary>
    protected ZenmevelButton AddFreestandingButton(string Text, int ButtonStyle, Color TextBorderColor, ZenmevelButtonClickDelegate ClickDelegate)
    {
        ZenmevelButton button = new ZenmevelButton();
        button.FontType = FontType.BlackSemiSmall;
        button.DoesFontIncludeCorners = true;
        button.FontBorderOffset = 2;
        button.TextOffset.Y = 2;
        button.TextBorderColor = TextBorderColor;
        button.SetText(Text);
        button.SetClickDelegate(ClickDelegate);

        int width = 200, height = 60;
        if( ButtonStyle >= 0 )
        {
            button.Style = MainCameraLogic.Instance.CurrentSkin.customStyles[ButtonStyle];
            switch ( ButtonStyle )
            {
                case GameDisplay.STYLE_FREESTANDING_SMALL_BUTTON:
                    //green button
                    width = 134;
                    height = 44;
                    break;
            }
        }

        // Placed by the same layout cursor as any other control, so its position depends on the
        // row and column state at the moment of the call.
        freestandingButtons.Add(button);
        AddControl(button, width, height);
        return button;
    }

    protected ZenmevelCustomButton AddCustomButton(int Width, int Height)
    {
        ZenmevelCustomButton button = new ZenmevelCustomButton();
        AddControl(button, Width, Height);
        return button;
    }

    protected ZenmevelToggle AddToggle(int Width, int Height, String LabelText, ZenmevelToggleChangedDelegate ChangedDelegate)
    {
        ZenmevelToggle toggle = new ZenmevelToggle();
        toggle.SetLabelText(LabelText);
        toggle.SetChangedDelegate(ChangedDelegate);        
        AddControl(toggle, Width, Height);
        return toggle;
    }
    /// <summary>
    /// A fixed 20x20 toggle with empty label text.
    /// </summary>
    protected ZenmevelToggle AddSimpleToggle(ZenmevelToggleChangedDelegate ChangedDelegate)
    {
        ZenmevelToggle toggle = new ZenmevelToggle();
        toggle.SetLabelText(string.Empty);
        toggle.SetChangedDelegate(ChangedDelegate);
        AddControl(toggle, 20, 20);
        return toggle;
    }
    /// <summary>
    /// Height is used both as the control's layout height and as the per-item height.
    /// </summary>
    protected ZenmevelSingleSelectDropdown<ItemType> AddSingleSelect<ItemType>(int Width, int Height, IEnumerable<ItemType> Items, ZenmevelSingleSelectSelectionChangedDelegate<ItemType> SelectionChangedDelegate, ZenmevelSingleSelectItemDelegate<ItemType> ItemDelegate)
    {
        ZenmevelSingleSelectDropdown<ItemType> dropdown = new ZenmevelSingleSelectDropdown<ItemType>();
        dropdown.SetItems(Items);
        dropdown.SetSelectionChangedDelegate(SelectionChangedDelegate);
        dropdown.SetItemDelegate(ItemDelegate);
        dropdown.SetHeightPerItem(Height);
        AddControl(dropdown, Width, Height);
        return dropdown;
    }

    protected ZenmevelHorizontalSlider<ItemType> AddHorizontalSlider<ItemType>(int Width, int Height, int ValueDisplayWidth, IEnumerable<ItemType> Items, ZenmevelHorizontalSliderSelectionChangedDelegate<ItemType> SelectionChangedDelegate, ZenmevelHorizontalSliderItemDelegate<ItemType> ItemToGUIContentDelegate)
    {
        ZenmevelHorizontalSlider<ItemType> slider = new ZenmevelHorizontalSlider<ItemType>();
        slider.SetItems(Items);
        slider.SetValueDisplayWidth(ValueDisplayWidth);
        slider.SetSelectionChangedDelegate(SelectionChangedDelegate);
        slider.SetItemDelegate(ItemToGUIContentDelegate);
        AddControl(slider, Width, Height);
        return slider;
    }

    //This allows too-long lists for now
    //row height is the height per row
    protected ZenmevelButtonSet<ItemType> AddButtonSet<ItemType>(int Width, int Height, int HeightPerItem, IEnumerable<ItemType> Items, ZenmevelButtonSetItemClicked<ItemType> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<ItemType> ItemToStringDelegate)
    {
        //allow for some amount of scrollbar width that will be added automatically
        Width += 20;

        // The control is placed 20 wider than requested, so the layout cursor and column width
        // move by Width + 20 + LAYOUT_PADDING. The same applies to the toggle sets and grid below.
        ZenmevelButtonSet<ItemType> buttonSet = new ZenmevelButtonSet<ItemType>();
        buttonSet.SetItems(Items);
        buttonSet.SetItemClickedDelegate(ItemClickedDelegate);
        buttonSet.SetItemToGUIContentDelegate(ItemToStringDelegate);
        buttonSet.SetHeightPerItem(HeightPerItem);
        AddControl(buttonSet, Width, Height);
        return buttonSet;
    }

    protected ZenmevelButtonToggleSet<ItemType> AddButtonToggleSet<ItemType>(int Width, int Height, ZenmevelSize SizePerItem, IEnumerable<ItemType> Items, ZenmevelButtonSetItemClicked<ItemType> ItemClickedDelegate, ZenmevelButtonSetItemToGUIContentDelegate<ItemType> ItemToGUIContentDelegate)
    {
        //allow for some amount of scrollbar width that will be added automatically
        Width += 20;

        ZenmevelButtonToggleSet<ItemType> buttonSet = new ZenmevelButtonToggleSet<ItemType>();
        buttonSet.SetItems(Items);
        buttonSet.SetItemClickedDelegate(ItemClickedDelegate);
        buttonSet.SetItemToGUIContentDelegate(ItemToGUIContentDelegate);
        buttonSet.SetSizePerItem(SizePerItem);
        AddControl(buttonSet, Width, Height);
        return buttonSet;
    }

    protected ZenmevelMutiSelectToggleSet<ItemType> AddZenmevelMultiSelectToggleSet<ItemType>(int Width, int Height, int HeightPerItem, IEnumerable<ItemType> Items, ZenmevelMultiSelectionChangedDelegate<ItemType> SelectionChangedDelegate, ZenmevelItemToGUIContentDelegate<ItemType> ItemToContentDelegate, ZenmevelItemMouseoverDelegate<ItemType> ItemMouseoverDelegate)
    {
        //allow for some amount of scrollbar width that will be added automatically
        Width += 20;

        ZenmevelMutiSelectToggleSet<ItemType> multiSelectToggleSet = new ZenmevelMutiSelectToggleSet<ItemType>();
        multiSelectToggleSet.SetItems(Items);
        multiSelectToggleSet.SetSelectionChangedDelegate(SelectionChangedDelegate);
        multiSelectToggleSet.SetItemToGUIContentDelegate(ItemToContentDelegate);
        multiSelectToggleSet.SetItemMouseoverDelegate(ItemMouseoverDelegate);
        multiSelectToggleSet.SetHeightPerItem(HeightPerItem);
        AddControl(multiSelectToggleSet, Width, Height);
        return multiSelectToggleSet;
    }

    //no items get set in here -- you want to do that separately afterwards
    protected ZenmevelGrid AddZenmevelGrid(int Width, int Height)
    {
        //allow for some amount of scrollbar width that will be added automatically
        Width += 20;

        ZenmevelGrid grid = new ZenmevelGrid();
        AddControl(grid, Width, Height);
        return grid;
    }

    /// <summary>
    /// Repositions every control in screen coordinates (EffectiveLeft and EffectiveTop are added)
    /// as a staircase rising up and to the left from Bottom and Right. The loop starts from the
    /// last control in the list, so that control sits lowest and furthest right. It overwrites the
    /// positions AddControl gave.
    /// </summary>
    protected void StaggerControlsFromBottomBottomRight(int Bottom, int Right, int UpperMin, int XSpacer, int YSpacer, int ControlWidth, int ControlHeight, bool UseMainMenuOffsets, bool GroupControlPairsOnSameRow, bool IgnoreInvisibleControls)
    {
        if (controls.Count == 0)
            return;
        // UpperMin is forced to at least 160, and Bottom and Right are kept at least 5 inside the
        // effective display.
        if (UpperMin < 160)
            UpperMin = 160;

        if (Bottom > GameDisplay.Instance.EffectiveHeight - 5)
            Bottom = GameDisplay.Instance.EffectiveHeight - 5;
        if (Right > GameDisplay.Instance.EffectiveWidth - 5)
            Right = GameDisplay.Instance.EffectiveWidth - 5;

        // The title-menu alignment shifts the top limit and the right edge, and Bottom is kept at
        // least 10 above the bottom buttons.
        if (UseMainMenuOffsets)
        {
            if (GameTheme.TitleMenu != null)
            {
                UpperMin -= GameTheme.TitleMenu.AlignY;
                Right += GameTheme.TitleMenu.AlignX;
            }
            if (Bottom > GameDisplay.Instance.bottomButtonMinY - 10)
                Bottom = GameDisplay.Instance.bottomButtonMinY - 10;
        }

        int stepY = 0;

        // If the horizontal steps would run past 10 from the left, XSpacer shrinks to fit.
        // Example: Right 500, ControlWidth 200, 10 controls and XSpacer 40 give stepX -100.
        // XSpacer becomes 290 / 10 = 29 and stepX becomes 10.
        int stepX = Right - ControlWidth - controls.Count * XSpacer;
        if (stepX < 10)
        {
            XSpacer = (Right - ControlWidth - 10) / controls.Count;
            stepX = Right - ControlWidth - controls.Count * XSpacer;
            if (stepX < 10)
                stepX = 10;
        }

        //first, compute the size that this will have, including bottom offset
        int totalHeight = 0;
        bool isFirstOfPair = true;

        float maxHeightOfPair = 0;
        // First pass only totals the heights. In pair mode each pair contributes the taller of its
        // two, and a final unpaired control adds nothing.
        foreach ( AbstractZenmevelControl control in controls )
        {
            if (IgnoreInvisibleControls && !control.IsVisible)
            {
                continue;
            }

            if ( GroupControlPairsOnSameRow )
            {
                if ( isFirstOfPair )
                {
                    maxHeightOfPair = control.childBounds.height;
                    isFirstOfPair = false;
                }
                else
                {
                    if (maxHeightOfPair < control.childBounds.height)
                        maxHeightOfPair = control.childBounds.height;
                    totalHeight += Mathf.RoundToInt(maxHeightOfPair);
                    isFirstOfPair = true;
                }

            }
            else
            {
                totalHeight += Mathf.RoundToInt(control.childBounds.height);
            }
        }

        // Free vertical space is shared per control, with a floor of 1, and YSpacer is capped by
        // it. controls.Count here includes controls skipped as invisible.
        stepY = (Bottom - UpperMin - totalHeight) / controls.Count;
        if (stepY < 1)
            stepY = 1;

        if (stepY < YSpacer)
            YSpacer = stepY;

        int totalRequestedHeight = totalHeight + YSpacer * (GroupControlPairsOnSameRow ? controls.Count / 2 : controls.Count);
        // When the stack needs less than the available span, Bottom rises by half the slack, which
        // centers the stack between UpperMin and Bottom.
        if (totalRequestedHeight < (Bottom - UpperMin))
            Bottom -= (Bottom - UpperMin - (totalRequestedHeight)) / 2;

        stepX = Right - ControlWidth;
        int yOffset = Bottom;
        AbstractZenmevelControl zenmevelCont;
        //do this loop in reverse so the first-added is at the bottom
        AbstractZenmevelControl zenmevelPrev = null;
        isFirstOfPair = true;
        // In pair mode, the first control of each pair takes a new step. The second sits on the
        // same Y, placed to the right of the first by its width plus WINDOW_LEFT_PADDING, and only
        // then do X and Y step.
        for (int i = controls.Count - 1; i >= 0; i-- )
        {
            zenmevelCont = controls[i];
            if (IgnoreInvisibleControls && !zenmevelCont.IsVisible)
            {
                continue;
            }
            if (GroupControlPairsOnSameRow)
            {
                if (isFirstOfPair)
                {
                    yOffset -=  Mathf.RoundToInt(zenmevelCont.childBounds.height);
                    zenmevelCont.childBounds.x = GameDisplay.Instance.EffectiveLeft + stepX;
                    zenmevelCont.childBounds.y = GameDisplay.Instance.EffectiveTop + yOffset;
                    isFirstOfPair = false;
                }
                else
                {
                    if (zenmevelPrev == null)
                    {
                        zenmevelCont.childBounds.x = GameDisplay.Instance.EffectiveLeft + stepX;
                    }
                    else
                    {
                        zenmevelCont.childBounds.x = GameDisplay.Instance.EffectiveLeft + stepX + WINDOW_LEFT_PADDING + zenmevelPrev.childBounds.width;
                    }

                    zenmevelCont.childBounds.y = GameDisplay.Instance.EffectiveTop + yOffset;
                    stepX -= XSpacer;
                    yOffset -= YSpacer;
                    isFirstOfPair = true;
                }
            }
            else
            {
                yOffset -= Mathf.RoundToInt(zenmevelCont.childBounds.height);
                zenmevelCont.childBounds.x = GameDisplay.Instance.EffectiveLeft + stepX;
                zenmevelCont.childBounds.y = GameDisplay.Instance.EffectiveTop + yOffset;
                stepX -= XSpacer;
                yOffset -= YSpacer;
            }
            zenmevelPrev = zenmevelCont;
        }
    }

    //assuming we're using this gui on top of a set of other gui like maincameralogic gui
    //we don't want hover states to get hit when we don't intend them to
    private Vector3 lastMousePositionFromTopLeft = new Vector3();

    //This is the main driver for rendering this window.  Assuming IsVisible is "yes", this is getting called in a loop
    public void Render(Vector3 MousePositionFromTopLeft)
    {
        // Focus requested by SetFocus is applied here, during the GUI pass, and then cleared.
        if ( ShouldSetFocusOnNextRender )
        {
            UnityEngine.GUI.FocusWindow(WindowID);
            ShouldSetFocusOnNextRender = false;
        }
        // While any background shaker exists, or any game-over board still has victories to count,
        // win effects or stream explosions, nothing is drawn this frame, not even the mouse
        // position update.
        if (SkipsRenderDuringGameOverAnimations)
        {
            if (GameDisplay.Instance.CurrentBackgroundShaker != null)
                return;
            foreach (GameBoard board in Game.Instance.GameBoards)
            {
                if (!board.IsGameOver)
                    continue;
                if (board.VictoryCountRemaining > 0)
                    return;
                if (board.WinEffects.Count > 0)
                    return;
                if (board.StreamExplosions.Count > 0)
                    return;
            }
        }
        // Saved for WindowFunctionCall, which passes it to each control and converts it into
        // scroll-area coordinates.
        lastMousePositionFromTopLeft = MousePositionFromTopLeft;

        SubclassPreRender();

        // Darkness mode recenters the content, covers the whole actual screen with the darkness
        // style, and lets WindowFunctionCall center the content inside that box. bounds is not set
        // from the box afterwards.
        if (IsCenteredDarkness)
        {
            CenterWindow();
            windowBoxBounds = new Rect(0, 0, GameDisplay.Instance.ActualWidth, GameDisplay.Instance.ActualHeight);
            if (windowFunction == null)
                windowFunction = WindowFunctionCall;
            windowBoxBounds = UnityEngine.GUI.Window(WindowID, windowBoxBounds, windowFunction, string.Empty, MainCameraLogic.Instance.CurrentSkin.customStyles[GameDisplay.STYLE_PANEL_DARKNESS]);

            if (IsAlwaysOnTop)
                UnityEngine.GUI.BringWindowToFront(WindowID);
            else
                UnityEngine.GUI.BringWindowToBack(WindowID);
        }
        else if (IsWindowBackgroundDrawn)
        {
            // Rebuilds the frame when it holds the negative-width marker, for example after
            // CenterWindow.
            if (windowBoxBounds.width < 0)
            {
                windowBoxBounds = new Rect(bounds.x - WINDOW_LEFT_PADDING, bounds.y - WINDOW_TOP_PADDING, bounds.width + WINDOW_LEFT_PADDING + WINDOW_RIGHT_PADDING,
             bounds.height + WINDOW_TOP_PADDING + WINDOW_BOTTOM_PADDING);
            }

            if (windowFunction == null)
                windowFunction = WindowFunctionCall;
            // GUI.Window returns the frame after any drag. The content position is then taken back
            // from it by adding the padding, so dragging the frame to (300, 200) puts bounds at
            // (306, 206).
            if (OverrideGUIStyle != null)
                windowBoxBounds = UnityEngine.GUI.Window(WindowID, windowBoxBounds, windowFunction, string.Empty, OverrideGUIStyle);
            else
                windowBoxBounds = UnityEngine.GUI.Window(WindowID, windowBoxBounds, windowFunction, string.Empty);

            if (IsAlwaysOnTop)
                UnityEngine.GUI.BringWindowToFront(WindowID);
            else
                UnityEngine.GUI.BringWindowToBack(WindowID);

            //now we compute backwards, actually
            bounds.x = windowBoxBounds.x + WINDOW_LEFT_PADDING;
            bounds.y = windowBoxBounds.y + WINDOW_TOP_PADDING;
        }
        else
        {
            // Passing -1 as the ID makes the WindowID >= 0 check in WindowFunctionCall fail, so no
            // DragWindow call is made.
            WindowFunctionCall(-1); //so that at least the content doesn't get DragWindow'ed
        }
    }
    /// <summary>
    /// When true, a growth in control extents during rendering resizes the window from its
    /// controls. It then shifts the window left and up by half the growth, so it grows around its
    /// center.
    /// </summary>
    protected bool ShouldRepositionAutomaticallyWithChangeInControlSize
    {
        get { return shouldRepositionAutomaticallyWithChangeInControlSize; }
        set { shouldRepositionAutomaticallyWithChangeInControlSize = value; }
    }
    private bool shouldRepositionAutomaticallyWithChangeInControlSize = false;

    /// <summary>
    /// Runs with coordinates local to the window box. The WindowID parameter hides the field, so
    /// the drag check at the end tests the value passed in.
    /// </summary>
    private void WindowFunctionCall(int WindowID)
    {
        // The toolbar strip spans the content width and is as tall as the text plus the top
        // padding, and it also serves as the drag handle.
        Rect toolbarBounds = new Rect(0, 0, bounds.width, toolbarSize.Height + WINDOW_TOP_PADDING);
        if (IsCenteredDarkness)
        {
            // Centers within the full-screen darkness box. Example: box width 1280, bounds width
            // 400 and CenteringOffsetX 0 give an offset of 440.
            toolbarBounds.x += ((windowBoxBounds.width + CenteringOffsetX - bounds.width) / 2);
            toolbarBounds.y += ((windowBoxBounds.height - bounds.height) / 2);
        }

        //draw the top bar
        if (IsWindowBackgroundDrawn && toolbarText != String.Empty)
            ZenmevelGUIManager.Instance.DrawTextViaRenderer(toolbarBounds, toolbarText, FontType.BlackSemiSmall, true, true);

        // Culling rectangle: a control is drawn only if its rectangle, shifted by any scroll,
        // touches (0, 0, width, height).
        Rect BackgroundBounds = new Rect(0, 0, bounds.width, bounds.height);
        // Control area offset by the left padding and by the toolbar plus top padding. It is
        // passed to each control's Render as its area.
        Rect controlBounds = new Rect(WINDOW_LEFT_PADDING, toolbarSize.Height + WINDOW_TOP_PADDING, bounds.width, bounds.height);

        if (IsCenteredDarkness)
        {
            controlBounds.x = (windowBoxBounds.width + CenteringOffsetX - bounds.width) / 2;
            controlBounds.y = (windowBoxBounds.height - bounds.height) / 2;
        }

        bool anyControlsChangedWhileRendering = true;
        //let's keep where we were just to protect ourselves; could cause odd behaviors, but better than hard freezing 
        float xBeforeRenders = controlXMax;
        float yBeforeRenders = controlYMax;

        AbstractZenmevelControl zenmevelCont;
        
        Vector2 lastMousePos = lastMousePositionFromTopLeft;
        Vector2 adjustedmousePos = lastMousePos;
        float currentScrollYOffsetIfWithinScrollableArea = 0;
        Rect controlRectangle = new Rect();
        Rect currentFullyQualifiedScrollArea = controlBounds;
        Rect vert_OnscreenArea = new Rect();
        for (int i = 0; i < controls.Count; i++)
        {
            zenmevelCont = controls[i];
            #region vertical scrollarea support
            if (i == vertical_ScrollAreaFirstEnclosedControlIndex)
            {
                Rect adjustedScrollOnScreen = new Rect(vertical_ScrollAreaOnScreen.x, vertical_ScrollAreaOnScreen.y, vertical_ScrollAreaOnScreen.width,
                    vertical_ScrollAreaOnScreen.height);
                adjustedScrollOnScreen.x += controlBounds.x;
                adjustedScrollOnScreen.y += controlBounds.y;
                // The on-screen scroll rectangle is offset into the content area, and the returned
                // scroll position is stored for the next frame.
                vertical_CurrentScrollPosition = UnityEngine.GUI.BeginScrollView(adjustedScrollOnScreen, vertical_CurrentScrollPosition, vertical_ScrollAreaInternalPlane);
                currentScrollYOffsetIfWithinScrollableArea = vertical_CurrentScrollPosition.y;
                currentFullyQualifiedScrollArea = vertical_ScrollAreaInternalPlane;
                // Converts the mouse into internal-plane coordinates. Example: mouse y 300,
                // adjusted on-screen y 100, scroll 50 and plane y 40 give 300 + 50 - 100 + 40 =
                // 290.
                adjustedmousePos = lastMousePos;
                adjustedmousePos.y += vertical_CurrentScrollPosition.y;
                adjustedmousePos.x -= adjustedScrollOnScreen.x;
                adjustedmousePos.y -= adjustedScrollOnScreen.y;
                adjustedmousePos.x += vertical_ScrollAreaInternalPlane.x;
                adjustedmousePos.y += vertical_ScrollAreaInternalPlane.y;

                vert_OnscreenArea = vertical_ScrollAreaOnScreen;
                vert_OnscreenArea.height -= 40; //scuzzy little fudge factor so that we don't try to process ones that are too close to the end of the scrollzone

            }
            #endregion
            controlRectangle.x = zenmevelCont.childBounds.x;
            // Only the culling test subtracts the scroll offset. The control itself is given the
            // scroll position and does its own offsetting.
            controlRectangle.y = zenmevelCont.childBounds.y - currentScrollYOffsetIfWithinScrollableArea;
            controlRectangle.width = zenmevelCont.childBounds.width;
            controlRectangle.height = zenmevelCont.childBounds.height;

            if ( zenmevelCont.IsVisible && DoZenmevelRectanglesIntersect(BackgroundBounds, controlRectangle))
            {
                zenmevelCont.LastDrawnInWindow = this;
                zenmevelCont.Render(currentFullyQualifiedScrollArea, vertical_CurrentScrollPosition, adjustedmousePos);
                // Extents grow only when an edge moves out by more than 1, so changes of a pixel
                // or less are ignored. Invisible or culled controls never update them.
                if (zenmevelCont.childBounds.xMax - controlXMax > 1)
                {
                    anyControlsChangedWhileRendering = true;
                    this.controlXMax = zenmevelCont.childBounds.xMax;
                }
                if (zenmevelCont.childBounds.yMax - controlYMax > 1)
                {
                    anyControlsChangedWhileRendering = true;
                    this.controlYMax = zenmevelCont.childBounds.yMax;
                }
            }

            #region vertical scrollarea support
            // Ends the scroll view after its last enclosed control and goes back to window-space
            // mouse, area and offset for any later controls. Begin and End depend only on the
            // index, so they pair up whatever the visibility.
            if (i == vertical_ScrollAreaLastEnclosedControlIndex)
            {
                //temporarily pull out of scrollzone since we're done the scroll zone temporarily
                UnityEngine.GUI.EndScrollView();
                adjustedmousePos = lastMousePos;
                currentFullyQualifiedScrollArea = controlBounds;


                currentScrollYOffsetIfWithinScrollableArea = 0;
            }
            #endregion
        }

        // The shared renderer is created on demand before the subclass's custom drawing.
        if (GameDisplay.Instance.renderer == null)
            GameDisplay.Instance.renderer = new UnityRenderer();
        SubclassCustomRender(GameDisplay.Instance.renderer);

        if (anyControlsChangedWhileRendering && ShouldRepositionAutomaticallyWithChangeInControlSize)
        {
            SetFromControls();
            // Example: controlXMax growing from 300 to 340 shifts bounds.x left by 20.
            bounds.x -= (controlXMax - xBeforeRenders) / 2;
            bounds.y -= (controlYMax - yBeforeRenders) / 2;
        }

        // With toolbar text, only the toolbar strip drags the window; without it, the whole window
        // does. Darkness mode and the frameless path never drag.
        if (IsWindowBackgroundDrawn && !IsCenteredDarkness && WindowID >= 0)
        {
            if (toolbarText != String.Empty)
                UnityEngine.GUI.DragWindow(toolbarBounds);
            else
                UnityEngine.GUI.DragWindow();
        }
    }
    /// <summary>
    /// Comparisons are strict, so rectangles that only share an edge count as intersecting. A
    /// rectangle ending at x 100 meets one starting at 100.
    /// </summary>
    static bool DoZenmevelRectanglesIntersect(Rect ZenmevelRectangle1, Rect ZenmevelRectangle2)
    {
        //we don't directly use ZenmevelRectangle1.Right, etc, because those are -1
        if (ZenmevelRectangle1.xMax < ZenmevelRectangle2.xMin || ZenmevelRectangle2.xMax < ZenmevelRectangle1.xMin)
            return false;
        if (ZenmevelRectangle1.yMax < ZenmevelRectangle2.yMin || ZenmevelRectangle2.yMax < ZenmevelRectangle1.yMin)
            return false;
        return true;
    }

    /// <summary>
    /// Wraps the text at ScrollAreaWidth - 40 and adds the label through AddLabel, so the layout
    /// cursors still advance. It then overrides the position: x is centered in ScrollAreaWidth and
    /// y is taken from nextY. Example: width 400 and a label 300 wide give x 50. nextY 10, height
    /// 24 and padding 4 leave nextY at 38.
    /// </summary>
    protected ZenmevelLabel AddSizedLabelForScrollArea(string Text, FontType FType, int ScrollAreaWidth, Color InnerColor, Color OuterColor, int PaddingAmount, ref float nextY)
    {
        ZenmevelSize size = ZenmevelGUIManager.Instance.MeasureTextViaRenderer(Text, FType, ScrollAreaWidth - 40);
        ZenmevelLabel label = AddLabel(size.Width, size.Height, Text, FType);
        label.childBounds.x = (ScrollAreaWidth - label.childBounds.width) / 2;
        label.childBounds.y = nextY;
        label.InnerColor = InnerColor;
        label.OuterColor = OuterColor;
        nextY = label.childBounds.yMax + PaddingAmount;
        return label;
    }


    ///////////////
    /////Focus Management
    //////////////
    public void SetFocus()
    {
        // Deferred: the next Render calls GUI.FocusWindow with this window's ID.
        this.ShouldSetFocusOnNextRender = true;
    }


}
