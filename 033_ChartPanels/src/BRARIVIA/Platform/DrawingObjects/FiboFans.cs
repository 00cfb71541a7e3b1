/*
 * Draws a Fibonacci fan: a main line between two anchors, each a bar index and a price, plus one
 * fan line per level. Each fan line starts at the first anchor and passes through a price that
 * lies between the two anchor prices at that level's percentage. The first left click while
 * IsUnderCursor puts both anchors at the cursor and sets AutoSetSecondPos, so mouse moves drag the
 * second anchor until the next left click. When the drawing is selected, mouse down stores a
 * HitTest result in PressedElement, mouse moves then drag one anchor or shift the whole line, and
 * mouse up clears it. OnRender fills the pixel coordinates, handle rectangles and slope that
 * HitTest and GetHitDistance read, so hit testing reflects the last render. Bar times are saved
 * and bar indexes are rebuilt from them when the drawing is attached to a chart.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using SyveFen.Indicators.other;
using Newtonsoft.Json;
using BRARIVIA.Attributes;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Settings;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace BRARIVIA.Platform.DrawingObjects
{
	[DataContract]
	[KnownType(typeof (DrawingObject))]
	[ChartKind(ToolCategories.Fibonacci)]
	[MarketKind(DrawingLayers.Background)]
	public sealed class FiboFans : DrawingObject
	{
		#region Fields

		/// <summary>
		/// Pixel line y = _slope * x + _intercept through the two anchors, set by DrawLines and
		/// read by HitTest and GetHitDistance; a vertical main line gets slope 0.
		/// </summary>
		private double _intercept;
		private double _slope;
		/// <summary>
		/// Candle under the cursor at the previous drag step, so each move of a whole-line drag
		/// applies only the change since the last move.
		/// </summary>
		private int _barAB;
		/// <summary>
		/// Left-button press, compared in ProcessMouseUp with the release point to spot a plain
		/// click.
		/// </summary>
		private RenderControlMouseEventArgs _mouseDownArgs;
		private double _pressedPrice;
		/// <summary>
		/// Handle rectangles built in OnRender from the unclipped anchor pixels.
		/// </summary>
		private Rectangle _firstRect;
		private Rectangle _secondRect;
		private Rectangle _middleRect;
		/// <summary>
		/// Anchor pixels; DrawLines can overwrite them with ray ends or chart-edge clipping, and
		/// HitTest then uses those values.
		/// </summary>
		private int _secondY;
		private int _firstY;
		private int _secondX;
		private int _firstX;

		#endregion

		#region Int

		/// <summary>
		/// -1 until the first click places the anchors.
		/// </summary>
		[DataMember] public int FirstPos = -1;
		[DataMember] public Selection PressedElement = Selection.NONE;
		[DataMember] public int SecondPos = -1;

		#endregion

		#region Bool

		/// <summary>
		/// True while the second anchor follows the mouse after the placing click.
		/// </summary>
		[DataMember] public bool AutoSetSecondPos;

		#endregion

		#region Double

		[DataMember] public double FirstPrice;
		[DataMember] public double SecondPrice;

		#endregion

		#region DateTime

		[DataMember] public DateTime FirstTime;
		[DataMember] public DateTime SecondTime;

		#endregion

		#region Collection

		/// <summary>
		/// Percentages of the price span: 38.2 means 38.2% of SecondPrice - FirstPrice.
		/// </summary>
		private ObservableCollection<double> _levels = new ObservableCollection<double>(new[] { 38.2, 50, 61.8 });

		#endregion

		private bool _reverse;
		private bool _ray;

		#region Pen

		private PenSettings _linePen = new PenSettings
		{
			Color = System.Windows.Media.Colors.Red,
			DashStyle = System.Drawing.Drawing2D.DashStyle.Dash
		};

		private PenSettings _levelPen = new PenSettings
		{
			Color = System.Windows.Media.Colors.DodgerBlue
		};

		#endregion

		private FontSetting _font = new FontSetting
		{
			FontFamily = "Consolas",
			Size = 10
		};

		/// <summary>
		/// Absolute bar distance between the anchors, kept by CalculateBarsDiff.
		/// </summary>
		private int _barsDiff;

		#region Constructors

		public FiboFans(ChartViewModel chart)
			: base(chart)
		{
			folderPath = Strings.FibonacciFans;
			DefaultLabelHeight = 4;
		}

		#endregion

		#region Properties

		/// <summary>
		/// With Replace, Json.NET builds a new collection on load instead of adding saved levels to
		/// the three defaults.
		/// </summary>
		[DataMember]
		[JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
		[Display(ResourceType = typeof (Strings), Name = "Lines", GroupName = "Settings")]
		public ObservableCollection<double> Levels
		{
			get { return _levels; }
			set { _levels = value; }
		}

		[DataMember]
		[Display(ResourceType = typeof (Strings), Name = "FiboReverse", GroupName = "Settings")]
		public bool FiboReverse
		{
			get { return _reverse; }
			set { _reverse = value; }
		}

		[DataMember]
		[Display(ResourceType = typeof (Strings), Name = "MainLine", GroupName = "Visualization")]
		public PenSettings LinePen
		{
			get { return _linePen; }
			set { _linePen = value; }
		}

		[DataMember]
		[Display(ResourceType = typeof (Strings), Name = "FibonacciExtensions", GroupName = "Visualization")]
		public PenSettings LevelPen
		{
			get
			{
				return _levelPen;
			}
			set { _levelPen = value; }
		}

		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = "AsRay", GroupName = "Visualization")]
		public bool Ray
		{
			get { return _ray; }
			set { _ray = value; }
		}

		[DataMember]
		[Display(ResourceType = typeof (Strings), Name = "Font", GroupName = "Visualization")]
		public FontSetting Font
		{
			get { return _font; }
			set { _font = value; }
		}

		[DataMember]
		[Browsable(false)]
		public int BarsDiff
		{
			get { return _barsDiff; }
			set { _barsDiff = value; }
		}

		#endregion

		#region Protected methods

		protected override void OnRender(RenderContext context)
		{
			// Nothing is drawn while the object still waits for its placing click.
			if (IsUnderCursor) return;

			_firstX = GetChartCoordinates().GetXByBar(FirstPos);
			_secondX = GetChartCoordinates().GetXByBar(SecondPos);

			int bottom;
			int chRight = GetChartCoordinates().RightBottom.X;
			int top = 0;
			if (Panel == null)
			{
				// On the main chart the price is rounded to an int before mapping (Convert.ToInt32
				// rounds halves to even); panel prices map unrounded.
				_firstY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(FirstPrice));
				_secondY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(SecondPrice));
				bottom = GetChartCoordinates().ChartArea.Height;
			}
			else
			{
				var panel = (IPanel)Panel;
				_firstY = panel.GetYByValue(FirstPrice);
				_secondY = panel.GetYByValue(SecondPrice);
				top = panel.Rectangle.Y;
				int top1 = panel.Rectangle.Y;
				bottom = top1 + panel.Rectangle.Height;
			}

			// Handles sit at both anchors and at their midpoint.
			_firstRect = GetHandleRect(_firstX, _firstY);
			_secondRect = GetHandleRect(_secondX, _secondY);
			_middleRect = GetHandleRect((_firstX + _secondX) / 2, (_firstY + _secondY) / 2);

			// DrawLines goes first and may move the anchor pixels; DrawPoints tests visibility
			// with those moved values.
			DrawLines(context, chRight, bottom, top);
			DrawPoints(context, chRight, bottom, top);
		}

		#endregion

		#region Public methods

		public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
		{
			// Remembers the scale so OnChartAttached can rescale prices if it changes.
			_lastScale = GetChartParameters().ChartScale;
			if (e.Button == MouseButton.Left)
			{
				if (IsUnderCursor)
				{
					var panel = GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType);
					IsUnderCursor = false;

					// Both anchors start on the same candle and price, so the fan has zero length
					// until the mouse moves.
					FirstPos = SecondPos = GetChartParameters().CurrentCandle;
					FirstTime = SecondTime = GetBarTime(FirstPos, false);
					Panel = panel;
					FirstPrice = SecondPrice = panel != null ? panel.GetValueByY(e.Y) : GetChartParameters().CurrentPriceBelowMouse;
					CalculateBarsDiff();
					AutoSetSecondPos = true;
					return true;
				}
				// Any later left click ends the auto-follow of the second anchor.
				AutoSetSecondPos = false;
			}
			else if (e.Button == MouseButton.Right)
			{
				if (HandleDoubleClick(e))
					return true;
			}
			return false;
		}

		public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
		{
			var oldMouseOver = MouseOver;
			// A change in MouseOver makes the method return true, which requests a redraw even
			// without a drag.
			MouseOver = IsDoubleClickHandled(e);
			if (AutoSetSecondPos)
			{
				// Follows the cursor on every move, whether or not a button is held.
				SecondPos = GetChartParameters().CurrentCandle;
				SecondTime = GetBarTime(SecondPos, false);
				SecondPrice = Panel == null ? GetChartParameters().CurrentPriceBelowMouse : ((IPanel)Panel).GetValueByY(e.Y);
			}

			if (PressedElement != Selection.NONE)
			{
				if (TryFinishCreation(e))
				{
					PressedElement = Selection.NONE;
					return true;
				}

				// Handle drags snap the cursor price and bar through FindNearestPoint before
				// storing them.
				if (PressedElement == Selection.FirstRect)
				{
					var pos = GetChartParameters().CurrentCandle;
					var plot = (IPanel)Panel;
					var price = Panel == null ? GetChartParameters().CurrentPriceBelowMouse : plot.GetValueByY(e.Y);
					FindNearestPoint(ref price, ref pos);
					FirstPos = pos;
					FirstTime = GetBarTime(FirstPos, false);
					FirstPrice = price;
					CalculateBarsDiff();
					return true;
				}
				if (PressedElement == Selection.SecondRect)
				{
					var pos = GetChartParameters().CurrentCandle;
					var plot = (IPanel)Panel;
					var price = Panel == null ? GetChartParameters().CurrentPriceBelowMouse : plot.GetValueByY(e.Y);
					FindNearestPoint(ref price, ref pos);
					SecondPos = pos;
					SecondTime = GetBarTime(SecondPos, false);
					SecondPrice = price;
					return true;
				}
				if (PressedElement == Selection.Line)
				{
					var plot = (IPanel)Panel;
					double price = Panel != null ? plot.GetValueByY(e.Y) : GetChartParameters().CurrentPriceBelowMouse;
					double priceShift = _pressedPrice - price;
					int barShift = _barAB - GetChartParameters().CurrentCandle;

					FirstPos = FirstPos - barShift;
					SecondPos = SecondPos - barShift;

					FirstPrice = FirstPrice - priceShift;
					SecondPrice = SecondPrice - priceShift;

					FirstTime = GetBarTime(FirstPos, false);
					SecondTime = GetBarTime(SecondPos, false);

					_pressedPrice = price;
					_barAB = GetChartParameters().CurrentCandle;
					CalculateBarsDiff();
					return true;
				}
			}
			// True means the chart should repaint.
			return AutoSetSecondPos || oldMouseOver != MouseOver;
		}

		public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
		{
			return HitTest(e.Location) != Selection.NONE;
		}

		public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
		{
			if (e.Button != MouseButton.Left) return false;
			// During placing the press is consumed, so the drawing does not start a drag.
			if (IsUnderCursor || AutoSetSecondPos) return true;
            if (!AutoSetSecondPos)
                _mouseDownArgs = e;

			bool isMouseOver = IsDoubleClickHandled(e);
			if (isMouseOver && Selected)
			{
			    if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
			        isCreating = true;
				// Stores which part was grabbed and where, as the base for the drag math in
				// ProcessMouseMove.
				PressedElement = HitTest(e.Location);
				_pressedPrice = Panel == null ? GetChartParameters().CurrentPriceBelowMouse : ((IPanel)Panel).GetValueByY(e.Y);
				_barAB = GetChartParameters().CurrentCandle;
			}
			return isMouseOver;
		}

		public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
		{
            // Passes the release on to the object last created and then clears that reference.
            lastCreated?.ProcessMouseUp(e);
            lastCreated = null;

			if (e.Button == MouseButton.Middle) 
				return false;
			if (IsUnderCursor || AutoSetSecondPos) 
				return true;
			bool pressed = PressedElement != Selection.NONE;
			PressedElement = Selection.NONE;

			if (e.Button == MouseButton.Left)
			{
				if (_mouseDownArgs != null)
				{
					// Press and release on the same pixel over the drawing toggle its selection
					// instead of ending a drag.
					if (_mouseDownArgs.X == e.X && _mouseDownArgs.Y == e.Y && IsDoubleClickHandled(e))
					{
						Selected = !Selected;
						return true;
					}
				}
			}
			return pressed;
		}

		public override StdCursor GetCursor(RenderControlMouseEventArgs e)
		{
			if (IsUnderCursor || AutoSetSecondPos) 
				return StdCursor.None;
			if (Selected)
			{
				var status = HitTest(e.Location);
				// Dragging the line moves it in all directions, so it gets SizeAll; the handles
				// get SizeNESW.
				if (status == Selection.Line) 
					return StdCursor.SizeAll;
				if (status == Selection.FirstRect || status == Selection.SecondRect) 
					return StdCursor.SizeNESW;
			}
			else if(MouseOver)
				return StdCursor.None;
			return base.GetCursor(e);
		}

		public override void OnChartAttached(ChartViewModel container)
		{
			ChartCore = container;
			// Bar indexes depend on the loaded data, so they are rebuilt from the saved times.
			FirstPos = GetBarIndex(FirstTime);
			SecondPos = GetBarIndex(SecondTime);
			if (Panel == null)
			{
				if (_lastScale != GetChartParameters().ChartScale)
				{
					// Prices are scaled by old/new scale: a _lastScale of 100 and a new scale of
					// 10 give delta 10, so a price of 5 becomes 50.
					double delta = (double)_lastScale / GetChartParameters().ChartScale;
					FirstPrice *= delta;
					SecondPrice *= delta;
					_lastScale = GetChartParameters().ChartScale;
				}
			}
		}

		public override double GetHitDistance(Point point)
		{
			// Returns -2 while placing and -1 on a handle; on the line it returns the vertical
			// pixel distance when that distance is at most DefaultLabelHeight.
			if (IsUnderCursor || AutoSetSecondPos) return -2;

			var status = HitTest(point);

			switch (status)
			{
				case Selection.FirstRect:
					return -1;
				case Selection.SecondRect:
					return -1;
				case Selection.Line:
					var y = _slope*point.X + _intercept;
					// For a vertical line the slope is 0, so y equals _firstY and points far from
					// it fall back to the base distance.
					if (!(Math.Abs(y - point.Y) <= DefaultLabelHeight))
						return base.GetHitDistance(point);
					return Math.Abs(point.Y - y);
				case Selection.NONE:
					return base.GetHitDistance(point);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		#endregion

		#region private methods

		private Selection HitTest(Point point)
		{
			int bottom, top = 0;
			int chRight = GetChartCoordinates().RightBottom.X;
			if (Panel == null)
			{
				var rect = GetChartCoordinates().ChartArea;
				bottom = rect.Height;
			}
			else
			{
				var panel = (IPanel) Panel;
				var rect = panel.Rectangle;
				top = rect.Y;
				rect = panel.Rectangle;
				int top1 = rect.Y;
				rect = panel.Rectangle;
				bottom = top1 + rect.Height;
			}
			// Points right of the chart area, or above or below the panel's vertical span, never
			// hit.
			if ((point.X > chRight) || (point.Y < top) || (point.Y > bottom)) return Selection.NONE;

			#region First Rect

			if (point.Y >= _firstRect.Y && point.Y <= _firstRect.Y + _firstRect.Height && point.X >= _firstRect.X && point.X <= _firstRect.X + _firstRect.Width)
				return Selection.FirstRect;

			#endregion

			#region Second Rect

			if (point.Y >= _secondRect.Y && point.Y <= _secondRect.Y + _secondRect.Height && point.X >= _secondRect.X && point.X <= _secondRect.X + _secondRect.Width)
				return Selection.SecondRect;

			#endregion

			#region Line[]

			// A box around the anchors, padded by DefaultLabelHeight, filters first. With anchors
			// (10,100) and (50,60), the slope is -1 and the intercept 110, so point (30,82) gives
			// y = 80; the gap of 2 is at most 4, so it is a Line hit.
			if (point.Y >= Math.Min(_firstY, _secondY) - DefaultLabelHeight && point.Y <= Math.Max(_firstY, _secondY) + DefaultLabelHeight && point.X >= Math.Min(_firstX, _secondX) - DefaultLabelHeight &&
				point.X <= Math.Max(_firstX, _secondX) + DefaultLabelHeight)
			{
				double y = _slope*point.X + _intercept;
				// A vertical line has no usable slope, so only the horizontal distance counts.
				if (_secondX == _firstX && Math.Abs(_firstX - point.X) <= DefaultLabelHeight)
					return Selection.Line;
				if (Math.Abs(y - point.Y) <= DefaultLabelHeight)
					return Selection.Line;
			}

			#endregion

			return Selection.NONE;
		}

		private void CalculateBarsDiff()
		{
			BarsDiff = Math.Max(FirstPos, SecondPos) - Math.Min(FirstPos, SecondPos);
		}

		private void DrawPoints(RenderContext context, int chRight, int bottom, int top)
		{
			if ((Selected || MouseOver || AutoSetSecondPos))
			{
				// Each marker is drawn only if its position is inside the chart area.
				if (_firstX < chRight && _firstY >= top && _firstY <= bottom)
					RenderSelectionMarker(context, _firstRect);
				int x = _secondRect.X + _secondRect.Width/2, y = _secondRect.Y + _secondRect.Height/2;
				if (x < chRight)
				{
					if (y >= top && _secondY <= bottom)
						RenderSelectionMarker(context, _secondRect);
				}
				if ((_firstX + x)/2 < chRight && (_firstY + y)/2 >= top && (_firstY + y)/2 <= bottom)
					RenderSelectionMarker(context, _middleRect);
			}
		}

		private void DrawLines(RenderContext context, int chRight, int bottom, int top)
		{
			// With both anchors on one bar no fan is drawn, since a fan slope would need a
			// horizontal span.
			if (FirstPos != SecondPos)
			{
				var delta = SecondPrice - FirstPrice;
				foreach (var level in Levels)
				{
					// The level price is rounded to a whole number. FirstPrice 100, SecondPrice
					// 200 and level 38.2 give 100 + round(38.2) = 138, or 200 - 38 = 162 when
					// reversed.
					var tmp = !FiboReverse ? FirstPrice + Math.Round(delta*level/100) : SecondPrice - Math.Round(delta*level/100);
					var v2 = Panel == null ? GetChartCoordinates().GetYByPrice(Convert.ToInt32(tmp)) : ((IPanel)Panel).GetYByValue(tmp);
					// Slope from the first anchor through (secondX, level y); the line runs to the
					// right edge when the second anchor is to the right, and otherwise to x = 0,
					// where y = b.
					var k = _secondX - _firstX == 0 ? 0 : (double)(v2 - _firstY) / (_secondX - _firstX);
					var b = (int)Math.Round(_firstY - k * _firstX);

					int tx1 = SecondPos > FirstPos ? chRight : 0;
					int ty1 = SecondPos > FirstPos ? (int)Math.Round(k * chRight + b) : b;
					context.DrawLine(LevelPen.RenderObject, _firstX, _firstY, tx1, ty1);
					// The label sits at the second anchor's x at the level's height.
					context.DrawString($"{level}", Font.RenderObject, LevelPen.RenderObject.Color, _secondX, v2);
				}
			}

			// Uses the anchor pixels before ray extension and clipping, so the hit-test line
			// matches the drawn segment.
			_slope = _secondX - _firstX != 0 ? (double) (_secondY - _firstY)/(_secondX - _firstX) : 0;
			_intercept = _firstY - _slope*_firstX;

			// As a ray, the second end moves to the right or left edge, or to the bottom or top
			// when both anchors share a bar.
			if (Ray)
			{
				if (SecondPos > FirstPos)
				{
					_secondX = chRight;
					_secondY = Convert.ToInt32(_slope*_secondX + _intercept);
				}
				else if (SecondPos < FirstPos)
				{
					_secondX = 0;
					_secondY = Convert.ToInt32(_slope*_secondX + _intercept);
				}
				else if (FirstPrice > SecondPrice)
				{
					_secondY = bottom;
					_secondX = _firstX;
				}
				else if (FirstPrice < SecondPrice)
				{
					_secondY = 0;
					_secondX = _firstX;
				}
			}
			// The main line is skipped when both ends lie past one edge.
			if (_firstX > chRight && _secondX > chRight) return;
			if (_firstY > bottom && _secondY > bottom) return;
			if (_firstY < top && _secondY < top) return;
			// Ends outside the area slide along the line to the edge; for y edges this solves x =
			// (y - intercept) / slope.
			if (_firstX > chRight)
			{
				_firstX = chRight;
				_firstY = Convert.ToInt32(_slope*_firstX + _intercept);
			}
			if (_secondX > chRight)
			{
				_secondX = chRight;
				_secondY = Convert.ToInt32(_slope*_secondX + _intercept);
			}
			if (_firstY < top)
			{
				// With slope 0 this solve is impossible, so the main line is not drawn.
				if (_slope == 0) return;
				_firstY = top;
				_firstX = Convert.ToInt32((_firstY - _intercept)/_slope);
			}
			if (_secondY < top)
			{
				if (_slope == 0) return;
				_secondY = top;
				_secondX = Convert.ToInt32((_secondY - _intercept)/_slope);
			}
			if (_firstY > bottom)
			{
				if (_slope == 0) return;
				_firstY = bottom;
				_firstX = Convert.ToInt32((_firstY - _intercept) / _slope);
			}
			if (_secondY > bottom)
			{
				if (_slope == 0) return;
				_secondY = bottom;
				_secondX = Convert.ToInt32((_secondY - _intercept) / _slope);
			}
			context.DrawLine(LinePen.RenderObject, _firstX, _firstY, _secondX, _secondY);
		}

		#endregion

		#region Public Overrides

		public override string ToString()
		{
			return "Fibonacci Fans";
		}

		#endregion

		#region Nested

		public enum Selection
		{
			/// <summary>
			/// NONE is the idle state of PressedElement and the no-hit result of HitTest.
			/// </summary>
			FirstRect, SecondRect, NONE, Line
		}

		#endregion
	}
}
