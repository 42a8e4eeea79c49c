/*
 * Draws an empty Unity GUI button over the control's bounds and overlays its own text through the
 * manager's bordered text drawing, shifted by TextOffset. After the text it runs the mouseover
 * check, and only then calls the click delegate if one is set.
 */
using UnityEngine;

public class ZenmevelButton : AbstractZenmevelControl
{
    private string text = string.Empty;
    public FontType FontType = FontType.LightNormal;
    public bool DoesFontIncludeCorners;
    public int FontBorderOffset = 1;
    public ZenmevelPoint TextOffset = ZenmevelPoint.Create(0, 0);
    public Color TextBorderColor = ColorMath.AlmostBlack;
    public GUIStyle Style;

    private ZenmevelButtonClickDelegate clickDelegate;

    public void SetText(string NewText)
    {
        this.text = NewText;
    }

    public void SetClickDelegate(ZenmevelButtonClickDelegate NewClickDelegate)
    {
        this.clickDelegate = NewClickDelegate;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect ZenmevelRectangle = this.GetBounds(ParentBounds);
        // The button's label is left empty because the text is drawn separately by the renderer.
        // Without a Style, Unity's default button skin is used.
        bool OnClicked = this.Style == null ? GUI.Button(ZenmevelRectangle, string.Empty) : GUI.Button(ZenmevelRectangle, string.Empty, this.Style);

        Rect DrawingRect = ZenmevelRectangle;
        DrawingRect.x += this.TextOffset.X;
        DrawingRect.y += this.TextOffset.Y;
        ZenmevelGUIManager.Instance.DrawTextViaRenderer(DrawingRect, this.text, this.FontType, true, true, this.DoesFontIncludeCorners,
            ColorMath.AlmostWhite, this.TextBorderColor, this.FontBorderOffset);

        this.TryMouseoverEvent(ParentBounds, MousePositionFromTopLeft);

        // GUI.Button returns true on the pass that completes a click; with no delegate set, the
        // click is ignored.
        if (OnClicked && this.clickDelegate != null)
            this.clickDelegate();
    }
}
