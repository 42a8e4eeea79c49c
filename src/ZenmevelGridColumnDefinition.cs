/*
 * Holds one column's width limits and derives its drawn width from the widest cell at its index
 * across the grid's rows.
 */
using System;
using UnityEngine;

public class ZenmevelGridColumnDefinition
{
    public readonly ZenmevelGrid Table;
    public readonly int ColumnIndex;

    private int minimumWidth;
    private int maximumWidth;
    private int paddingWidth;
    private int effectiveWidth;

    public ZenmevelGridColumnDefinition(int ColumnIndex, ZenmevelGrid Table)
    {
        this.Table = Table;
        this.ColumnIndex = ColumnIndex;
    }

    public int MinimumWidth
    {
        get { return this.minimumWidth; }
        set
        {
            // Setting the same value again does not trigger a recalculation.
            if (this.minimumWidth != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.minimumWidth = value;
            }
        }
    }
    public int MaximumWidth
    {
        get { return this.maximumWidth; }
        set
        {
            if (this.maximumWidth != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.maximumWidth = value;
            }
        }
    }
    public int PaddingWidth
    {
        get { return this.paddingWidth; }
        set
        {
            if (this.paddingWidth != value)
            {
                this.Table.NeedsSizeRecheck = true;
                this.paddingWidth = value;
            }
        }
    }

    public int EffectiveWidth
    {
        get { return this.effectiveWidth; }
    }

    /// <summary>
    /// Widest cell, raised to MinimumWidth, plus padding, capped at MaximumWidth; rows with too few
    /// cells are skipped. Example: cells 40 and 65, minimum 50, padding 10 and maximum 70 give 75,
    /// then 70. A MaximumWidth left at 0 caps the result at 0.
    /// </summary>
    public void RecalculateSizes()
    {
        this.effectiveWidth = 0;
        foreach (ZenmevelGridRow Row in this.Table.Rows)
        {
            if (Row.Cells.Count <= this.ColumnIndex)
                continue;

            ZenmevelGridCell Cell = Row.Cells[this.ColumnIndex];
            if (this.effectiveWidth < Cell.EffectiveWidth)
                this.effectiveWidth = Cell.EffectiveWidth;
        }
        if (this.effectiveWidth < this.minimumWidth)
            this.effectiveWidth = this.minimumWidth;
        this.effectiveWidth += this.paddingWidth;
        if (this.effectiveWidth > this.maximumWidth)
            this.effectiveWidth = this.maximumWidth;

    }
}
