/*
 * Frames the adorned element with a dashed blue rectangle and covers it with an invisible Thumb
 * sized to its render size, so a press anywhere on the element starts a drag. Each DragDelta adds
 * the mouse movement to Canvas.Left and Canvas.Top, and DragCompleted calls the callback given at
 * construction.
 */
namespace BRARIVIA.Controls.Designer;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

/// <summary>
/// Frames the element selected on the designing canvas; dragging the frame moves the element on
/// the canvas, and the end of a drag is reported.
/// </summary>
public class DesignSelectionAdorner : Adorner
{
    private readonly Thumb _thumb = new() { Opacity = 0, Cursor = System.Windows.Input.Cursors.SizeAll };
    private readonly VisualCollection _visuals;

    public DesignSelectionAdorner(UIElement element, Action endDrag)
        : base(element)
    {
        // Putting the thumb in a VisualCollection owned by the adorner makes it a visual child.
        // The two overrides below expose it, so WPF arranges and hit-tests it.
        _visuals = new VisualCollection(this) { _thumb };
        _thumb.DragDelta += (_, e) =>
        {
            Canvas.SetLeft(element, GetPosition(Canvas.GetLeft(element)) + e.HorizontalChange);
            Canvas.SetTop(element, GetPosition(Canvas.GetTop(element)) + e.VerticalChange);
        };
        _thumb.DragCompleted += (_, _) => endDrag();
    }

    protected override int VisualChildrenCount => _visuals.Count;

    protected override Visual GetVisualChild(int index) => _visuals[index];

    protected override Size ArrangeOverride(Size finalSize)
    {
        _thumb.Arrange(new Rect(AdornedElement.RenderSize));
        return finalSize;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
        var pen = new Pen(Brushes.DodgerBlue, 1) { DashStyle = DashStyles.Dash };
        drawingContext.DrawRectangle(null, pen, new Rect(AdornedElement.RenderSize));
    }

    /// <summary>
    /// An unset Canvas.Left or Canvas.Top reads NaN; taking it as 0 makes the first drag start from
    /// the canvas origin instead of staying NaN.
    /// </summary>
    private static double GetPosition(double value) => double.IsNaN(value) ? 0 : value;
}
