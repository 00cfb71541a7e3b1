/*
 * Draws four small translucent corner handles over an element and lets the user resize it by
 * dragging them. Each drag start snapshots the element's width, height, Canvas.Top and Canvas.Left
 * into both the init and sel fields. Every drag delta then recomputes size from the init values
 * plus the drag offset, and also position for the top and left edges, never going below the
 * handle's desired size. When the drag ends, the last sel values are written back, layout is
 * invalidated and the constructor's callback runs. Position is read and written only through
 * Canvas attached properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace OBVENO.Indicators.Technical
{
  internal sealed class DragAdorner : Adorner
  {
    /// <summary>
    /// Runs after every completed drag on any corner; it is required, so the constructor rejects
    /// null.
    /// </summary>
    private readonly Action _callback;

    private readonly Thumb _tl;

    private readonly Thumb _tr;

    private readonly Thumb _bl;

    private readonly Thumb _br;

    /// <summary>
    /// Holds the four handles as this adorner's visual children; VisualChildrenCount and
    /// GetVisualChild expose it to WPF layout and rendering.
    /// </summary>
    private readonly VisualCollection _vc;

    /// <summary>
    /// Size and position captured at drag start; the delta handlers add the drag offset to these,
    /// not to the element's current size.
    /// </summary>
    private double _initWidth;

    private double _initHeight;

    private double _selWidth;

    private double _selHeight;

    private double _leftInit;

    private double _topInit;

    /// <summary>
    /// Latest geometry computed during the drag; ResetContext writes these back onto the element.
    /// </summary>
    private double _leftSel;

    private double _topSel;

    public DragAdorner(UIElement target, Action callback) : base(target)
    {
      _callback = callback ?? throw new ArgumentNullException(nameof (callback));

      _vc = new VisualCollection(this);

      AddThumb(ref _tl, Cursors.SizeNWSE);

      AddThumb(ref _tr, Cursors.SizeNESW);

      AddThumb(ref _bl, Cursors.SizeNESW);

      AddThumb(ref _br, Cursors.SizeNWSE);

      // Bottom-left: height grows with a downward drag as for bottom-right, while width and
      // Canvas.Left come from SetLeft so the right edge stays put.
      _bl.DragDelta += (_, e) =>
      {
        if (AdornedElement is not FrameworkElement frameworkElement
          || _ is not Thumb thumb)
          return;

        // Example: initial height 100 with a vertical change of 30 gives 130; a change of -95
        // would give 5, so the handle's desired height wins instead.
        frameworkElement.Height = _selHeight = Math.Max(e.VerticalChange + _initHeight, thumb.DesiredSize.Height);
        SetLeft(frameworkElement, e.HorizontalChange, thumb);
      };

      _br.DragDelta += MoveBR;

      _tl.DragDelta += MoveTL;

      _tr.DragDelta += MoveTR;

      // All corners share the same start and end handlers, so the snapshot and commit logic lives
      // in one place.
      _bl.DragStarted += SetSelContext;

      _br.DragStarted += SetSelContext;

      _tl.DragStarted += SetSelContext;

      _tr.DragStarted += SetSelContext;

      _bl.DragCompleted += ResetContext;

      _br.DragCompleted += ResetContext;

      _tl.DragCompleted += ResetContext;

      _tr.DragCompleted += ResetContext;
    }

    protected override int VisualChildrenCount => _vc.Count;

    /// <summary>
    /// SetLimits runs first so NaN (auto) sizes are replaced by measured ones before they are
    /// copied into the snapshot fields.
    /// </summary>
    private void SetSelContext(object _, DragStartedEventArgs __)
    {
      if (AdornedElement is not FrameworkElement frameworkElement
        || _ is not Thumb)
        return;

      SetLimits(frameworkElement);

      _selWidth = _initWidth = frameworkElement.Width;

      _selHeight = _initHeight = frameworkElement.Height;

      _topSel = _topInit = Canvas.GetTop(frameworkElement);

      _leftSel = _leftInit = Canvas.GetLeft(frameworkElement);
    }

    /// <summary>
    /// Commits the last computed geometry, forces new measure, arrange and render passes so the
    /// handles follow the new corners, then notifies the owner.
    /// </summary>
    private void ResetContext(object _, DragCompletedEventArgs __)
    {
      if (AdornedElement is not FrameworkElement frameworkElement)
        return;

      frameworkElement.Width = _selWidth;
      frameworkElement.Height = _selHeight;
      Canvas.SetTop(frameworkElement, _topSel);
      Canvas.SetLeft(frameworkElement, _leftSel);
      InvalidateMeasure();
      InvalidateArrange();
      InvalidateVisual();
      _callback();
    }

    private void MoveBR(object _, DragDeltaEventArgs __)
    {
      if (AdornedElement is not FrameworkElement frameworkElement
        || _ is not Thumb thumb)
        return;

      // Example: initial width 200 with a horizontal change of 40 gives width 240; a change of
      // -195 is clamped to the handle's desired width.
      frameworkElement.Width = _selWidth = Math.Max(__.HorizontalChange + _initWidth, thumb.DesiredSize.Width);
      frameworkElement.Height = _selHeight = Math.Max(__.VerticalChange + _initHeight, thumb.DesiredSize.Height);
    }

    private void MoveTR(object _, DragDeltaEventArgs __)
    {
      if (AdornedElement is not FrameworkElement frameworkElement
        || _ is not Thumb thumb)
        return;

      // Top-right: the right edge moves freely with the width, while the bottom edge stays fixed
      // through SetTop.
      frameworkElement.Width = _selWidth = Math.Max(_initWidth + __.HorizontalChange, thumb.DesiredSize.Width);
      SetTop(frameworkElement, __.VerticalChange, thumb);
    }

    private void MoveTL(object _, DragDeltaEventArgs __)
    {
      if (AdornedElement is not FrameworkElement frameworkElement
        || _ is not Thumb thumb)
        return;

      // Top-left: both the top and left edges move, keeping the bottom-right corner anchored.
      SetTop(frameworkElement, __.VerticalChange, thumb);
      SetLeft(frameworkElement, __.HorizontalChange, thumb);
    }

    /// <summary>
    /// Dragging up (a negative val) grows the height and moves Top up by the same amount. Example:
    /// initial height 100, top 50 and val -20 give height 120 and top 50 - (120 - 100) = 30. When
    /// the height is clamped, top shifts by the clamped difference, so the bottom edge still stays
    /// put.
    /// </summary>
    private void SetTop(FrameworkElement el, double val, Thumb thumb)
    {
      var desiredHeight = Math.Max(_initHeight - val, thumb.DesiredSize.Height);
      _selHeight = el.Height = desiredHeight;
      _topSel = _topInit - (desiredHeight - _initHeight);
      Canvas.SetTop(el, _topSel);
    }

    /// <summary>
    /// Mirrors SetTop horizontally: width grows as the left edge moves left, and Left shifts by the
    /// width difference so the right edge stays fixed.
    /// </summary>
    private void SetLeft(FrameworkElement el, double val, Thumb thumb)
    {
      var desiredWidth = Math.Max(_initWidth - val, thumb.DesiredSize.Width);
      _selWidth = el.Width = desiredWidth;
      _leftSel = _leftInit - (desiredWidth - _initWidth);
      Canvas.SetLeft(el, _leftSel);
    }

    /// <summary>
    /// Centres each handle on a corner of the adorned element's desired size, so half of each
    /// handle lies outside it. For a 200×100 element and 10×10 handles, the bottom-right handle
    /// spans x 195–205 and y 95–105.
    /// </summary>
    protected override Size ArrangeOverride(Size finalSize)
    {
      var width = AdornedElement.DesiredSize.Width;

      var height = AdornedElement.DesiredSize.Height;

      var thumbWidth = _tl.Width;

      var thumbHeight = _tl.Height;

      _tl.Arrange(new Rect(-thumbWidth / 2d, -thumbHeight / 2d, thumbWidth, thumbHeight));

      _tr.Arrange(new Rect(width - thumbWidth / 2d, -thumbHeight / 2d, thumbWidth, thumbHeight));

      _bl.Arrange(new Rect(-thumbWidth / 2d, height - thumbHeight / 2d, thumbWidth, thumbHeight));

      _br.Arrange(new Rect(width - thumbWidth / 2d, height - thumbHeight / 2d, thumbWidth, thumbHeight));

      return finalSize;
    }

    /// <summary>
    /// Creates a handle only while the field is still null, then adds it to the visual collection
    /// so it is rendered and arranged.
    /// </summary>
    private void AddThumb(ref Thumb v, Cursor g)
    {
      if (v != null)
        return;

      v = new Thumb
      {
        Cursor = g,
        Width = 10d,
        Height = 10d,
        Opacity = 0.4,
        Background = new SolidColorBrush(Colors.MediumBlue)
      };
      _vc.Add(v);
    }

    /// <summary>
    /// Replaces NaN (auto) width or height with the measured size so the later arithmetic has
    /// numbers. When the parent is a FrameworkElement, the element is also capped at the parent's
    /// actual size.
    /// </summary>
    private void SetLimits(FrameworkElement el)
    {
      if (el.Width.Equals(double.NaN))
        el.Width = el.DesiredSize.Width;
      if (el.Height.Equals(double.NaN))
        el.Height = el.DesiredSize.Height;
      if (el.Parent is FrameworkElement frameworkElement)
      {
        el.MaxHeight = frameworkElement.ActualHeight;
        el.MaxWidth = frameworkElement.ActualWidth;
      }
    }

    protected override Visual GetVisualChild(int ptr) => this._vc[ptr];
  }
}
