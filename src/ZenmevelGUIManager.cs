/*
 * Holds the one shared manager, which tracks the shown state of every window, remembers a last
 * main-menu window, and keeps a stack of saved visible sets. Each GUI pass goes through Render,
 * which runs pending PreShow calls and draws popups before other windows. It then draws the
 * floating controls, the expanded dropdown and the queued Unity windows, and draws the tooltip
 * last. Tooltip lines collected during one pass are shown on the next, by swapping two lists. It
 * also pools GUIContent objects and wraps the game renderer's text measuring and bordered drawing.
 */
using System.Collections.Generic;
using UnityEngine;

//Keeps every ZenmevelWindow, decides which are shown, and renders them with the floating controls, dropdowns,
//tooltips and messages on each GUI pass
public class ZenmevelGUIManager
{
    /// <summary>
    /// The constructor is private, so this is the only instance.
    /// </summary>
    public static ZenmevelGUIManager Instance = new ZenmevelGUIManager();

    /// <summary>
    /// Instance is declared before this field, so its constructor reads the counter while it is
    /// still 0: the tooltip window gets ID 0. This assignment then sets the counter to 1, so other
    /// windows start at 1, and -1 elsewhere means no dropdown window.
    /// </summary>
    private static int nextWindowID = 1;

    public List<AbstractZenmevelWindow> AllWindows = new List<AbstractZenmevelWindow>();
    public AbstractZenmevelWindow LastShownWindow;
    public List<AbstractZenmevelControl> FloatingControls = new List<AbstractZenmevelControl>();
    public List<TextLine> LocalMessages = new List<TextLine>();
    public List<QueuedUnityWindow> QueuedUnityWindows = new List<QueuedUnityWindow>();
    public AbstractZenmevelControl ExpandedDropdown;
    public int ExpandedDropdownWindowID = -1;
    public Rect ExpandedDropdownWindowBounds;
    public bool ShouldRenderAnyGUI;

    /// <summary>
    /// Each entry is the list of windows that were visible at one push, and pops return them in
    /// reverse order.
    /// </summary>
    private readonly Stack<List<AbstractZenmevelWindow>> pushedWindowSets = new Stack<List<AbstractZenmevelWindow>>();
    private readonly List<GUIContent> freeGUIContents = new List<GUIContent>();
    /// <summary>
    /// Collects the lines added during the current pass; shownToolTipLines holds the previous
    /// pass's lines, which are the ones drawn.
    /// </summary>
    private List<string> toolTipLines = new List<string>();
    private List<string> shownToolTipLines = new List<string>();
    private readonly int toolTipWindowID = GetNextWindowID();

    private ZenmevelGUIManager()
    {
    }

    public static int GetNextWindowID()
    {
        return nextWindowID++;
    }

    #region Showing and hiding
    public void ShowWindow(AbstractZenmevelWindow Window)
    {
        Window.IsVisible = true;
    }

    public void ShowLastShownWindowOrThis(AbstractZenmevelWindow Window)
    {
        // The remembered window wins over the argument, which is shown only when nothing has been
        // remembered.
        ShowWindow(this.LastShownWindow != null ? this.LastShownWindow : Window);
    }

    /// <summary>
    /// Hides every window; the menu window that was open (not a popup) is remembered as the last shown one
    /// </summary>
    public void HideAllWindows()
    {
        foreach (AbstractZenmevelWindow window in this.AllWindows)
        {
            if (!window.IsVisible)
                continue;
            // Only a visible, non-palette main-menu window that is not an input-blocking popup is
            // remembered. If several qualify, the last one in AllWindows wins.
            if (!window.IsPaletteStyleWindow && window.CountsAsMainMenuWindow && !window.IsPopupAndShouldPreventOtherInput)
                this.LastShownWindow = window;
            window.IsVisible = false;
        }
        // Without this, Render would keep drawing an expanded dropdown after every window is
        // hidden.
        CloseExpandedDropdown();
    }

    public void PushCurrentVisibleWindowSet()
    {
        List<AbstractZenmevelWindow> visible = new List<AbstractZenmevelWindow>();
        foreach (AbstractZenmevelWindow window in this.AllWindows)
        {
            if (window.IsVisible)
                visible.Add(window);
        }
        this.pushedWindowSets.Push(visible);
    }

    public void PopAndShowLastPushedWindowSet()
    {
        // Popping with nothing pushed does nothing and leaves the current windows as they are.
        if (this.pushedWindowSets.Count == 0)
            return;
        List<AbstractZenmevelWindow> windows = this.pushedWindowSets.Pop();
        // This may also update LastShownWindow from the windows being replaced.
        HideAllWindows();
        //a menu window hides the others when shown, so it goes first
        foreach (AbstractZenmevelWindow window in windows)
        {
            if (!window.IsPaletteStyleWindow)
                window.IsVisible = true;
        }
        foreach (AbstractZenmevelWindow window in windows)
        {
            if (window.IsPaletteStyleWindow)
                window.IsVisible = true;
        }
    }

    public void CloseExpandedDropdown()
    {
        this.ExpandedDropdown = null;
        this.ExpandedDropdownWindowID = -1;
    }
    #endregion

    #region Questions about the shown windows
    /// <summary>
    /// Whether a menu window is shown; palette windows never count, the title-screen menus and the windows that allow
    /// the settings button only when asked for
    /// </summary>
    public bool GetHasOpenWindow(bool IgnoreInterruptWindows, bool IncludeTitleScreenWindows, bool IncludeSettingsAllowingWindows)
    {
        foreach (AbstractZenmevelWindow window in this.AllWindows)
        {
            if (!window.IsVisible || window.IsPaletteStyleWindow)
                continue;
            if (IgnoreInterruptWindows && window.IsInterruptWindow)
                continue;
            if (!IncludeTitleScreenWindows && window.AllowsTitleScreenWindowOpeningButtons)
                continue;
            if (!IncludeSettingsAllowingWindows && window.AllowsSettingsButton)
                continue;
            // The first window that passes every filter decides the result; with
            // IgnoreInterruptWindows true, a single visible interrupt window gives false.
            return true;
        }
        return false;
    }

    public bool GetHasOpenTextboxWindow()
    {
        foreach (AbstractZenmevelWindow window in this.AllWindows)
        {
            if (window.IsVisible && window.ContainsTextbox)
                return true;
        }
        return false;
    }

    public bool GetIsPopupBlockingOtherInput()
    {
        foreach (AbstractZenmevelWindow window in this.AllWindows)
        {
            if (window.IsVisible && window.IsPopupAndShouldPreventOtherInput)
                return true;
        }
        return false;
    }

    public bool GetIsZenmevelPointWithinAShownWindow(ZenmevelPoint ScreenPoint)
    {
        Vector2 point = ScreenPoint.ToVector2();
        foreach (AbstractZenmevelWindow window in this.AllWindows)
        {
            // Only windows that draw a background or centered darkness count as covering the
            // point, and the test uses their windowBoxBounds.
            if (window.IsVisible && (window.IsWindowBackgroundDrawn || window.IsCenteredDarkness) && window.windowBoxBounds.Contains(point))
                return true;
        }
        // The bounds last returned for a queued dropdown window are also tested, but only while a
        // dropdown window ID is set.
        return this.ExpandedDropdownWindowID != -1 && this.ExpandedDropdownWindowBounds.Contains(point);
    }
    #endregion

    #region Rendering
    /// <summary>
    /// One GUI pass: the shown windows, the floating controls, an expanded dropdown, and the tooltips of the pass before
    /// </summary>
    public void Render()
    {
        // Swapping instead of copying turns the lines collected during the last pass into the
        // shown set, and the old shown list is cleared to collect again. This happens before the
        // ShouldRenderAnyGUI check, so the lists keep cycling even while nothing is drawn.
        List<string> swap = this.shownToolTipLines;
        this.shownToolTipLines = this.toolTipLines;
        this.toolTipLines = swap;
        this.toolTipLines.Clear();
        if (!this.ShouldRenderAnyGUI)
            return;

        Vector3 mouse = Event.current.mousePosition;
        // Iterating a copy means a PreShow that changes AllWindows does not break the enumeration.
        foreach (AbstractZenmevelWindow window in this.AllWindows.ToArray())
        {
            if (window.IsVisible && window.NeedsPreShow)
                window.PreShow();
        }
        //each window sends itself to the back as it renders, so the first rendered stays in front: popups first
        List<AbstractZenmevelWindow> shown = this.AllWindows.FindAll(window => window.IsVisible);
        foreach (AbstractZenmevelWindow window in shown.FindAll(window => window.IsPopupAndShouldPreventOtherInput))
            window.Render(mouse);
        foreach (AbstractZenmevelWindow window in shown.FindAll(window => !window.IsPopupAndShouldPreventOtherInput))
            window.Render(mouse);

        GameDisplay display = GameDisplay.Instance;
        // Floating controls get the effective screen area as their parent bounds and no scroll
        // offset.
        Rect screen = new Rect(display.EffectiveLeft, display.EffectiveTop, display.EffectiveWidth, display.EffectiveHeight);
        foreach (AbstractZenmevelControl control in this.FloatingControls.ToArray())
        {
            if (!control.IsVisible)
                continue;
            // Cleared because these controls are drawn outside any window.
            control.LastDrawnInWindow = null;
            control.Render(screen, Vector2.zero, mouse);
        }

        if (this.ExpandedDropdown != null)
            this.ExpandedDropdown.RenderPopupContent();
        foreach (QueuedUnityWindow queued in this.QueuedUnityWindows)
        {
            // Each queued window's returned bounds overwrite ExpandedDropdownWindowBounds, so when
            // several are queued, the last one's bounds are kept.
            this.ExpandedDropdownWindowBounds = GUI.Window(queued.ID, queued.Bounds, queued.Function, queued.Text);
            GUI.BringWindowToFront(queued.ID);
        }
        // The queue is emptied on every pass, so windows have to be queued again on each pass to
        // stay visible.
        this.QueuedUnityWindows.Clear();

        if (this.shownToolTipLines.Count > 0)
        {
            // The lines are joined with newlines and wrapped at 300 pixels. The extra 12 gives a
            // 6-pixel margin on each side, which RenderToolTipWindow relies on.
            ZenmevelSize size = MeasureTextViaRenderer(string.Join("\n", this.shownToolTipLines), FontType.LightNormal, 300);
            Rect bounds = new Rect(mouse.x + 16, mouse.y + 16, size.Width + 12, size.Height + 12);
            // The box flips to the other side of the cursor when it would cross the screen edge.
            // With ActualWidth 1024, mouse x 900 and a width of 200, xMax is 1116, so x becomes
            // 900 - 16 - 200 = 684.
            if (bounds.xMax > display.ActualWidth)
                bounds.x = mouse.x - 16 - bounds.width;
            if (bounds.yMax > display.ActualHeight)
                bounds.y = mouse.y - 16 - bounds.height;
            GUI.Window(this.toolTipWindowID, bounds, RenderToolTipWindow, string.Empty);
            GUI.BringWindowToFront(this.toolTipWindowID);
        }
    }

    private void RenderToolTipWindow(int WindowID)
    {
        // Measured again because this callback runs apart from Render. The text starts at the
        // 6-pixel margin inside the window.
        ZenmevelSize size = MeasureTextViaRenderer(string.Join("\n", this.shownToolTipLines), FontType.LightNormal, 300);
        DrawTextViaRenderer(new Rect(6, 6, size.Width, size.Height), string.Join("\n", this.shownToolTipLines), FontType.LightNormal, false, false);
    }

    public void AddToolTipLine(string Line)
    {
        AddToolTipLine(Line, false);
    }

    /// <summary>
    /// Adds a line to the tooltip shown by the mouse; ReplacePreviousLines keeps only this one
    /// </summary>
    public void AddToolTipLine(string Line, bool ReplacePreviousLines)
    {
        if (ReplacePreviousLines)
            this.toolTipLines.Clear();
        // A line already added in this pass is not added again, so a line added by several
        // controls shows once.
        if (!this.toolTipLines.Contains(Line))
            this.toolTipLines.Add(Line);
    }

    /// <summary>
    /// A message shown at the top left for a while
    /// </summary>
    public void AddMessage(string Message)
    {
        TextLine line = new TextLine(string.Empty, Message, FontType.LightNormal, ColorMath.AlmostWhite, ColorMath.DarkBlue);
        line.IsNew = true;
        this.LocalMessages.Add(line);
    }
    #endregion

    #region Text and content
    public ZenmevelSize MeasureTextViaRenderer(string Text, FontType FontType)
    {
        // Measures with a border offset of 1 and no maximum width.
        return GameDisplay.Instance.renderer.MeasureGUIText(Text, FontType, 1);
    }

    public ZenmevelSize MeasureTextViaRenderer(string Text, FontType FontType, int MaximumWidth)
    {
        return GameDisplay.Instance.renderer.MeasureGUIText(Text, MaximumWidth, FontType, 1);
    }

    public void DrawTextViaRenderer(Rect Bounds, string Text, FontType FontType, bool CenterHorizontally, bool CenterVertically)
    {
        DrawTextViaRenderer(Bounds, Text, FontType, CenterHorizontally, CenterVertically, false);
    }

    public void DrawTextViaRenderer(Rect Bounds, string Text, FontType FontType, bool CenterHorizontally, bool CenterVertically, bool IncludeCorners)
    {
        DrawTextViaRenderer(Bounds, Text, FontType, CenterHorizontally, CenterVertically, IncludeCorners, ColorMath.AlmostWhite, ColorMath.AlmostBlack, 1);
    }

    /// <summary>
    /// Draws bordered text inside these bounds, centered on either axis if asked
    /// </summary>
    public void DrawTextViaRenderer(Rect Bounds, string Text, FontType FontType, bool CenterHorizontally, bool CenterVertically, bool IncludeCorners,
        Color InnerColor, Color OuterColor, int BorderOffset)
    {
        // Null or empty text draws nothing and skips measuring.
        if (string.IsNullOrEmpty(Text))
            return;
        UnityRenderer renderer = GameDisplay.Instance.renderer;
        // Text is wrapped at the bounds width, rounded to whole pixels, and the size includes the
        // border offset.
        ZenmevelSize size = renderer.MeasureGUIText(Text, Mathf.RoundToInt(Bounds.width), FontType, BorderOffset);
        float x = Bounds.x, y = Bounds.y;
        // Bounds 100 wide with text 60 wide put x at Bounds.x + 20; text wider than the bounds
        // gives a negative shift, so it starts left of the bounds.
        if (CenterHorizontally)
            x += (Bounds.width - size.Width) / 2;
        if (CenterVertically)
            y += (Bounds.height - size.Height) / 2;
        renderer.DrawGUITextBorderedOffset(Text, Mathf.RoundToInt(x), Mathf.RoundToInt(y), size.Width, size.Height, InnerColor, OuterColor, FontType, IncludeCorners, BorderOffset);
    }

    public GUIContent GetNextFreeGUIContent(string Text)
    {
        // The cast selects the Texture overload, and a null image gives a text-only content.
        GUIContent content = GetNextFreeGUIContent((Texture)null);
        content.text = Text;
        return content;
    }

    public GUIContent GetNextFreeGUIContent(Texture Image)
    {
        GUIContent content;
        if (this.freeGUIContents.Count > 0)
        {
            // Contents are taken from the end of the free list, and a reused content has its text
            // and image reset below.
            content = this.freeGUIContents[this.freeGUIContents.Count - 1];
            this.freeGUIContents.RemoveAt(this.freeGUIContents.Count - 1);
        }
        else
            content = new GUIContent();
        content.text = string.Empty;
        content.image = Image;
        return content;
    }

    public void ReleaseGUIContent(GUIContent Content)
    {
        // The caller must not keep using a released content, because the next
        // GetNextFreeGUIContent may hand it out again with new text.
        this.freeGUIContents.Add(Content);
    }
    #endregion
}
