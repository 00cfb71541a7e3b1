/*
 * Replaces the ribbon group panel's layout calculator with one that places child items in
 * successive columns within the height constraint. Each pass finds where a column ends, lays it
 * out, adds its width and keeps the tallest height.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Ribbon;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

internal sealed partial class CustomPageGroupItemsPanel : DevExpress.Xpf.Ribbon.RibbonPageGroupItemsPanel
{
    /// <summary>
    /// Created once per panel and returned by the LayoutCalculator override, so the base panel uses
    /// it for layout.
    /// </summary>
    private readonly RibbonPageGroupLayoutCalculator _layoutCalculator;

    public CustomPageGroupItemsPanel()
    {
        _layoutCalculator = new ColumnLayoutCalculator(this);
    }

    protected override RibbonPageGroupLayoutCalculator LayoutCalculator
    {
        get
        {
            return this._layoutCalculator;
        }
    }

    sealed private partial class ColumnLayoutCalculator : DefaultRibbonPageGroupLayoutCalculator
    {
        public ColumnLayoutCalculator(RibbonPageGroupItemsPanel panel)
            : base(panel)
        {
        }

        protected override Size UpdateLayout(Size constraint)
        {
            // Index of the first child in the current column.
            int i = 0;

            // Width of space between child items
            double horizontalSpacing = Ribbon == null ? 0 : Ribbon.ColumnIndent;

            // Total size of the laid out columns
            Size columnSize = new Size();

            int it = 0;
            // The counter it also counts columns, and capping it at childCount ends the loop even
            // if a pass never moves i forward.
            for (int childCount = GetChildrenCount(); i < childCount && it < childCount; ++it)
            {
                int totalIndex = FindLastColumnElementIndex(Children, i, constraint.Height);

                // Receives the width used so far and the column number.
                Size delta = LayoutColumn(Children, i, totalIndex, constraint.Height, columnSize.Width, it);

                columnSize.Width = columnSize.Width + delta.Width;

                columnSize.Height = Math.Max(columnSize.Height, delta.Height);

                i = totalIndex + 1;
            }

            // Spacing goes only between columns: three columns with ColumnIndent 4 add 8, and zero
            // columns add nothing.
            columnSize.Width += Math.Max(0, it - 1) * horizontalSpacing;
            // Keeps the height at least CalcBestHeight even when the columns are shorter.
            columnSize.Height = Math.Max(columnSize.Height, CalcBestHeight());

            return columnSize;
        }
    }
}
