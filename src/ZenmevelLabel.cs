/*
 * Shows either text or a texture, optionally inside a scroll view whose content height comes from
 * measuring the text. Text is measured when it is set, using the current childBounds width, so
 * UseScrolling and the bounds must be set before SetText for the scroll content to be sized
 * correctly. Render draws the texture when one is set, otherwise the text with the given inner and
 * outer colours.
 */
using System;
using UnityEngine;

public class ZenmevelLabel : AbstractZenmevelControl
{
    public bool UseScrolling = false;
    public bool CenterHorizontally = false;
    public Color InnerColor = ColorMath.AlmostWhite;
    public Color OuterColor = Color.black;

    private string text;
    private Texture texture;
    private FontType fType;
    private int textBorderOffset = 1;
    public Rect innerRect;
    private Rect scrollViewRect;
    private Vector2 scrollPosition;

    /// <summary>
    /// Values of 0 or less mean AutosizeToText measures without a width limit.
    /// </summary>
    public int MaximumWidthForAutosizeToText = -1;
    
    public void SetText( string NewText, FontType FType )
    {
        SetText(NewText, FType, 1);
    }
    public void SetText( string NewText, FontType FType, int TextBorderOffset )
    {
        text = NewText;
        fType = FType;
        this.textBorderOffset = TextBorderOffset;
        if ( UseScrolling )
        {
            // The scroll content is 20 px narrower than the bounds, and its height is the wrapped
            // text height plus 10 px.
            innerRect.width = childBounds.width - 20;
            innerRect.height = GameDisplay.Instance.renderer.MeasureGUIText(this.text, (int)Math.Round(childBounds.width - 20), this.fType, this.textBorderOffset).Height + 10;
        }
    }

    public string GetText()
    {
        return text;        
    }

    public FontType FontType { get { return fType; } }

    public ZenmevelSize GetTextSize()
    {
        return ZenmevelGUIManager.Instance.MeasureTextViaRenderer(text, fType);
    }

    public void AutosizeToText()
    {
        ZenmevelSize size;
        if (this.MaximumWidthForAutosizeToText > 0)
            size = ZenmevelGUIManager.Instance.MeasureTextViaRenderer(text, fType, this.MaximumWidthForAutosizeToText);
        else
            size = this.GetTextSize();
        // Autosizing overwrites the control's own bounds with the measured text size.
        this.childBounds.width = size.Width;
        this.childBounds.height = size.Height;
    }

    public void SetTexture( Texture NewTexture )
    {
        texture = NewTexture;        
    }

    public void ResetScrolling()
    {
        scrollPosition.x = 0;
        scrollPosition.y = 0;
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {

        Rect rect = GetBounds(ParentBounds);
        if ( UseScrolling )
        {
            scrollViewRect.width = innerRect.width;
            scrollViewRect.height = innerRect.height;

            scrollPosition = GUI.BeginScrollView(rect, scrollPosition, scrollViewRect );
        }
        else
            innerRect = rect;

        if ( texture == null )
            ZenmevelGUIManager.Instance.DrawTextViaRenderer(innerRect, text, fType, CenterHorizontally, false, false, InnerColor, OuterColor, textBorderOffset);
        else
        {
            if ( CenterHorizontally )
                innerRect.x += ( innerRect.width - texture.width )/2;
            // The texture is drawn at its native size; innerRect is resized to match before
            // DrawTexture.
            innerRect.height = texture.height;
            innerRect.width = texture.width;
            GUI.DrawTexture( innerRect, texture );
        }

        if ( UseScrolling )
            GUI.EndScrollView();
        TryMouseoverEvent(ParentBounds, MousePositionFromTopLeft);
    }
}
