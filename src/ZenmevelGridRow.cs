using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A row of cells in a ZenmevelGrid. A cell's index in Cells is its column index, so cells fill
/// columns left to right in the order they are added.
/// </summary>
public class ZenmevelGridRow
{
    public readonly ZenmevelGrid Table;
    public readonly int RowIndex;

    public readonly List<ZenmevelGridCell> Cells = new List<ZenmevelGridCell>();

    private int minimumHeight;
    private int maximumHeight = 500;
    private int effectiveHeight;

    public ZenmevelGridRow(int RowIndex, ZenmevelGrid Table)
    {
        this.Table = Table;
        this.RowIndex = RowIndex;
    }

    public int MinimumHeight
    {
        get { return minimumHeight; }
        set
        {
            // The table is only marked dirty on a real change, so setting the same height every
            // frame does not force a size recheck.
            if (minimumHeight != value)
            {
                this.Table.NeedsSizeRecheck = true;
                minimumHeight = value;
            }
        }
    }
    public int MaximumHeight
    {
        get { return maximumHeight; }
        set
        {
            if (maximumHeight != value)
            {
                this.Table.NeedsSizeRecheck = true;
                maximumHeight = value;
            }
        }
    }

    public int EffectiveHeight
    {
        get { return this.effectiveHeight; }
    }


    public ZenmevelGridCell AddCell(string Text, bool IsBold)
    {
        this.Table.NeedsSizeRecheck = true;
        // The new cell's column index is Cells.Count before the add, so the third AddCell call
        // lands in column 2.
        ZenmevelGridCell toReturn = new ZenmevelGridCell(this.Cells.Count, this.RowIndex, this.Table, Text, IsBold);
        this.Cells.Add(toReturn);
        return toReturn;
    }

    public ZenmevelGridCell AddCell(GameImage Image)
    {
        this.Table.NeedsSizeRecheck = true;
        ZenmevelGridCell toReturn = new ZenmevelGridCell(this.Cells.Count, this.RowIndex, this.Table, Image);
        this.Cells.Add(toReturn);
        return toReturn;
    }

    public void RecalculateSizes()
    {
        this.effectiveHeight = 0;
        foreach (ZenmevelGridCell Cell in this.Cells)
        {
            Cell.RecalculateSize();
            if (this.effectiveHeight < Cell.EffectiveHeight)
                this.effectiveHeight = Cell.EffectiveHeight;
        }

        // The minimum is applied before the maximum, so if the minimum is set above the maximum,
        // the maximum wins. A row with no cells ends at the minimum.
        if (this.effectiveHeight < this.minimumHeight)
            this.effectiveHeight = this.minimumHeight;
        if (this.effectiveHeight > this.maximumHeight)
            this.effectiveHeight = this.maximumHeight;
    }

    public void Render(Rect RowInnerRect)
    {
        //different rows can have different amounts of cells

        float cellStartX = RowInnerRect.x;

        for (int columnIndex = 0; columnIndex < this.Table.ColumnDefinitions.Count; columnIndex++)
        {
            // A column with no cell in this row is skipped but still advances x, which keeps later
            // cells in their columns.
            ZenmevelGridCell Cell = columnIndex < this.Cells.Count ? this.Cells[columnIndex] : null;
            ZenmevelGridColumnDefinition Column = this.Table.ColumnDefinitions[columnIndex];
            if (Cell != null)
            {
                Rect cellRect = new Rect();
                cellRect.x = cellStartX - this.Table.ScrollPosition.x + 1;
                cellRect.y = RowInnerRect.y;
                cellRect.width = Column.EffectiveWidth;
                cellRect.height = this.EffectiveHeight;
                Cell.Render(cellRect);
            }                
            cellStartX += Column.EffectiveWidth + ZenmevelGrid.GRID_COLUMN_DIVIDER_WIDTH;

            // The check uses the scrolled position, so columns scrolled past the right edge are
            // never drawn.
            if (cellStartX - this.Table.ScrollPosition.x >= RowInnerRect.xMax)
                break; //we've gone past the right edge of this row, and can stop rendering
        }
    }
}
