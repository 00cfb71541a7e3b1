/*
 * Declares, inside the partial histogram class, a step that applies a filter value, plus the
 * option enums shown in its property grids; then two standalone chart markers, Diamond and Dot,
 * each pinned to one bar and one price. While IsUnderCursor is set, a marker follows the mouse and
 * is placed by a left click. It is then drawn in a square of half-side Sizee that also serves as
 * its hit box. A press and release at the same point toggles selection, and dragging a selected
 * marker moves it. The bar time and the chart scale recorded at the last click let OnChartAttached
 * recover the bar index and rescale the price.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using OBVENO.Indicators;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;

namespace BRARIVIA.Platform.DrawingObjects
{
  public sealed partial class CustomHistogramm : 
    RectangleObj,
    IMarketProfilesElement,
    IExternalChartElement,
    ICustomTypeDescriptor
  {
    private sealed partial class FilterUpdater
    {
      /// <summary>
      /// Passes the filter value to the TPO profile as its value-area high when that profile
      /// exists, then rebuilds the candle and raises a property change under a name looked up by
      /// numeric key.
      /// </summary>
      internal void Apply(string name)
      {
        if (Histogram.tpoProfile != null)
          Histogram.tpoProfile.SetVah(Filter.Value);

        Histogram.UpdateCandle();
        Histogram.OnChangeProperty(EmbeddedStringLoader.Lookup(1805324093));
      }
    }

    /// <summary>
    /// Time stays declared but is obsolete and hidden from browsing; keep the explicit numbers
    /// stable because the type is marked serializable.
    /// </summary>
    [Serializable]
    public enum ProfileType
    {
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Volume))]
      Volume = 0,
            
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Trades))]
      Trades = 1,

    
      [Obsolete]
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Time))]
      [Browsable(false)]
      Time = 2,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Delta))]
      Delta = 3,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DeltaV2))]
      DeltaV2 = 4,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BidxAsk))]
      BidAsk = 5
    }

    public enum Location
    {
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TopLeft))]
      TopLeft = 0,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TopRight))]
      TopRight = 1,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BottomLeft))]
      BottomLeft = 2,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BottomRight))]
      BottomRight = 3,
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Hide))]
      Hide = 4
    }

    /// <summary>
    /// Order puts None first in the display list, while its number 3 leaves Lines at 0, so
    /// default(ValueAreaVisualizationTypes) is Lines, not None.
    /// </summary>
    [Serializable]
    public enum ValueAreaVisualizationTypes
    {
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.None), Order = 1)]
      None = 3,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Line), Order = 2)]
      Lines = 0,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Area), Order = 3)]
      Area = 1,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LineAndArea), Order = 4)]
      LinesAndArea = 2,
    }

    /// <summary>
    /// None is -1 so that Volume through Delta keep the same numbers, 0 to 3, as in ProfileType.
    /// </summary>
    [Serializable]
    public enum MaxLevelType
    {
      [Display(ResourceType =typeof(Strings), Name = nameof(Strings.None))]
      None = -1,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Volume))]
      Volume = 0,
      
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Trades))]
      Trades = 1,


      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Time))]
      [Browsable(false)]
      Time = 2,
      
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Delta))]
      Delta = 3,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PositiveDelta))]
      PositiveDelta = 4,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.NegativeDelta))]
      NegativeDelta = 5,
      
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Bid))]
      Bid = 6,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Ask))]
      Ask = 7
    }

    /// <summary>
    /// Numbering starts at 1, so default(ProfilePeriods), which is 0, matches no named member.
    /// </summary>
    public enum ProfilePeriods
    {
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CurrentDayValue))]
      CurrentDay = 1,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LastDayValue))]
      LastDay = 2,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CurrentWeekValue))]
      CurrentWeek = 3,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LastWeekValue))]
      LastWeek = 4,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CurrentMonthValue))]
      CurrentMonth = 5,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.LastMonthValue))]
      LastMonth = 6, 

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ContractValue))]
      Contract = 7,
      
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.CustomValue))]
      Custom = 8,
    }

    public enum ProfileLocations
    {
      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Right))]
      Right = 0,

      [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Left))]
      Left = 1
    }
  }

  /// <summary>
  /// Diamond marker: a filled four-point shape at one bar and price, drawn in Sizee-scaled
  /// coordinates and moved by dragging.
  /// </summary>
  [DataContract]
  public sealed class Diamond : DrawingObject
  {
    /// <summary>
    /// -1 until the first placing click sets a bar index; OnChartAttached later recomputes it from
    /// _firstTime.
    /// </summary>
    [DataMember]
    public int FirstPos = -1;

    [DataMember] public DateTime _firstTime;
    
    [DataMember] public double Price;

    /// <summary>
    /// Hit box from the last render that reached the drawing step; every hit test and the hit
    /// distance read it, so before the first such render they compare against an all-default
    /// rectangle.
    /// </summary>
    private Rectangle _rec;

    private System.Drawing.Color _color = System.Drawing.Color.Gray;

    private int _size = 6;
    /// <summary>
    /// Last left press, compared with the release in ProcessMouseUp to tell a click without
    /// movement from a drag.
    /// </summary>
    private RenderControlMouseEventArgs _mouseDownFlag;

    #region Public properties

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Size), GroupName = "Visualization")]
    public int Sizee { get => _size; set => _size = value; }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = "Visualization")]
    public System.Windows.Media.Color Color { get => _color.To(); set => _color = value.To(); }

    #endregion

    public Diamond(ChartViewModel viewModel) : base(viewModel)
    {
      folderPath = nameof(Diamond);
    }

    #region Drawing

    /// <summary>
    /// Nothing is drawn while the marker is still following the cursor for placement.
    /// </summary>
    protected override void OnRender(RenderContext context)
    {
      if (IsUnderCursor)
        return;
      
      var x = GetChartCoordinates().GetXByBar(FirstPos, false);

      // Convert.ToInt32 rounds half to even, so a Price of 101.5 maps to 102 and 102.5 also maps
      // to 102.
      var y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false);

      var clr = _color;

      // Skips drawing when the point is above or below the chart area, right of the right edge, or
      // left of zero; _rec then keeps its previous value.
      if (y > GetChartCoordinates().ChartArea.Height || y < 0)
        return;

      if (x > GetChartCoordinates().RightBottom.X)
        return;

      if (x < 0)
        return;

      // Example: Sizee 6 at x 100, y 50 gives a 12 by 12 box from (94, 44).
      _rec = new Rectangle(x - Sizee, y - Sizee, Sizee * 2, Sizee * 2);

      // Vertices run top, right, bottom, left, so the diamond's corners touch the midpoints of
      // _rec's sides.
      Point[] pol =
      {
        new Point(x, y - Sizee), new Point(x + Sizee, y), new Point(x, y + Sizee), new Point(x - Sizee, y)
      };
        
      context.FillPolygon(clr, pol);

      // A selected marker gets a 2-pixel frame in its own color.
      if (Selected)
      {          
        context.DrawRectangle(new RenderPen(clr, 2), _rec);
      }

      // Hover without selection draws a thin frame in the same color at alpha 100.
      if (MouseOver && !Selected)
      {
        var color = System.Drawing.Color.FromArgb(100, clr.R, clr.G, clr.B);
        context.DrawRectangle(new RenderPen(color), _rec);
      }
    }

    #endregion

    #region Processing

    public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
    {
      return HandleDoubleClick(e);
    }

    /// <summary>
    /// Accepts points inside _rec grown by 3 pixels on each side; for a box at (94, 44) of size 12,
    /// x 91 to 109 and y 41 to 59 pass.
    /// </summary>
    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
    {
      if (e.Y < (_rec.Y - 3))
        return false;

      if (e.Y > (_rec.Y + _rec.Height + 3))
        return false;

      if (e.X < (_rec.X - 3) || e.X > (_rec.X + _rec.Width + 3))
        return false;

      return true;
    }

    /// <summary>
    /// Records the scale here so OnChartAttached can rescale Price if the scale differs later.
    /// </summary>
    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
      _lastScale = GetChartParameters().ChartScale;

      if (e.Button == MouseButtons.Left)
      {
        if (IsUnderCursor)
        {
          // While placing, a click that FindPanel resolves to a panel is refused and the marker
          // keeps following the cursor.
          if (GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType) != null)
            return false;

          IsUnderCursor = false;

          // Placement takes price and bar from the chart's current mouse parameters and stores the
          // bar time for later reattachment.
          Price = GetChartParameters().CurrentPriceBelowMouse;
          FirstPos = GetChartParameters().CurrentCandle;
          _firstTime = GetBarTime(FirstPos, false);

          return true;
        }
      }
      else if (e.Button == MouseButtons.Right)
      {
        // Right button goes through HandleDoubleClick and is reported handled only if that returns
        // true.
        if (HandleDoubleClick(e))
          return true;
      }

      return false;
    }

    public override StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
      if (IsUnderCursor)
        return StdCursor.Cross;

      // SizeAll signals a draggable marker: selected and under the pointer.
      if (Selected && IsDoubleClickHandled(e))
        return StdCursor.SizeAll;

      return base.GetCursor(e);
    }

    public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
        return false;

      // During placement the press is consumed without further handling.
      if (IsUnderCursor)
        return true;

      // IsUnderCursor is already false here, so the press is always recorded.
      if (!IsUnderCursor)
        _mouseDownFlag = e;
      else
        return true;

      // A press on a selected marker starts a drag; isCreating is set when GetPressedKey is
      // non-null and GetIsKeyProcessing is true.
      if (IsDoubleClickHandled(e) && Selected)
      {
        if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
          isCreating = true;

        Pressed = true;
        return true;
      }

      // A press on an unselected marker is consumed so the base handling does not see it.
      if (IsDoubleClickHandled(e))
        return true;

      return base.ProcessMouseDown(e);
    }

    public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
      // Forwards the release to lastCreated before clearing it, so that object sees it only once.
      lastCreated?.ProcessMouseUp(e);
      lastCreated = null;

      if (e.Button == MouseButtons.Middle)
        return false;

      var wasPressed = Pressed;

      // Pressed is cleared for every non-middle release, ending any drag.
      Pressed = false;

      if (IsUnderCursor)
        return true;

      // Selection flips only when the release is at the exact press coordinates and inside the hit
      // box.
      if (e.Button == MouseButtons.Left && _mouseDownFlag != null && _mouseDownFlag.X == e.X && _mouseDownFlag.Y == e.Y &&
          IsDoubleClickHandled(e))
      {
        Selected = !Selected;
        return true;
      }

      // Reports a finished drag as handled.
      return wasPressed;
    }

    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
      var wasMouseOver = MouseOver;

      // Hover state is refreshed on every move, even during a drag.
      MouseOver = IsDoubleClickHandled(e);

      if (Pressed)
      {
        // TryFinishCreation gets the first chance; only if it declines does the marker move.
        if (TryFinishCreation(e))
          return true;

        var candle = GetChartParameters().CurrentCandle;

        var price = GetValueAtMouse(e);

        // Snaps the mouse price and the current candle with FindNearestPoint before storing them.
        FindNearestPoint(ref price, ref candle);

        Price = price;

        FirstPos = candle;
        _firstTime = GetBarTime(FirstPos, false);
        return true;
      }

      // Returns true only when hover state changed, so a redraw is requested just for that.
      return wasMouseOver != MouseOver;
    }


    public override double GetHitDistance(Point point)
    {
      // -2 while placing.
      if (IsUnderCursor)
        return -2;

      var dx = point.X;
      var dy = point.Y;

      // Distance to the box centre; for a box at (94, 44) of size 12 that centre is (100, 50).
      var dist = GetDistance(dx, dy, _rec.X + _rec.Width / 2, _rec.Y + _rec.Height / 2);

      return dist;
    }

    public override void OnChartAttached(ChartViewModel chart)
    {
      base.OnChartAttached(chart);

      // Only when no panel is assigned is the bar index taken from the saved time, so the marker
      // follows its time if bar indices shift.
      if (Panel == null)
      {
        FirstPos = GetBarIndex(_firstTime);

        if (_lastScale != GetChartParameters().ChartScale)
        {
          // Example: last scale 2 and current scale 4 give k 0.5, turning a Price of 200 into 100;
          // the current scale is then stored.
          var k = (double)_lastScale / GetChartParameters().ChartScale;

          Price *= k;

          _lastScale = GetChartParameters().ChartScale;
        }
      }
    }

    public override string ToString()
    {
      return nameof(Diamond);
    }

    #endregion

  }

  /// <summary>
  /// Dot marker: the same placement, selection, drag and reattach handling as Diamond, but drawn as
  /// a filled ellipse.
  /// </summary>
  [DataContract]
  public sealed class Dot : DrawingObject
  {
    [DataMember]
    public int FirstPos = -1;

    [DataMember]
    public DateTime _firstTime;

    [DataMember] public double Price;

    private Rectangle _rec;

    private System.Drawing.Color _color = System.Drawing.Color.Gray;

    private int _size = 6;
    private RenderControlMouseEventArgs _mouseDownFlag;


    #region Public properties


    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Size), GroupName = "Visualization")]
    public int Sizee { get => _size; set => _size = value; }

    [DataMember]
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = "Visualization")]
    public System.Windows.Media.Color Color { get => _color.To(); set => _color = value.To(); }


    #endregion
    #region Public methods

    public Dot(ChartViewModel viewModel) : base(viewModel)
    {
      folderPath = nameof(Dot);
    }

    #endregion

    #region Drawing
    /// <summary>
    /// Same placement skip, integer price conversion and off-screen culling as Diamond.
    /// </summary>
    protected override void OnRender(RenderContext context)
    {
      if (IsUnderCursor)
        return;

      var x = GetChartCoordinates().GetXByBar(FirstPos, false);

      var y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false);
      var clr = _color;

      if (y > GetChartCoordinates().ChartArea.Height || y < 0)
        return;

      if (x > GetChartCoordinates().RightBottom.X)
        return;

      if (x < 0)
        return;

      _rec = new Rectangle(x - Sizee, y - Sizee, Sizee * 2, Sizee * 2);

      // The ellipse fills the whole 2*Sizee square, so the round shape and its square hit box
      // share the same bounds.
      context.FillEllipse(clr, _rec);

      if (Selected)
      {          
        context.DrawRectangle(new RenderPen(clr, 2), _rec);
      }

      if (MouseOver && !Selected)
      {
        var color = System.Drawing.Color.FromArgb(100, clr.R, clr.G, clr.B);
        context.DrawRectangle(new RenderPen(color), _rec);
      }
    }
    #endregion

    #region Processing

    public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
    {
      return HandleDoubleClick(e);
    }

    /// <summary>
    /// Hit area is _rec plus a 3-pixel margin, matching Diamond.
    /// </summary>
    public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
    {
      if (e.Y < (_rec.Y - 3))
        return false;

      if (e.Y > (_rec.Y + _rec.Height + 3))
        return false;

      if (e.X < (_rec.X - 3) || e.X > (_rec.X + _rec.Width + 3))
        return false;

      return true;
    }

    public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
    {
      // The scale stored here drives the price rescale in OnChartAttached.
      _lastScale = GetChartParameters().ChartScale;

      if (e.Button == MouseButtons.Left)
      {
        if (IsUnderCursor)
        {
          if (GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType) != null)
            return false;

          IsUnderCursor = false;

          Price = GetChartParameters().CurrentPriceBelowMouse;
          FirstPos = GetChartParameters().CurrentCandle;
          _firstTime = GetBarTime(FirstPos, false);

          return true;
        }
      }
      else if (e.Button == MouseButtons.Right)
      {
        if (HandleDoubleClick(e))
          return true;
      }

      return false;
    }

    public override StdCursor GetCursor(RenderControlMouseEventArgs e)
    {
      if (IsUnderCursor)
        return StdCursor.Cross;

      if (Selected && IsDoubleClickHandled(e))
        return StdCursor.SizeAll;

      return base.GetCursor(e);
    }

    public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
        return false;

      if (IsUnderCursor)
        return true;

      // IsUnderCursor is false at this point, so the press is always stored for the click test.
      if (!IsUnderCursor)
        _mouseDownFlag = e;
      else
        return true;

      if (IsDoubleClickHandled(e) && Selected)
      {
        if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
          isCreating = true;

        Pressed = true;
        return true;
      }

      if (IsDoubleClickHandled(e))
        return true;

      return base.ProcessMouseDown(e);
    }

    public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
    {
      lastCreated?.ProcessMouseUp(e);
      lastCreated = null;

      if (e.Button == MouseButtons.Middle)
        return false;

      var wasPressed = Pressed;
      Pressed = false;

      if (IsUnderCursor)
        return true;

      // Toggles selection only for an unmoved left click inside the hit box.
      if (e.Button == MouseButtons.Left && _mouseDownFlag != null && _mouseDownFlag.X == e.X && _mouseDownFlag.Y == e.Y && IsDoubleClickHandled(e))
      {
        Selected = !Selected;
        return true;
      }

      return wasPressed;
    }

    public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
    {
      var wasMouseOver = MouseOver;

      MouseOver = IsDoubleClickHandled(e);

      if (Pressed)
      {
        if (TryFinishCreation(e))
          return true;

        var candle = GetChartParameters().CurrentCandle;

        var price = GetValueAtMouse(e);

        // Snaps the dragged position before it becomes the new Price and FirstPos.
        FindNearestPoint(ref price, ref candle);

        Price = price;

        FirstPos = candle;
        _firstTime = GetBarTime(FirstPos, false);
        return true;
      }

      return wasMouseOver != MouseOver;
    }
       
    public override double GetHitDistance(Point point)
    {
      if (IsUnderCursor)
        return -2;

      var dx = point.X;
      var dy = point.Y;

      var dist = GetDistance(dx, dy, _rec.X + _rec.Width / 2, _rec.Y + _rec.Height / 2);

      // Distance from the point to the centre of _rec, or -2 while placing.
      return dist;
    }

    public override void OnChartAttached(ChartViewModel chart)
    {
      base.OnChartAttached(chart);

      if (Panel == null)
      {
        FirstPos = GetBarIndex(_firstTime);

        if (_lastScale != GetChartParameters().ChartScale)
        {
          // Price is scaled by old scale over new scale, for example 3 over 1 triples it.
          var k = (double)_lastScale / GetChartParameters().ChartScale;

          Price *= k;

          _lastScale = GetChartParameters().ChartScale;
        }
      }
    }

    public override string ToString()
    {
      // Shown as the plain type name.
      return nameof(Dot);
    }

    #endregion

  }  
}
