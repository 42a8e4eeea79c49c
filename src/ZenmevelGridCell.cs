/*
 * Represents one cell of a ZenmevelGrid that holds either text or a list of images, measures
 * itself for layout and draws itself with Unity's immediate-mode GUI. Every setter and constructor
 * that changes text, boldness or images sets the owning grid's NeedsSizeRecheck flag.
 * RecalculateSize then sets the effective width and height, clamped to the column and row limits.
 * For images it also lays out one rectangle per image, which Render later reads by index, so
 * RecalculateSize has to run after images change and before they are drawn.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZenmevelGridCell
{
    /// <summary>
    /// Placeholder size reported until RecalculateSize first runs; that method overwrites both
    /// fields every time it runs.
    /// </summary>
    private int effectiveWidth = 300;
    private int effectiveHeight = 50;

    public readonly ZenmevelGrid Table;
    public readonly int ColumnIndex;
    public readonly int RowIndex;
    
    private string text;
    private bool isBold;
    private List<GameImage> images;
    /// <summary>
    /// When set, text cells are drawn as a full-cell button that invokes this delegate, and
    /// RecalculateSize adds 8 px to each dimension of the measured text.
    /// </summary>
    public ZenmevelButtonClickDelegate ClickDelegate;
    /// <summary>
    /// Top-left offsets relative to the cell's inner rect, one per image in list order; built by
    /// RecalculateSize and read by Render.
    /// </summary>
    private List<Rect> imageRectangles;

    public Color BackgroundColor = Color.blue;
    public Color ForegroundColor = Color.white;

    /// <summary>
    /// Cached centring offset for button text; an X of Configuration.OutOfBounds means it has not
    /// been computed yet, so Render computes it on first use.
    /// </summary>
    private ZenmevelPoint FontDrawOffset = ZenmevelPoint.Create(Configuration.OutOfBounds,Configuration.OutOfBounds);

    public ZenmevelGridCell(int ColumnIndex, int RowIndex, ZenmevelGrid Table, string Text, bool IsBold)
    {
        this.ColumnIndex = ColumnIndex;
        this.RowIndex = RowIndex;
        this.Table = Table;
        this.text = Text;
        this.isBold = IsBold;
        // The grid is told to re-measure because a new cell changes the sizes the grid has to
        // account for.
        this.Table.NeedsSizeRecheck = true;
    }
    
    /// <summary>
    /// Leaves text null, so RecalculateSize and Render both take the image path for this cell.
    /// </summary>
    public ZenmevelGridCell(int ColumnIndex, int RowIndex, ZenmevelGrid Table, GameImage Image)
    {
        this.ColumnIndex = ColumnIndex;
        this.RowIndex = RowIndex;
        this.Table = Table;
        this.AddImage(Image);
        this.Table.NeedsSizeRecheck = true;
    }

    public string Text
    {
        get
        {
            return this.text;
        }
        set
        {
            // Only an actual change flags the grid and clears the cached button text offset, so
            // assigning the same string each frame costs nothing.
            if (this.text != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.text = value;
                this.FontDrawOffset = ZenmevelPoint.Create(Configuration.OutOfBounds, Configuration.OutOfBounds);
            }
        }
    }

    public bool IsBold
    {
        get
        {
            return this.isBold;
        }
        set
        {
            if (this.isBold != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.isBold = value;
            }
        }
    }

    public GameImage GetImage(int ImageIndex)
    {
        return this.images[ImageIndex];
    }
    
    public int GetImageCount()
    {
        if (this.images == null)
            return 0;
        return this.images.Count;
    }

    public void AddImage(GameImage Image)
    {
        // The list is created lazily, so a text-only cell never allocates one.
        if (this.images == null)
            this.images = new List<GameImage>();
        this.images.Add(Image);
        this.Table.NeedsSizeRecheck = true;
    }

    public void ClearImages()
    {
        if (this.images == null)
            return;
        this.images.Clear();
        this.Table.NeedsSizeRecheck = true;
    }

    public int EffectiveWidth
    {
        get
        {
            return effectiveWidth;
        }
    }

    public int EffectiveHeight
    {
        get
        {
            return effectiveHeight;
        }
    }

    public FontType GetFont()
    {
        if (this.isBold)
            return Table.FontBold;
        else
            return Table.FontNormal;
    }

    
    /// <summary>
    /// Width and height both start at 4 px of padding. The image path adds to this padding, while
    /// the text path replaces it with the measured text size. Either result is then clamped to the
    /// column's min/max width and the row's min/max height.
    /// </summary>
    public void RecalculateSize()
    {
        effectiveWidth = 4;         //padding
        effectiveHeight = 4;        //padding
        ZenmevelGridColumnDefinition column = Table.ColumnDefinitions[ ColumnIndex ];
        ZenmevelGridRow row = Table.Rows[ RowIndex ];
        // Images take precedence over text when sizing, whereas Render checks text first.
        if (this.images != null && this.images.Count > 0)
        {
            if (this.imageRectangles == null)
                this.imageRectangles = new List<Rect>();
            else
                this.imageRectangles.Clear();

            int currentLineWidth = 0;
            int currentLineHeight = 0;
            GameImage image;
            // Rect is a struct, so each Add stores a copy and reusing this one variable across
            // iterations is fine.
            Rect rect = new Rect();
            for (int i = 0; i < images.Count; i++)
            {
                image = images[i];
                rect.width = image.Width;
                rect.height = image.Height;
                // Wraps to a new line when the next image plus a 1 px gap would exceed the
                // column's maximum width. Example: max 100, 40x20 images: x=0, then x=41; the
                // third needs 82+1+40=123>100, so it wraps to y=4+20+1=25. The result is width 82
                // and height 25+21=46. The currentLineWidth != 0 test keeps an oversized first
                // image on its own line instead of wrapping before anything.
                if (currentLineWidth != 0 &&
                    currentLineWidth + 1 + image.Width > column.MaximumWidth)
                {
                    if (effectiveWidth < currentLineWidth)
                        effectiveWidth = currentLineWidth;
                    effectiveHeight += currentLineHeight + 1;
                    currentLineWidth = 0;
                    currentLineHeight = 0;
                    rect.x = currentLineWidth;
                    rect.y = effectiveHeight;
                    currentLineWidth += image.Width + 1;
                    currentLineHeight = image.Height;
                }
                else
                {
                    rect.x = currentLineWidth;
                    rect.y = effectiveHeight;
                    currentLineWidth += image.Width + 1;
                    if (currentLineHeight < image.Height)
                        currentLineHeight = image.Height;
                }
                this.imageRectangles.Add(rect);
            }
            // Closes the last line, which the loop never finishes because wrapping only happens
            // when a following image arrives.
            if (effectiveWidth < currentLineWidth)
                effectiveWidth = currentLineWidth;
            if (currentLineHeight != 0)
                effectiveHeight += currentLineHeight + 1;
        }
        else if (this.text != null)
        {
            // The text is measured wrapped at the column's maximum width, so long text grows
            // taller rather than wider.
            ZenmevelSize textSize = ZenmevelGUIManager.Instance.MeasureTextViaRenderer(this.text, this.GetFont(), column.MaximumWidth);
            effectiveWidth = textSize.Width;
            effectiveHeight = textSize.Height;
            if (this.ClickDelegate != null)
            {
                effectiveWidth += 8;
                effectiveHeight += 8;
            }
        }

        // Maximum checks follow minimum checks, so if a column's minimum exceeds its maximum, the
        // maximum wins.
        if (effectiveWidth < column.MinimumWidth)
            effectiveWidth = column.MinimumWidth;
        if (effectiveWidth > column.MaximumWidth)
            effectiveWidth = column.MaximumWidth;

        if (effectiveHeight < row.MinimumHeight)
            effectiveHeight = row.MinimumHeight;
        if (effectiveHeight > row.MaximumHeight)
            effectiveHeight = row.MaximumHeight;
    }

    /// <summary>
    /// Text is drawn in preference to images. Image positions come from imageRectangles, so
    /// RecalculateSize must have run since the images last changed.
    /// </summary>
    public void Render(Rect CellInnerRect)
    {
        
        if (!string.IsNullOrEmpty(this.text))
        {
            FontType font = GetFont();
            ZenmevelSize textSize = GameDisplay.Instance.renderer.MeasureGUIText(this.Text, font, 1);
            // Centres the text horizontally and clamps it to the left edge when it is wider than
            // the cell. Example: x=10, width 100, text 60 gives 10+20=30; with text 140 the result
            // would be -10, so it is clamped to 10.
            int textStartX = (int)Mathf.Round(CellInnerRect.x + (CellInnerRect.width - textSize.Width) / 2);
            if (textStartX < CellInnerRect.x)
                textStartX = (int)Mathf.Round(CellInnerRect.x);
            int textStartY = (int)Mathf.Round(CellInnerRect.y);
            if (this.ClickDelegate != null)
            {
                // The button spans the whole inner rect and has an empty label; the text is drawn
                // over it afterwards with the cached centring offset.
                Rect buttonRect = new Rect(CellInnerRect.x, textStartY, CellInnerRect.width, CellInnerRect.height);
                bool whetherClicked = GUI.Button(buttonRect, string.Empty);
                if (whetherClicked)
                {
                    Game.Instance.PlaySound("ButtonClick");
                    this.ClickDelegate();
                    
                }
                // The offset is computed once and reused until Text changes.
                if (this.FontDrawOffset.X == Configuration.OutOfBounds)
                    this.FontDrawOffset = ZenmevelPoint.Create((int)Mathf.Round((buttonRect.width - textSize.Width) / 2), (int)Mathf.Round((buttonRect.height - textSize.Height) / 2));
                GameDisplay.Instance.renderer.DrawGUITextBorderedOffset(text,
                    (int)Mathf.Round(buttonRect.x + FontDrawOffset.X), (int)Mathf.Round(buttonRect.y + FontDrawOffset.Y),
                    1000, 1000,
                    ForegroundColor, BackgroundColor,
                    GetFont(),
                    IncludeCorners: false, Offset: 1);
            }
            else
            {
                GameDisplay.Instance.renderer.DrawGUITextBorderedOffset(text,
                    textStartX, textStartY,
                    CellInnerRect.width, CellInnerRect.height,
                    ForegroundColor, BackgroundColor, font,
                    IncludeCorners: false, Offset: 1);
            }
        }
        else if (this.images != null && this.images.Count > 0)
        {
            if (this.imageRectangles == null)
                this.imageRectangles = new List<Rect>();

            Rect rect = CellInnerRect;
            Rect imageRect;
            GameImage image;
            for (int i = 0; i < images.Count; i++)
            {
                image = images[i];
                // Images without a texture are skipped but keep their slot, so rectangle index i
                // still matches image i.
                if (image.Texture == null) continue;
                imageRect = this.imageRectangles[i];
                rect.x = CellInnerRect.x + imageRect.x;
                rect.y = CellInnerRect.y + imageRect.y;
                rect.width = image.Width;
                rect.height = image.Height;
                if (rect != ZenmevelRectangle.UnityRect_Empty)
                {
                    //Don't need to set the color because the image controls that.
                    GUI.DrawTexture(rect, image.Texture, ScaleMode.ScaleToFit, true);
                }
            }
        }
    }
}
