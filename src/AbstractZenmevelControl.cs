/*
 * Base for controls placed inside a window. Each control keeps its position as an offset in
 * childBounds relative to a parent rectangle, and subclasses implement Render from the parent
 * rectangle, scroll position and mouse position. GetBounds turns that offset into parent-relative
 * coordinates. GetAbsoluteBounds also adds the origin of the window the control was last drawn in,
 * and TryMouseoverEvent uses it to hit-test the mouse before firing the stored mouseover callback.
 * The popup hooks default to doing nothing and to an empty rectangle.
 */
using System;

public abstract class AbstractZenmevelControl
{
    public AbstractZenmevelWindow LastDrawnInWindow;
    /// <summary>
    /// Offset and size relative to the parent rectangle. SetBounds, SetWidth and SetHeight write
    /// it, and callers also set its x and y directly.
    /// </summary>
    public UnityEngine.Rect childBounds = new UnityEngine.Rect(0, 0, 0, 0);

    private bool isVisible = true;
    
    protected AbstractZenmevelControl() { }

    public abstract void Render(UnityEngine.Rect ParentZenmevelRectangle, UnityEngine.Vector2 EffectiveScrollPosition, UnityEngine.Vector3 MousePositionFromTopLeft);

    public void SetBounds(UnityEngine.Rect NewBounds)
    {
        this.childBounds = NewBounds;
    }
    public void SetWidth(float NewWidth)
    {
        this.childBounds.width = NewWidth;
    }
    public void SetHeight(float NewHeight)
    {
        this.childBounds.height = NewHeight;
    }

    /// <summary>
    /// Example: a parent at (100, 50) and childBounds at (10, 20) sized 30x40 give a rectangle at
    /// (110, 70) sized 30x40.
    /// </summary>
    protected UnityEngine.Rect GetBounds(UnityEngine.Rect ParentZenmevelRectangle)
    {
        return new UnityEngine.Rect(ParentZenmevelRectangle.xMin + childBounds.xMin,
                                    ParentZenmevelRectangle.yMin + childBounds.yMin,
                                    childBounds.width, childBounds.height);
    }

    /// <summary>
    /// Requires that LastDrawnInWindow is set for this to work correctly!
    /// </summary>
    protected UnityEngine.Rect GetAbsoluteBounds(UnityEngine.Rect ParentZenmevelRectangle)
    {
        // With no recorded window this falls back to parent-relative coordinates, which leave out
        // the window's own offset.
        if ( this.LastDrawnInWindow == null )
            return GetBounds(ParentZenmevelRectangle);

        return new UnityEngine.Rect(this.LastDrawnInWindow.windowBoxBounds.xMin + ParentZenmevelRectangle.xMin + childBounds.xMin,
                                    this.LastDrawnInWindow.windowBoxBounds.yMin + ParentZenmevelRectangle.yMin + childBounds.yMin,
                                    childBounds.width, childBounds.height);
    }

    public bool IsVisible
    {
        get { return this.isVisible; }
        set
        {
            this.isVisible = value;
        }
    }

    private ZenmevelControlMouseoverDelegate mouseoverDelegate;
    public void SetMouseoverDelegate(ZenmevelControlMouseoverDelegate NewMouseoverDelegate)
    {
        this.mouseoverDelegate = NewMouseoverDelegate;
    }

    protected void TryMouseoverEvent(UnityEngine.Rect ParentBounds, UnityEngine.Vector3 MousePositionFromTopLeft)
    {
        // With no callback registered there is nothing to fire, so the bounds and dropdown checks
        // are skipped.
        if (this.mouseoverDelegate == null)
            return;

        if ( !this.GetAbsoluteBounds(ParentBounds).Contains(MousePositionFromTopLeft) )
            return;

        if (ZenmevelGUIManager.Instance.ExpandedDropdown != null && ZenmevelGUIManager.Instance.ExpandedDropdown != this)
        {
            //do not allow the tooltip if a dropdown other than the current one is expanded over the mouse
            if (ZenmevelGUIManager.Instance.ExpandedDropdown.GetLastPopupContentBounds().Contains(MousePositionFromTopLeft))
                return;
        }

        this.mouseoverDelegate();
    }

    public virtual void RenderPopupContent()
    {

    }
    public virtual UnityEngine.Rect GetLastPopupContentBounds()
    {
        return default(UnityEngine.Rect);
    }
}
