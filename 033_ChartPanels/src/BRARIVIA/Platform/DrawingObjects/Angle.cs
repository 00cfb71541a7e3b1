/*
 * Draws a three-point angle on a chart: the vertex is anchored to a bar and price, the two arm
 * ends are kept as pixel offsets from it, and the label shows the angle between the arms. As
 * Clicks counts up, the first left click fixes the vertex with the first arm 150 pixels to its
 * right, mouse moves steer the second arm, and the second click fixes it. Afterwards a press on a
 * handle or arm sets _currSelection, moves drag that point or the whole figure, and release clears
 * it. OnRender rebuilds the points from the anchor and caches the handle rectangles the hit test
 * reads.
 */
namespace BRARIVIA.Platform.DrawingObjects;

using OBVENO.Indicators;
using OBVENO.Indicators.Other;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using System;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Runtime.Serialization;
using Vector = System.Windows.Vector;

[DataContract]
public sealed class Angle : DrawingObject
{
  /// <summary>
  /// Last computed angle in degrees, from 0 to 180, kept in the data contract so the label has a
  /// value before it is recomputed.
  /// </summary>
  [DataMember]
  private double _angValue;

  /// <summary>
  /// Label color, held as a System.Drawing color and converted to and from the WPF color type by
  /// FontColor.
  /// </summary>
  private Color _color = Color.DodgerBlue;

  /// <summary>
  /// Pixel tolerance of the on-arm test in GetCurrSelection: how much longer the path through the
  /// cursor may be than the arm itself.
  /// </summary>
  private const double _disperation = 1;

  /// <summary>
  /// What the current press grabbed; set in ProcessMouseDown, read by ProcessMouseMove while
  /// dragging, and reset on mouse up or when TryFinishCreation succeeds.
  /// </summary>
  private Selection _currSelection = Selection.NONE;
  /// <summary>
  /// _currentBar and _firstModel hold the candle and value under the mouse at the last drag step,
  /// so a Line drag moves the figure only by the change since then.
  /// </summary>
  private int _currentBar;

  /// <summary>
  /// Press event kept so ProcessMouseUp can tell a click in place from a drag.
  /// </summary>
  private RenderControlMouseEventArgs _firstClick;
  private double _firstModel;

  /// <summary>
  /// Handle rectangles around the three points, rebuilt in DrawLine on each render; until the first
  /// render they are empty at the origin.
  /// </summary>
  private Rectangle _firstRectArea;
  private Rectangle _secondRectArea;
  private Rectangle _thirdRectArea;
  /// <summary>
  /// Pixel points: 2 is the vertex, 1 and 3 the arm ends; each diff field is an arm end minus the
  /// vertex, which is what keeps the arms' pixel shape while the vertex is recomputed from Position
  /// and Price.
  /// </summary>
  [DataMember]
  private int _x1;
  [DataMember]
  private int _x1diff;
  [DataMember]
  private int _x2;
  [DataMember]
  private int _x3;
  [DataMember]
  private int _x3diff;
  [DataMember]
  private int _y1;
  [DataMember]
  private int _y1diff;
  [DataMember]
  private int _y2;
  [DataMember]
  private int _y3;
  [DataMember]
  private int _y3diff;
  /// <summary>
  /// Time of the vertex bar, used in OnChartAttached to find Position again.
  /// </summary>
  [DataMember]
  private DateTime _posTime;
  /// <summary>
  /// Count of left clicks: 0 before placing, 1 while the second arm follows the mouse, 2 or more
  /// once placed.
  /// </summary>
  [DataMember]
  public int Clicks;
  /// <summary>
  /// Position and Price anchor the vertex as a bar index and a chart price.
  /// </summary>
  [DataMember]
  public int Position;
  [DataMember]
  public double Price;
  /// <summary>
  /// Chart values at the arm ends, read back from their pixel rows after each change and rescaled
  /// in OnChartAttached.
  /// </summary>
  [DataMember, ChartProperty]
  private double _y1Price;
  [DataMember, ChartProperty]
  private double _y3Price;

  private PenSettings _pen = new() { Color = System.Windows.Media.Colors.DodgerBlue };
  private FontSetting _font = new() { FontFamily = "Arial", Size = 10 };
  public Angle(ChartViewModel chart) : base(chart)
  {
    folderPath = "Angle";
  }
  [DataMember]
  [Display(ResourceType = typeof(Strings), Name = "Line", GroupName = "Visualization")]
  public PenSettings Pen
  {
    get => _pen;
    set => _pen = value;
  }

  [DataMember]
  [Display(ResourceType = typeof(Strings), Name = "Font", GroupName = "Visualization")]
  public FontSetting Font
  {
    get => _font;
    set => _font = value;
  }

  [DataMember]
  [Display(ResourceType = typeof(Strings), Name = "FontColor", GroupName = "Visualization")]
  public System.Windows.Media.Color FontColor
  {
    get => _color.Convert();
    set => _color = value.Convert();
  }

  public override string ToString()
  {
    return "3 Clicks Angle";
  }

  /// <summary>
  /// Clicks is raised before anything else, so the first left click makes it 1; while IsUnderCursor
  /// is set that click places the vertex at the current candle and price. The second left click
  /// fixes the second arm at the cursor and computes the angle. A right click goes to
  /// HandleDoubleClick. Returns false at once when FindPanel returns a panel for the cursor.
  /// </summary>
  public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
  {
    var panel = GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType);
    if(panel != null)
    {
      return false;
    }

    if(e.Button == RenderControlMouseButtons.Left)
    {
      Clicks++;
      if(IsUnderCursor)
      {
        IsUnderCursor = false;

        Position = GetChartParameters().CurrentCandle;
        _posTime = GetBarTime(Position, false);
        Price = GetChartParameters().CurrentPriceBelowMouse;

        // _y1 equals _y2 and _x1 is 150 pixels further right, so the first arm starts horizontal;
        // a vertex at (200, 300) puts the first end at (350, 300).
        _x2 = GetChartCoordinates().GetXByBar(Position, false);
        _y2 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false, false);
        _y1 = _y2;

        var currModel = GetValueAtMouse(e);

        _y1Price = currModel;

        _x1 = _x2 + 150;
        _x1diff = _x1 - _x2;
        _y1diff = _y1 - _y2;
        return true;
      }

      if(Clicks == 2)
      {
        _x3 = e.X;
        _y3 = e.Y;
        var currModel = GetValueAtMouse(e);
        _y3Price = currModel;
        _x3diff = _x3 - _x2;
        _y3diff = _y3 - _y2;

        CalcAngle();
      }
    }
    else if(e.Button == RenderControlMouseButtons.Right)
    {
      if(HandleDoubleClick(e))
      {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// MouseOver is refreshed from the hit test, and while Clicks is 1 the second arm tracks the
  /// cursor. During a drag each case returns true; otherwise true is returned while placing, and
  /// after that only when MouseOver changed.
  /// </summary>
  public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
  {
    var beforeState = MouseOver;
    MouseOver = IsDoubleClickHandled(e);
    if(Clicks < 2)
    {
      if(Clicks == 1)
      {
        _x3 = e.X;
        _y3 = e.Y;
        var currModel = GetValueAtMouse(e);

        _y3Price = currModel;

        _x3diff = _x3 - _x2;
        _y3diff = _y3 - _y2;

        CalcAngle();
      }
    }
    if(_currSelection != Selection.NONE)
    {
      // When TryFinishCreation succeeds the drag ends here, before any point is moved.
      if(TryFinishCreation(e))
      {
        _currSelection = Selection.NONE;
        return true;
      }

      switch(_currSelection)
      {
        case Selection.FirstRect:
          {
            _x1 = e.X;
            _y1 = e.Y;
            var bar = GetChartParameters().CurrentCandle;
            double price = GetChartParameters().CurrentPriceBelowMouse;
            // The candle and price under the mouse are snapped by FindNearestPoint before being
            // turned back into pixels, so the dragged end lands on the snapped point, not the raw
            // cursor.
            FindNearestPoint(ref price, ref bar);
            _x1 = GetChartCoordinates().GetXByBar(bar, false);
            _y1 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(price), false);
            // The value at the arm end is read through an event built from the new _y1 row.
            var currModel = GetValueAtMouse(new RenderControlMouseEventArgs(
              RenderControlMouseButtons.None, 0, 0, _y1, 0, RenderControlKeyModifiers.None));
            _y1Price = currModel;
            _x1diff = _x1 - _x2;
            _y1diff = _y1 - _y2;
            CalcAngle();
            return true;
          }
        case Selection.SecondRect:
          {
            // Moving the vertex leaves both arm ends at their pixels and recomputes all four
            // offsets, so the arms pivot and the angle changes.
            Position = GetChartParameters().CurrentCandle;
            Price = GetChartParameters().CurrentPriceBelowMouse;
            FindNearestPoint(ref Price, ref Position);
            _posTime = GetBarTime(Position, false);
            _x2 = GetChartCoordinates().GetXByBar(Position, false);
            _y2 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false, false);
            _x1diff = _x1 - _x2;
            _y1diff = _y1 - _y2;
            _x3diff = _x3 - _x2;
            _y3diff = _y3 - _y2;
            CalcAngle();
            return true;
          }
        case Selection.ThirdRect:
          {
            _x3 = e.X;
            _y3 = e.Y;
            var bar = GetChartParameters().CurrentCandle;
            double price = GetChartParameters().CurrentPriceBelowMouse;
            FindNearestPoint(ref price, ref bar);
            _x3 = GetChartCoordinates().GetXByBar(bar, false);
            _y3 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(price), false);
            var currModel = GetValueAtMouse(new RenderControlMouseEventArgs(
              RenderControlMouseButtons.None, 0, 0, _y3, 0, RenderControlKeyModifiers.None));
            _y3Price = currModel;
            _x3diff = _x3 - _x2;
            _y3diff = _y3 - _y2;
            CalcAngle();
            return true;
          }
        case Selection.Line:
          {
            // Deltas since the last step move the anchor: with _currentBar 100 and the cursor now
            // on candle 103, firstBar is -3 and Position grows by 3, and Price shifts by the value
            // change the same way. The arm ends follow through the stored offsets, so the angle
            // stays the same.
            var model = Panel == null ? GetChartParameters().CurrentPriceBelowMouse : ((SyveFen.Indicators.other.IPanel)Panel).GetValueByY(e.Y);
            var firstModel = _firstModel - model;
            var firstBar = _currentBar - GetChartParameters().CurrentCandle;
            _firstModel = model;
            _currentBar = GetChartParameters().CurrentCandle;
            Position -= firstBar;
            _posTime = GetBarTime(Position, false);
            Price -= firstModel;
            _x2 = GetChartCoordinates().GetXByBar(Position, false);
            _y2 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false, false);
            _x1 = _x2 + _x1diff;
            _y1 = _y2 + _y1diff;
            var currModel = GetValueAtMouse(new RenderControlMouseEventArgs(
              RenderControlMouseButtons.None, 0, 0, _y1, 0, RenderControlKeyModifiers.None));
            _y1Price = currModel;
            _x3 = _x2 + _x3diff;
            _y3 = _y2 + _y3diff;
            var currModel1 = GetValueAtMouse(new RenderControlMouseEventArgs(
              RenderControlMouseButtons.None, 0, 0, _y3, 0, RenderControlKeyModifiers.None));
            _y3Price = currModel1;
            return true;
          }
      }
    }

    if(Clicks < 2)
    {
      return true;
    }

    return beforeState != MouseOver;
  }

  /// <summary>
  /// Only left presses count, and while placing each is consumed. Once placed, the press is kept;
  /// if the figure is selected and the press hits a handle or an arm, the grabbed part and the
  /// starting candle and value for a Line drag are recorded.
  /// </summary>
  public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
  {
    if(e.Button != RenderControlMouseButtons.Left)
    {
      return false;
    }
    if(IsUnderCursor || Clicks < 2)
    {
      return true;
    }

    if(Clicks >= 2)
    {
      _firstClick = e;
    }
    else
    {
      return true;
    }

    if(IsDoubleClickHandled(e) && Selected)
    {
      if(GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
      {
        isCreating = true;
      }
      _currSelection = GetCurrSelection(e.Location);

      var model = Panel == null ? GetChartParameters().CurrentPriceBelowMouse : ((SyveFen.Indicators.other.IPanel)Panel).GetValueByY(e.Y);
      _firstModel = model;
      _currentBar = GetChartParameters().CurrentCandle;
    }

    return IsDoubleClickHandled(e) || base.ProcessMouseDown(e);
  }

  /// <summary>
  /// Forwards the release to lastCreated and clears it. A left release at the exact pixel of the
  /// press, on the figure, toggles Selected; otherwise the result tells whether a part was being
  /// dragged.
  /// </summary>
  public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
  {
    lastCreated?.ProcessMouseUp(e);
    lastCreated = null;

    if(e.Button == RenderControlMouseButtons.Middle)
    {
      return false;
    }
    if(IsUnderCursor || Clicks < 2)
    {
      return true;
    }
    var before = _currSelection != Selection.NONE;
    _currSelection = Selection.NONE;

    if(e.Button == RenderControlMouseButtons.Left)
    {
      if(_firstClick != null && _firstClick.X == e.X && _firstClick.Y == e.Y)
      {
        if(IsDoubleClickHandled(e))
        {
          Selected = !Selected;
          return true;
        }
      }
    }
    return before;
  }

  public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
  {
    return GetCurrSelection(e.Location) != Selection.NONE;
  }

  /// <summary>
  /// Pixel points are rebuilt from the anchor and offsets on every render, so scrolling or zooming
  /// moves the figure with its bar and price while the arms keep their pixel length. Drawing is
  /// skipped when all three points lie beyond the same edge.
  /// </summary>
  protected override void OnRender(RenderContext context)
  {
    if(IsUnderCursor)
    {
      return;
    }

    if(Clicks < 1)
    {
      return;
    }
    _x2 = GetChartCoordinates().GetXByBar(Position, false);
    _y2 = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false, false);
    _x1 = _x2 + _x1diff;
    _y1 = _y2 + _y1diff;

    _x3 = _x2 + _x3diff;
    _y3 = _y2 + _y3diff;

    var rightPanelBorder = GetChartCoordinates().RightBottom.X;
    var bottomPanelBorder = GetChartCoordinates().ChartArea.Height;

    if(_x1 > rightPanelBorder)
    {
      if(_x2 > rightPanelBorder && _x3 > rightPanelBorder)
      {
        return;
      }
    }

    if(_y1 > bottomPanelBorder && _y2 > bottomPanelBorder && _y3 > bottomPanelBorder)
    {
      return;
    }
    if(_x1 < 0 && _x2 < 0 && _x3 < 0)
    {
      return;
    }
    if(_y1 < 0 && _y2 < 0 && _y3 < 0)
    {
      return;
    }
    DrawLine(context, rightPanelBorder, bottomPanelBorder);

    DrawMarker(context, rightPanelBorder, bottomPanelBorder);
  }

  /// <summary>
  /// Hand while placing or hovering, SizeAll over an arm and Cross over a handle of a selected
  /// figure.
  /// </summary>
  public override StdCursor GetCursor(RenderControlMouseEventArgs e)
  {
    if(IsUnderCursor || Clicks < 2)
    {
      return StdCursor.Hand;
    }

    if(Selected)
    {
      var selection = GetCurrSelection(e.Location);
      if(selection == Selection.Line)
      {
        return StdCursor.SizeAll;
      }
      if(selection == Selection.FirstRect || selection == Selection.SecondRect || selection == Selection.ThirdRect)
      {
        return StdCursor.Cross;
      }
    }
    else if(MouseOver)
    {
      return StdCursor.Hand;
    }

    return base.GetCursor(e);
  }

  /// <summary>
  /// Handles are drawn while placing, hovering or selected, each only when its point is left of the
  /// right border and inside the vertical range.
  /// </summary>
  private void DrawMarker(RenderContext context, int rightPanelBorder, int bottomPanelBorder)
  {
    if(Selected || MouseOver || Clicks < 2)
    {
      if(_x1 < rightPanelBorder && _y1 >= 0 && _y1 <= bottomPanelBorder)
      {
        RenderSelectionMarker(context, _firstRectArea);
      }
      if(_x2 < rightPanelBorder && _y2 >= 0 && _y2 <= bottomPanelBorder)
      {
        RenderSelectionMarker(context, _secondRectArea);
      }
      if(_x3 < rightPanelBorder && _y3 >= 0 && _y3 <= bottomPanelBorder)
      {
        RenderSelectionMarker(context, _thirdRectArea);
      }
    }
  }

  /// <summary>
  /// Draws both arms, refreshes the handle rectangles the hit test uses, and writes the angle with
  /// one decimal at the vertex, such as 45.0°.
  /// </summary>
  private void DrawLine(RenderContext context, int rightPanelBorder, int bottomPanelBorder)
  {
    context.DrawLine(Pen.RenderObject, _x1, _y1, _x2, _y2);

    if(Clicks < 1)
    {
      return;
    }

    context.DrawLine(Pen.RenderObject, _x2, _y2, _x3, _y3);

    _firstRectArea = GetHandleRect(_x1, _y1);
    _secondRectArea = GetHandleRect(_x2, _y2);
    _thirdRectArea = GetHandleRect(_x3, _y3);

    context.DrawString($"{_angValue:F1}°", Font.RenderObject, _color, _x2, _y2);
  }

  /// <summary>
  /// Angle between the vertex-to-first-end and vertex-to-third-end vectors; AngleBetween gives
  /// signed degrees from -180 to 180 and Math.Abs keeps only the size, so (100, 0) and (0, -100)
  /// give 90.
  /// </summary>
  private void CalcAngle()
  {
    Vector vector1 = new(_x1 - _x2, _y1 - _y2);
    Vector vector2 = new(_x3 - _x2, _y3 - _y2);

    _angValue = Math.Abs(Vector.AngleBetween(vector1, vector2));
  }

  /// <summary>
  /// Returns what the location hits: nothing outside the chart area, else the first, second or
  /// third handle in that order, so overlapping handles go to the earlier one, else an arm, else
  /// nothing.
  /// </summary>
  private Selection GetCurrSelection(Point loc)
  {
    var rightPanelBorder = GetChartCoordinates().RightBottom.X;
    var bottomPanelBorder = GetChartCoordinates().ChartArea.Height;

    if(loc.X > rightPanelBorder || loc.Y < 0 || loc.Y > bottomPanelBorder)
    {
      return Selection.NONE;
    }

    if(loc.Y >= _firstRectArea.Y && loc.Y <= _firstRectArea.Y + _firstRectArea.Height &&
       loc.X >= _firstRectArea.X && loc.X <= _firstRectArea.X + _firstRectArea.Width)
    {
      return Selection.FirstRect;
    }

    if(loc.Y >= _secondRectArea.Y && loc.Y <= _secondRectArea.Y + _secondRectArea.Height &&
       loc.X >= _secondRectArea.X && loc.X <= _secondRectArea.X + _secondRectArea.Width)
    {
      return Selection.SecondRect;
    }

    if(loc.Y >= _thirdRectArea.Y && loc.Y <= _thirdRectArea.Y + _thirdRectArea.Height &&
       loc.X >= _thirdRectArea.X && loc.X <= _thirdRectArea.X + _thirdRectArea.Width)
    {
      return Selection.ThirdRect;
    }

    //расстояние до точек фигуры
    var distTotal = Math.Sqrt((_x2 - _x1) * (_x2 - _x1) + (_y2 - _y1) * (_y2 - _y1));
    var dist1 = Math.Sqrt((loc.X - _x1) * (loc.X - _x1) + (loc.Y - _y1) * (loc.Y - _y1));
    var dist2 = Math.Sqrt((_x2 - loc.X) * (_x2 - loc.X) + (_y2 - loc.Y) * (_y2 - loc.Y));
    var dist3 = Math.Sqrt((_x3 - _x2) * (_x3 - _x2) + (_y3 - _y2) * (_y3 - _y2));
    var dist4 = Math.Sqrt((loc.X - _x2) * (loc.X - _x2) + (loc.Y - _y2) * (loc.Y - _y2));
    var dist5 = Math.Sqrt((_x3 - loc.X) * (_x3 - loc.X) + (_y3 - loc.Y) * (_y3 - loc.Y));

    // A point lies on a segment when its distances to both ends add up to the segment length. For
    // an arm from (0, 0) to (100, 0), the cursor at (50, 3) gives 50.09 + 50.09, off by 0.18, a
    // hit; at (50, 10) it is off by 1.98, a miss.
    if(Math.Abs(distTotal - (dist1 + dist2)) < _disperation ||
       Math.Abs(dist3 - (dist4 + dist5)) < _disperation)
    {
      return Selection.Line;
    }

    return Selection.NONE;
  }

  public enum Selection
  {
    FirstRect,
    SecondRect,
    ThirdRect,
    NONE,
    Line
  }

  /// <summary>
  /// Returns -2 while the figure is being placed and -1 when a selected figure is hit on a handle
  /// or an arm; otherwise the base distance.
  /// </summary>
  public override double GetHitDistance(Point loc)
  {
    if(IsUnderCursor || Clicks < 2)
    {
      return -2;
    }

    if(Selected)
    {
      if(GetCurrSelection(loc) != Selection.NONE)
      {
        return -1;
      }
    }

    return base.GetHitDistance(loc);
  }

  /// <summary>
  /// Position is found again from the saved bar time. When Panel is null and the scale changed, the
  /// three prices are multiplied by old over new scale before the pixel rows and y offsets are
  /// rebuilt; a scale going from 4 to 2 doubles each price. The x offsets are left as they are.
  /// </summary>
  public override void OnChartAttached(ChartViewModel chart)
  {
    ChartCore = chart;
    Position = GetBarIndex(_posTime);
    if(Panel == null)
    {
      if(_lastScale != GetChartParameters().ChartScale)
      {
        var multyply = (double)_lastScale / GetChartParameters().ChartScale;
        Price *= multyply;
        _y1Price *= multyply;
        _y3Price *= multyply;
        _y2 = GetChartCoordinates().GetYByValue((int)Price, false);
        _y1 = GetChartCoordinates().GetYByValue((int)_y1Price, false);
        _y3 = GetChartCoordinates().GetYByValue((int)_y3Price, false);
        _y1diff = _y1 - _y2;
        _y3diff = _y3 - _y2;
        _lastScale = GetChartParameters().ChartScale;
      }
    }
  }
}
