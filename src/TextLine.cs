/*
 * Holds one line of GUI text with its colours and font, measures it once when built, and draws it
 * with an outline at a given position. The wrap width used for drawing is the measured text width
 * plus any AddedText plus a margin. That width is cached and recomputed when AddedText no longer
 * matches LastAddedText.
 */
using System;
using UnityEngine;


public class TextLine
{

    public string Descriptor = string.Empty;
    public string DrawnText;
    public string AddedText = string.Empty;
    public FontType DrawnFontType;
    public Color InnerColor;
    public Color OuterColor;
    public bool DropsToNextLine = true;
    public int MaxTextWidth = 300;
    public DateTime DisplayUntil = DateTime.Now;
    public string LastAddedText = string.Empty;

    public ZenmevelSize TextSize;

    public bool IsNew;
    public bool IsDisplayUntilSet;

    public TextLine( string Descriptor, string DrawnText, FontType DrawnFontType, Color InnerColor, Color OuterColor )
        : this( Descriptor, DrawnText, DrawnFontType, InnerColor, OuterColor, true )
    {
    }

    /// <summary>
    /// Cached draw width, where 10000 means no width limit.
    /// </summary>
    private int LastEffectiveWidth;
    public TextLine( string Descriptor, string DrawnText, FontType DrawnFontType, Color InnerColor, Color OuterColor, bool DropsToNextLine )
    {
        this.Descriptor = Descriptor;
        this.DrawnText = DrawnText;
        this.DrawnFontType = DrawnFontType;
        this.InnerColor = InnerColor;
        this.OuterColor = OuterColor;
        this.DropsToNextLine = DropsToNextLine;
        // Empty text is not measured. It gets width 0 and height 24, and MaxTextWidth 0, so no
        // width limit is cached.
        if( this.DrawnText == string.Empty )
        {
            this.TextSize = ZenmevelSize.Create( 0, 24 );
            this.MaxTextWidth = 0;
        }
        else if( MaxTextWidth > 0 )
        {
            // MaxTextWidth holds 300 from its initializer here, because field initializers run
            // before the constructor body.
            this.TextSize = GameDisplay.Instance.renderer.MeasureGUIText( this.DrawnText,
                this.MaxTextWidth, this.DrawnFontType, 1 );
        }
        else
        {
            this.TextSize = GameDisplay.Instance.renderer.MeasureGUIText( this.DrawnText, this.DrawnFontType, 1 );
        }
        SetLastEffectiveWidth();
    }

    public int GetLastDisplayEffectiveWidth()
    {
        // For the 10000 sentinel, the measured text width is reported instead.
        if( LastEffectiveWidth >= 10000 )
        {
            return TextSize.Width;
        }
        return LastEffectiveWidth;
    }

    private void SetLastEffectiveWidth()
    {
        LastEffectiveWidth = 10000;
        if( MaxTextWidth > 0 )
        {
            // For example, a text width of 120 and an added-text width of 40 give 120 + 40 + 30 =
            // 190.
            LastEffectiveWidth = this.TextSize.Width;
            if( this.AddedText != string.Empty )
            {
                LastEffectiveWidth += GameDisplay.Instance.renderer.MeasureGUIText( this.AddedText,
                    this.DrawnFontType, 1 ).Width;
            }
            LastEffectiveWidth += 30;
        }
    }

    public void Render( int X, int Y )
    {
        // Recompute when nothing is cached yet or when the appended text differs from
        // LastAddedText.
        if( LastEffectiveWidth == 0 || LastAddedText != this.AddedText )
        {
            SetLastEffectiveWidth();
        }

        // AddedText is drawn straight after DrawnText within the cached width, with 10000 as the
        // height limit.
        GameDisplay.Instance.renderer.DrawGUITextBordered( this.DrawnText + this.AddedText, X, Y,
            LastEffectiveWidth, 10000, this.InnerColor, this.OuterColor, this.DrawnFontType, false );
    }
}
