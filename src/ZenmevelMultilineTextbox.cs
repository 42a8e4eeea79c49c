/*
 * Provides an editable multi-line text area inside a scroll view. SetText re-measures the wrapped
 * content height. Render calls SetText after every edit, so the scrollable area follows the text
 * as the user types.
 */
using UnityEngine;

public class ZenmevelMultilineTextbox : AbstractZenmevelControl
{
    private string text = string.Empty;
    private Rect innerRect;
    private Rect scrollViewRect;
    private Vector2 scrollPosition;

    public void SetText (string NewText)
    {
        text = NewText;
        innerRect.width = childBounds.width - 20;
        // The content is 20 px narrower than the bounds, and its height is the measured text
        // height plus 50 px.
        innerRect.height = GameDisplay.Instance.renderer.MeasureGUIText(this.text, Mathf.RoundToInt(childBounds.width - 20), FontType.LightNormal, 0).Height + 50;
	}
    
    public string GetText()
    {
        return text;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        Rect rect = GetBounds(ParentBounds);
        // Short text still fills the whole visible area, so the text area stays clickable over its
        // full height.
        if (this.innerRect.height < this.childBounds.height)
            this.innerRect.height = this.childBounds.height;
        scrollViewRect.width = innerRect.width;
        scrollViewRect.height = innerRect.height;

        scrollPosition = GUI.BeginScrollView(rect, scrollPosition, scrollViewRect);

        string newText = GUI.TextArea(innerRect, text);

        if ( newText != this.text )
            SetText( newText );

        GUI.EndScrollView();
        TryMouseoverEvent(ParentBounds, MousePositionFromTopLeft);
    }
}
