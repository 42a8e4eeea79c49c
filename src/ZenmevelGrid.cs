/*
 * Lays out a table of rows and column definitions owned by this grid and draws it inside a scroll
 * view. Adding rows or columns, clearing cells or changing a column's width limits sets
 * NeedsSizeRecheck, and Render then recalculates row heights and column widths before measuring
 * the table. Render works out the table size and divider positions, draws the background, border
 * and dividers, then draws only the rows within the visible band. With FreezeFirstRow, row 0 is
 * drawn last at the current scroll offset so it stays on top. The background and border images are
 * static and shared by every grid.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void ZenmevelGridTableRowCellGetter(ZenmevelGridCell CellToSet);
public delegate void ZenmevelGridTableNewRowAdder(ZenmevelGridRow NewRow);

public class ZenmevelGrid : AbstractZenmevelControl
{
    /// <summary>
    /// When true, the first row stays at the top of the table while the other rows scroll beneath it
    /// </summary>
    public bool FreezeFirstRow = true;
    /// <summary>
    /// When true and the table is smaller than the control, the scroll content is stretched to the
    /// control's size less 20 in each direction.
    /// </summary>
    public bool UseDefinedBoundsEvenIfActualContentIsSmaller = true;

    public readonly List<ZenmevelGridColumnDefinition> ColumnDefinitions = new List<ZenmevelGridColumnDefinition>();
    public readonly List<ZenmevelGridRow> Rows = new List<ZenmevelGridRow>();

    public Vector2 ScrollPosition = new Vector2(0, 0);

    /// <summary>
    /// Render calls RecalculateSizes while this is true. AddRow, AddColumn, ClearRowCellContents
    /// and the column width setters set it.
    /// </summary>
    public bool NeedsSizeRecheck;
    /// <summary>
    /// Filled by RecalculateSizes with the borders, each row height and column width, and one
    /// divider after each.
    /// </summary>
    private ZenmevelSize totalSize = ZenmevelSize.Create(0, 0);

    public const int GRID_BORDER_WIDTH = 2;

    public const int GRID_COLUMN_DIVIDER_WIDTH = 1;
    public const int GRID_ROW_DIVIDER_WIDTH = 1;

    /// <summary>
    /// Divider positions in scroll-content space, rebuilt in ascending order on each Render; the
    /// drawing loops rely on that order to stop early.
    /// </summary>
    private readonly List<float> rowDividerYCoordinates = new List<float>();
    private readonly List<float> columnDividerXCoordinates = new List<float>();

    private FontType fontNormal;
    private FontType fontBold;

    public bool DisableDrawingOfDividers;

    public ZenmevelGrid() : base()
    {
        // The fields are static, so an image is looked up only while it is still null and is then
        // shared by every grid.
        if (ZenmevelGrid.imgBackgroundNormal == null)
            ZenmevelGrid.imgBackgroundNormal = Game.Instance.GetGameImage("Misc/GUI_ZenmevelGrid_BackgroundNormal");
        if (ZenmevelGrid.imgBorderNormal == null)
            ZenmevelGrid.imgBorderNormal = Game.Instance.GetGameImage("Misc/GUI_ZenmevelGrid_BorderNormal");

        this.fontNormal = FontType.BlackSmall;
        this.fontBold = FontType.BlackSemiSmall;
    }

    private static GameImage imgBackgroundNormal = null;
    private static GameImage imgBorderNormal;

    public FontType FontNormal
    {
        get { return this.fontNormal; }
    }
    public FontType FontBold
    {
        get { return this.fontBold; }
    }

    public ZenmevelGridColumnDefinition AddColumn()
    {
        // The new column's index equals its position in ColumnDefinitions; the definition reads
        // cell widths at that index from every row.
        ZenmevelGridColumnDefinition toReturn = new ZenmevelGridColumnDefinition(this.ColumnDefinitions.Count, this);
        this.ColumnDefinitions.Add(toReturn);
        this.NeedsSizeRecheck = true;
        return toReturn;
    }

    public ZenmevelGridRow AddRow()
    {
        // The row's index is its position in Rows at the moment it is added.
        ZenmevelGridRow toReturn = new ZenmevelGridRow(this.Rows.Count, this);
        this.Rows.Add(toReturn);
        this.NeedsSizeRecheck = true;
        return toReturn;
    }

    /// <summary>
    /// Can also be used to restore a table to the default, by passing 0, false, etc.
    /// </summary>
    public void ClearRowCellContents(int FirstRowToClear, bool ActuallyRemoveClearedRows)
    {
        // A FirstRowToClear at or beyond Rows.Count does nothing except set NeedsSizeRecheck.
        for (int rowIndex = FirstRowToClear; rowIndex < this.Rows.Count; rowIndex++)
        {
            // When removing, every row from FirstRowToClear onward goes. The index steps back
            // after each RemoveAt so the row that moved into that slot is not skipped.
            if (ActuallyRemoveClearedRows)
            {
                this.Rows.RemoveAt(rowIndex);
                rowIndex--;
                continue;
            }
            ZenmevelGridRow Row = this.Rows[rowIndex];
            for (int columnIndex = 0; columnIndex < this.ColumnDefinitions.Count; columnIndex++)
            {
                // A row with fewer cells than column definitions is cleared only up to its last
                // cell; cells past the last column definition are never touched.
                if (Row.Cells.Count <= columnIndex)
                    continue; //some rows have extra columns, that's okay

                ZenmevelGridCell Cell = this.Rows[rowIndex].Cells[columnIndex];
                Cell.Text = string.Empty;
                Cell.ClearImages();
                Cell.ClickDelegate = null;
            }
        }
        this.NeedsSizeRecheck = true;
    }

    private void RecalculateSizes()
    {
        // Locks on the grid itself while the sizes are rebuilt.
        lock (this)
        {
            this.totalSize.Width = 0;
            this.totalSize.Height = 0;

            // With no rows, or a first row with no cells, the total stays 0 by 0 and no row or
            // column is recalculated.
            if (this.Rows.Count == 0)
                return;
            if (this.Rows[0].Cells.Count == 0)
                return;
            this.totalSize.Height += GRID_BORDER_WIDTH;
            // Rows are recalculated before columns, and the column widths are taken from cell
            // widths. Example: three rows 20 high give 2 + 3 × (20 + 1) + 2 = 67.
            foreach (ZenmevelGridRow Row in this.Rows)
            {
                Row.RecalculateSizes();
                this.totalSize.Height += Row.EffectiveHeight + GRID_ROW_DIVIDER_WIDTH;
            }
            this.totalSize.Height += GRID_BORDER_WIDTH;

            this.totalSize.Width += GRID_BORDER_WIDTH;
            foreach (ZenmevelGridColumnDefinition Column in ColumnDefinitions)
            {
                Column.RecalculateSizes();
                this.totalSize.Width += Column.EffectiveWidth + GRID_COLUMN_DIVIDER_WIDTH;
            }
            this.totalSize.Width += GRID_BORDER_WIDTH;
        }
    }

    public override void Render(Rect ParentZenmevelRectangle, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        if (this.NeedsSizeRecheck)
            RecalculateSizes();

        Rect ZenmevelRectangle = this.GetBounds(ParentZenmevelRectangle);
        //Cleanup for the next time around
        this.rowDividerYCoordinates.Clear();
        this.columnDividerXCoordinates.Clear();

        ZenmevelSize TableSize = ZenmevelSize.Create(0, 0);
        
        // With no column definitions the table size stays 0 by 0 and no dividers are recorded;
        // only the stretch below can enlarge it.
        if (this.ColumnDefinitions.Count > 0)
        {
            // Each column divider is recorded after its column's width and before its own width.
            // Example: columns 50 and 80 put dividers at 52 and 133 and make the table 2 + 50 + 1
            // + 80 + 1 + 2 = 136 wide.
            TableSize.Width += GRID_BORDER_WIDTH;
            for (int i = 0; i < this.ColumnDefinitions.Count; i++)
            {
                ZenmevelGridColumnDefinition Column = this.ColumnDefinitions[i];
                TableSize.Width += Column.EffectiveWidth;
                this.columnDividerXCoordinates.Add(TableSize.Width);
                TableSize.Width += GRID_COLUMN_DIVIDER_WIDTH;
            }
            TableSize.Width += GRID_BORDER_WIDTH;

            TableSize.Height += GRID_BORDER_WIDTH;
            for (int rowIndex = 0; rowIndex < this.Rows.Count; rowIndex++)
            {
                ZenmevelGridRow Row = this.Rows[rowIndex];
                TableSize.Height += Row.EffectiveHeight;
                this.rowDividerYCoordinates.Add(TableSize.Height);
                TableSize.Height += GRID_ROW_DIVIDER_WIDTH;
            }
            TableSize.Height += GRID_BORDER_WIDTH;
        }

        if (this.UseDefinedBoundsEvenIfActualContentIsSmaller)
        {
            // Example: a control 300 wide turns any narrower table into one 280 wide.
            if (TableSize.Width < ZenmevelRectangle.width - 20)
                TableSize.Width = Mathf.CeilToInt(ZenmevelRectangle.width) - 20;
            if (TableSize.Height < ZenmevelRectangle.height - 20)
                TableSize.Height = Mathf.CeilToInt(ZenmevelRectangle.height) - 20;
        }

        this.ScrollPosition = GUI.BeginScrollView(ZenmevelRectangle, this.ScrollPosition, new Rect(0, 0, TableSize.Width, TableSize.Height));
        
        // The background covers the whole content area, drawn only when both table dimensions are
        // positive.
        if (imgBackgroundNormal.Texture == null)
        {
            //do nothing
        } 
        else if (TableSize.Width > 0 && TableSize.Height > 0)
        {
            GUI.DrawTexture(new Rect(0, 0, TableSize.Width, TableSize.Height), imgBackgroundNormal.Texture);
        }

        if (imgBorderNormal.Texture == null)
        {
            //do nothing
        }
        else if (TableSize.Width > 0 && TableSize.Height > 0)
        {
            // GRID_BORDER_WIDTH - (GRID_BORDER_WIDTH - 1) is 1, so each strip starts 1 unit past
            // the scroll offset. The four strips (top, right, bottom, left) follow the visible
            // area rather than the content origin.
            GUI.DrawTexture(new Rect(this.ScrollPosition.x + GRID_BORDER_WIDTH - (GRID_BORDER_WIDTH - 1), this.ScrollPosition.y + GRID_BORDER_WIDTH - (GRID_BORDER_WIDTH - 1), TableSize.Width, GRID_BORDER_WIDTH), imgBorderNormal.Texture);
            GUI.DrawTexture(new Rect(this.ScrollPosition.x + GRID_BORDER_WIDTH - (GRID_BORDER_WIDTH - 1) + TableSize.Width, this.ScrollPosition.y + GRID_BORDER_WIDTH - (GRID_BORDER_WIDTH - 1), GRID_BORDER_WIDTH, TableSize.Height), imgBorderNormal.Texture);
            GUI.DrawTexture(new Rect(this.ScrollPosition.x + GRID_BORDER_WIDTH - (GRID_BORDER_WIDTH - 1), this.ScrollPosition.y + GRID_BORDER_WIDTH - (GRID_BORDER_WIDTH - 1) + TableSize.Height, TableSize.Width, GRID_BORDER_WIDTH), imgBorderNormal.Texture);
            GUI.DrawTexture(new Rect(this.ScrollPosition.x + GRID_BORDER_WIDTH - (GRID_BORDER_WIDTH - 1), this.ScrollPosition.y + GRID_BORDER_WIDTH - (GRID_BORDER_WIDTH - 1), GRID_BORDER_WIDTH, TableSize.Height), imgBorderNormal.Texture);        
        }


        if (!this.DisableDrawingOfDividers)
        {
            if (imgBorderNormal.Texture != null)
            {
                for (int rowDividerCoordsIndex = 0; rowDividerCoordsIndex < this.rowDividerYCoordinates.Count; rowDividerCoordsIndex++)
                {
                    float yCoord = this.rowDividerYCoordinates[rowDividerCoordsIndex];
                    Rect DividerDrawingRect = new Rect();
                    DividerDrawingRect.x = 0;
                    // Both branches give the same y; the frozen first divider differs only in not
                    // being clipped below.
                    if (this.FreezeFirstRow && rowDividerCoordsIndex == 0)
                        DividerDrawingRect.y = yCoord;
                    else
                        DividerDrawingRect.y = yCoord;
                    DividerDrawingRect.width = TableSize.Width;
                    DividerDrawingRect.height = 2;

                    if (this.FreezeFirstRow && rowDividerCoordsIndex == 0)
                    {
                        //we don't need to clip, as we can't move
                    }
                    else
                    {
                        // Dividers wholly above the visible band are skipped. Because the
                        // coordinates ascend, the first divider below the band ends the loop.
                        if (DividerDrawingRect.yMax < this.ScrollPosition.y)
                            continue; //we're too high up to do any rendering
                        if (DividerDrawingRect.y > this.ScrollPosition.y + ZenmevelRectangle.height)
                            break; //we're done rendering, everything else is too low down, because these are ordered
                    }



                    GUI.DrawTexture(DividerDrawingRect, imgBorderNormal.Texture);
                }

                foreach (float xCoord in this.columnDividerXCoordinates)
                {
                    Rect DividerDrawingRect = new Rect();
                    DividerDrawingRect.x = xCoord;
                    DividerDrawingRect.y = 0;

                    // Column dividers are 2 units thick and span the whole table height.
                    DividerDrawingRect.width = 2;
                    DividerDrawingRect.height = TableSize.Height;

                    // The same early-out as for row dividers, applied horizontally.
                    if (DividerDrawingRect.xMax < this.ScrollPosition.x)
                        continue; //we're too far left to do any rendering
                    if (DividerDrawingRect.x > this.ScrollPosition.x + ZenmevelRectangle.width)
                        break;
                
                    GUI.DrawTexture(DividerDrawingRect, imgBorderNormal.Texture);
                }
            }
        }
        
        // Rows are stacked from the top border. With a frozen first row, its height and divider
        // are skipped here because that row is drawn last.
        float rowY = GRID_BORDER_WIDTH;

        if (this.FreezeFirstRow && this.Rows.Count > 0)
        {
            ZenmevelGridRow Row = this.Rows[0];

            rowY += Row.EffectiveHeight + GRID_ROW_DIVIDER_WIDTH;
        }

        for(int i = this.FreezeFirstRow ? 1 : 0; i < this.Rows.Count; i++)
        {
            ZenmevelGridRow Row = this.Rows[i];
            Rect rowRect = new Rect();
            //left edge
            rowRect.x = GRID_BORDER_WIDTH;
            //top edge at the moment
            if (this.FreezeFirstRow && i == 0)
                rowRect.y = rowY;
            else
                rowRect.y = rowY;
            
            // Each row spans the table width minus both borders.
            rowRect.width = TableSize.Width - GRID_BORDER_WIDTH - GRID_BORDER_WIDTH;
            rowRect.height = Row.EffectiveHeight;

            // Nothing after the first row below the visible band is drawn; a row is drawn if any
            // part of it reaches the band.
            if (rowRect.y > this.ScrollPosition.y + ZenmevelRectangle.height)
                break; //we've gone past the bottom of this edge, and can stop rendering

            if (rowRect.yMax >= this.ScrollPosition.y)
            {
                //if we're within the vertical top of the table, then let's render this row
                Row.Render(rowRect);
            }

            rowY += Row.EffectiveHeight + GRID_ROW_DIVIDER_WIDTH;
        }

        //render the frozen one at the end, so it draws on top
        if (this.FreezeFirstRow && this.Rows.Count > 0)
        {
            ZenmevelGridRow Row = this.Rows[0];

            // The frozen row is placed at the scroll offset, starting at x 0, so it stays at the
            // top of the view. Its background is drawn first to cover the rows scrolled beneath
            // it.
            Rect rowRect = new Rect();
            //left edge
            rowRect.x = 0;
            //top edge at the moment
            rowRect.y = this.ScrollPosition.y;

            rowRect.width = TableSize.Width - GRID_BORDER_WIDTH - GRID_BORDER_WIDTH;
            rowRect.height = Row.EffectiveHeight;

            if (imgBackgroundNormal.Texture != null)
                GUI.DrawTexture(rowRect, imgBackgroundNormal.Texture);

            //we're going to render it even if it's out of the visible range, because we want it frozen
            Row.Render(rowRect);
        }

        GUI.EndScrollView();
    }
}
