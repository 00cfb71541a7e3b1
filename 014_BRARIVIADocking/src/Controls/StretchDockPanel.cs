/*
 * Lays children out in a single row. Left-docked children run from the left edge, Right-docked
 * children run from the right edge, and Top or Bottom children stretch over the gap between them.
 * Measuring happens twice: first every child at infinite size to get its natural width, then the
 * right group, the left group and the middle in that order, each taking a width from what the
 * earlier groups left. The row is as tall as the tallest natural child, and as wide as the
 * constraint, or the sum of natural widths when the width is unbounded. Children with no Dock set
 * count as Left, since DockPanel.Dock defaults to Left.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRARIVIA.Docking.Controls;

public class StretchDockPanel : Panel
{
    protected override Size MeasureOverride(Size constraint)
    {
        var left = new List<UIElement>();
        var right = new List<UIElement>();
        var central = new List<UIElement>();

        var leftTotalWidth = 0d;
        var leftTotalMinWidth = 0d;
        var rightTotalMinWidth = 0d;
        var contentTotalWidth = 0d;
        var totalDesiredWidth = 0d;
        var totalDesiredHeight = 0d;

        // Every child must be a FrameworkElement, because the foreach cast throws otherwise;
        // MinWidth is read from it.
        foreach (FrameworkElement child in base.InternalChildren)
        {
            child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            switch (DockPanel.GetDock(child))
            {
                case Dock.Left:
                    left.Add(child);
                    leftTotalWidth += child.DesiredSize.Width;
                    leftTotalMinWidth += child.MinWidth;
                    break;

                case Dock.Right:
                    right.Add(child);
                    rightTotalMinWidth += child.MinWidth;
                    break;

                default:
                    central.Add(child);
                    contentTotalWidth += child.DesiredSize.Width;
                    break;
            }

            totalDesiredWidth += child.DesiredSize.Width;
            if (totalDesiredHeight < child.DesiredSize.Height)
                totalDesiredHeight = child.DesiredSize.Height;
        }

        totalDesiredWidth = double.IsInfinity(constraint.Width) ? totalDesiredWidth : constraint.Width;

        // Example: in a width of 300 with natural widths left 50, middle 100 and right 80,
        // forRight = max(300 - 150, right MinWidths) = 150, so the right child is offered min(150,
        // 90) = 90.
        var forRight = Math.Max(totalDesiredWidth - (leftTotalWidth + contentTotalWidth), rightTotalMinWidth);
        var rightUsed = 0d;
        foreach (var item in right)
        {
            // Each item gets at most 10 more than its natural width. After this, forRight holds
            // the total width the right items took.
            item.Measure(new Size(Math.Max(Math.Min(forRight - rightUsed, item.DesiredSize.Width + 10), 0), totalDesiredHeight));
            rightUsed += item.DesiredSize.Width;
        }
        forRight = rightUsed;

        // Left uses the width the right side actually took: continuing the example with right at
        // 80, forLeft = max(300 - (100 + 80), left MinWidths) = 120, and the left child is offered
        // min(120, 60) = 60.
        var forLeft = Math.Max(totalDesiredWidth - (contentTotalWidth + forRight), leftTotalMinWidth);
        var leftUsed = 0d;
        foreach (var item in left)
        {
            item.Measure(new Size(Math.Max(Math.Min(forLeft - leftUsed, item.DesiredSize.Width + 10), 0), totalDesiredHeight));
            leftUsed += item.DesiredSize.Width;
        }
        forLeft = leftUsed;

        // The middle gets what the sides used: with sides of 50 and 80 in 300, it is offered 170,
        // and never less than 0.
        var forContent = Math.Max(totalDesiredWidth - (forLeft + forRight), 0);
        foreach (var item in central)
            item.Measure(new Size(forContent, totalDesiredHeight));

        return new Size(totalDesiredWidth, totalDesiredHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var left = new List<UIElement>();
        var right = new List<UIElement>();
        var content = new List<UIElement>();

        foreach (FrameworkElement child in base.InternalChildren)
        {
            switch (DockPanel.GetDock(child))
            {
                case Dock.Left:
                    left.Add(child);
                    break;

                case Dock.Right:
                    right.Add(child);
                    break;

                default:
                    content.Add(child);
                    break;
            }
        }

        var leftX = 0d;

        foreach (var item in left)
        {
            var width = item.DesiredSize.Width;
            item.Arrange(new Rect(leftX, 0, Math.Max(width, 0), finalSize.Height));
            leftX += width;
        }

        var rightX = finalSize.Width;

        // Right children are placed inward from the right edge in child order, so the first Right
        // child ends up rightmost.
        foreach (var item in right)
        {
            var width = item.DesiredSize.Width;
            rightX -= width;
            item.Arrange(new Rect(rightX, 0, width, finalSize.Height));
        }

        // All middle children share the same rectangle between the two sides, so they overlap.
        foreach (var item in content)
            item.Arrange(new Rect(leftX, 0, Math.Max(rightX - leftX, 0), finalSize.Height));

        return finalSize;
    }
}
