/*
 * Shades a vertical band over a range of bars, from FirstPos through SecondPos, across the full
 * chart height. The band has a line at each edge and three handles: one on each edge and one in
 * the middle. Positions are kept both as bar indexes and as serialized bar times, and
 * OnChartAttached rebuilds the indexes from the times. A left click while IsUnderCursor anchors
 * both edges and sets _autoSetSecondPos, so each mouse move drags the second edge until the next
 * left click. After that, a press on a selected object's hit region records _pressedElement, moves
 * shift one edge or both, and mouse up ends the drag; OnRender fills the handle rectangles that
 * GetSelection later hit-tests.
 */
namespace BRARIVIA.Platform.DrawingObjects
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Runtime.Serialization;
	using System.Windows.Forms;
	using BRARIVIA.Localization;
	using BRARIVIA.Rendering;
	using BRARIVIA.Rendering.Context;
	using BRARIVIA.Rendering.Control;
	using BRARIVIA.Rendering.Tools;
	using global::Utils.Common.Logging;

	[DataContract]
	[ChartKind(1)]
	[MarketKind(0)]
	public sealed class HighlightX : DrawingObject
	{
		/// <summary>
		/// Holds every dash style except Custom, which the Style setter turns into Solid.
		/// </summary>
		private DashStyle dashStyle;

		/// <summary>
		/// Press event kept so ProcessMouseUp can tell a click with no movement from a drag.
		/// </summary>
		private RenderControlMouseEventArgs pressMouseArgs;

		/// <summary>
		/// Bar under the mouse at the press, then at each later move step of a middle-handle drag.
		/// </summary>
		protected int pressCandle;

		protected double pressPrice;

		/// <summary>
		/// The handle rectangles are filled only in OnRender, at half the chart height, so hit
		/// tests use the positions from the last render.
		/// </summary>
		internal Rectangle firstHandleRect;

		internal Rectangle secondHandleRect;

		internal Rectangle thirdHandleRect;

		/// <summary>
		/// firstX is the left pixel of bar FirstPos, and secondX is the left pixel of the bar after
		/// SecondPos, so bar SecondPos lies inside the band.
		/// </summary>
		internal int firstX;

		internal int secondX;

		/// <summary>
		/// Part being dragged; NONE when no drag is in progress.
		/// </summary>
		[DataMember]
		public Selection _pressedElement = Selection.NONE;

		/// <summary>
		/// True from the creation click until the next left click; meanwhile moves drive SecondPos.
		/// </summary>
		[DataMember]
		private bool _autoSetSecondPos;

		[DataMember]
		public DateTime _firstTime;

		[DataMember]
		public DateTime _secondTime;

		/// <summary>
		/// -1 marks an unplaced edge; OnRender draws nothing while both edges are negative.
		/// </summary>
		[DataMember]
		public int FirstPos = -1;

		[DataMember]
		public int SecondPos = -1;

		/// <summary>
		/// Opacity level kept between 0 and 10 by the AreaOpacility setter.
		/// </summary>
		private int areaOpacity = 9;

		private int width = 1;

		internal System.Drawing.Color areaColor = System.Drawing.Color.FromArgb(80, 59, 59, 254);

		internal System.Drawing.Color lineColor = System.Drawing.Color.FromArgb(255, 59, 59, 254);

		public bool IsInteractive = true;

		public bool IsMoveEnabled;

		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = "Width", GroupName = "Visualization")]
		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				// Values below 1 become 1, so 0 or -3 both give a 1-pixel line.
				width = Math.Max(value, 1);
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = "DashStyle", GroupName = "Visualization")]
		public DashStyle Style
		{
			get
			{
				return dashStyle;
			}
			set
			{
				if (value == DashStyle.Custom)
				{
					value = DashStyle.Solid;
				}

				dashStyle = value;
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = "AreaColor", GroupName = "Visualization")]
		public System.Windows.Media.Color AreaColor
		{
			get
			{
				return areaColor.To();
			}
			set
			{
				// Applies the stored opacity level to the incoming color, so the area keeps the
				// level set through AreaOpacility.
				areaColor = value.SetTransparencyLevel(areaOpacity);
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = "AreaTransparency", GroupName = "Visualization")]
		public int AreaOpacility
		{
			get
			{
				return areaOpacity;
			}
			set
			{
				// Clamped to 0..10: 15 becomes 10 and -2 becomes 0. The level is then applied to
				// the current area color.
				areaOpacity = Math.Min(Math.Max(value, 0), 10);
				areaColor = areaColor.SetTransparencyLevel(areaOpacity);
			}
		}

		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Visualization")]
		public System.Windows.Media.Color Color
		{
			get
			{
				return lineColor.To();
			}
			set
			{
				lineColor = value.To();
			}
		}

		public HighlightX(ChartViewModel e)
			: base(e)
		{
			folderPath = EmbeddedStringLoader.Lookup(1805320984);
		}

		protected override void OnRender(RenderContext context)
		{
			try
			{
				// Nothing is drawn while the object still waits for its first placement click.
				if (IsUnderCursor)
				{
					return;
				}

				if (FirstPos < 0 && SecondPos < 0)
				{
					return;
				}

				firstX = GetChartCoordinates().GetXByBar(FirstPos, true);
				secondX = GetChartCoordinates().GetXByBar(SecondPos + 1, true);
				var plotRight = GetChartCoordinates().RightBottom.X;
				var leftX = Math.Min(firstX, secondX);
				int handleY;
				var rightX = Math.Max(firstX, secondX);
				// A band that starts left of the plot is pinned to pixel -1, which also puts the
				// visible edge in secondX. Edges at -40 and 120 become -1 and 120. A band wholly
				// left of the plot is skipped.
				if (leftX < 0)
				{
					if (rightX >= 0)
					{
						firstX = -1;
						secondX = rightX;
					}
					else
					{
						return;
					}
				}

				if (firstX > plotRight && secondX > plotRight)
				{
					return;
				}

				handleY = GetChartCoordinates().ChartArea.Height / 2;
				firstHandleRect = GetHandleRect(firstX, handleY);
				secondHandleRect = GetHandleRect(secondX, handleY);
				thirdHandleRect = GetHandleRect((firstX + secondX) / 2, handleY);

				// The area is drawn first, so the handles paint over it.
				DrawArea(context, plotRight);
				DrawHandles(context, plotRight);
			}
			catch (Exception ex)
			{
				// Errors are logged here rather than thrown out of OnRender.
				LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805321193), ex, true);
			}
		}

		public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
		{
			_lastScale = GetChartParameters().ChartScale;
			if (e.Button == MouseButtons.Left)
			{
				// Creation click: both edges land on the current candle, so hitTolerance becomes 0
				// and later moves drag only the second edge.
				if (IsUnderCursor)
				{
					IsUnderCursor = false;
					var currentCandle = GetChartParameters().CurrentCandle;
					SecondPos = currentCandle;
					FirstPos = currentCandle;
					_firstTime = GetBarTime(FirstPos, false);
					_secondTime = _firstTime;
					_autoSetSecondPos = true;
					hitTolerance = FirstPos - SecondPos;
					return true;
				}

				// Any later left click ends auto placement and stores the signed bar difference of
				// the edges.
				hitTolerance = FirstPos - SecondPos;
				_autoSetSecondPos = false;
			}
			else if (e.Button == MouseButtons.Right && HandleDoubleClick(e))
			{
				return true;
			}

			return false;
		}

		public override void OnChartAttached(ChartViewModel chartCore)
		{
			// Bar indexes are rebuilt from the stored times, so the band keeps its time range on
			// the attached chart.
			ChartCore = chartCore;
			if (Panel == null && _lastScale != GetChartParameters().ChartScale)
			{
				_lastScale = GetChartParameters().ChartScale;
			}

			FirstPos = GetBarIndex(_firstTime);
			SecondPos = GetBarIndex(_secondTime);
			hitTolerance = Math.Abs(FirstPos - SecondPos);
		}

		public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
		{
			// The previous hover state is kept so the method can report a change.
			var mouseOver = MouseOver;
			MouseOver = IsDoubleClickHandled(e);
			if (_autoSetSecondPos)
			{
				SecondPos = GetChartParameters().CurrentCandle;
				_secondTime = GetBarTime(SecondPos, true);
				return true;
			}

			if (_pressedElement != Selection.NONE)
			{
				// When TryFinishCreation succeeds, the drag ends before any edge is moved.
				if (TryFinishCreation(e))
				{
					_pressedElement = Selection.NONE;
					return true;
				}

				switch (_pressedElement)
				{
				// The first-edge handle and the zone near the first edge line both move FirstPos;
				// the second-edge handle and zone move SecondPos.
				case Selection.FirstRect:
				case Selection.Line:
					FirstPos = GetChartParameters().CurrentCandle;
					_firstTime = GetBarTime(FirstPos, false);
					return true;
				case Selection.SecondRect:
				case Selection.FourthRect:
					SecondPos = GetChartParameters().CurrentCandle;
					_secondTime = GetBarTime(SecondPos, true);
					return true;
				case Selection.ThirdRect:
					{
						var currentPriceBelowMouse = GetChartParameters().CurrentPriceBelowMouse;
						// The band moves by the bar delta since the previous move, not since the
						// press, so pressCandle is reset after each step. Example: press on bar 50
						// and move to bar 53. barShift is -3, so both edges move 3 bars to the right.
						var barShift = pressCandle - GetChartParameters().CurrentCandle;
						FirstPos -= barShift;
						SecondPos -= barShift;
						_secondTime = GetBarTime(SecondPos, true);
						_firstTime = GetBarTime(FirstPos, false);
						pressPrice = currentPriceBelowMouse;
						pressCandle = GetChartParameters().CurrentCandle;
						return true;
					}
				}
			}

			// Outside a drag, returns true only when the hover state flipped.
			return mouseOver != MouseOver;
		}

		public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
		{
			// Used as a hit test: true when the point falls on any handle or near either edge.
			return GetSelection(e.Location) != Selection.NONE;
		}

		public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return false;
			}

			if (IsUnderCursor || _autoSetSecondPos)
			{
				return true;
			}

			pressMouseArgs = ((!_autoSetSecondPos) ? e : null);
			// A drag starts only on an already selected object; an unselected band must first be
			// selected by a click.
			if (IsDoubleClickHandled(e) && Selected)
			{
				if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
				{
					isCreating = true;
				}

				_pressedElement = GetSelection(e.Location);
				pressPrice = GetChartParameters().CurrentPriceBelowMouse;
				pressCandle = GetChartParameters().CurrentCandle;
			}

			// A press on the band is consumed even when it starts no drag, so the base class does
			// not handle it.
			if (IsDoubleClickHandled(e) || _autoSetSecondPos)
			{
				return true;
			}

			return base.ProcessMouseDown(e);
		}

		public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
		{
			// lastCreated gets the release first and is cleared, whatever the button.
			lastCreated?.ProcessMouseUp(e);
			lastCreated = null;
			if (e.Button == MouseButtons.Middle)
			{
				return false;
			}

			if (IsUnderCursor || _autoSetSecondPos)
			{
				return true;
			}

			// Returns true when this release ends a drag.
			var wasPressed = _pressedElement != Selection.NONE;
			_pressedElement = Selection.NONE;

			// A release at the exact press pixel on the band counts as a click and toggles
			// selection.
			if (e.Button == MouseButtons.Left && pressMouseArgs != null && pressMouseArgs.X == e.X && pressMouseArgs.Y == e.Y && IsDoubleClickHandled(e))
			{
				Selected = !Selected;
				return true;
			}

			return wasPressed;
		}

		public override StdCursor GetCursor(RenderControlMouseEventArgs e)
		{
			if (IsUnderCursor || _autoSetSecondPos)
			{
				return StdCursor.Cross;
			}

			if (Selected)
			{
				var selection = GetSelection(e.Location);
				switch (selection)
				{
				case Selection.FirstRect:
				case Selection.SecondRect:
				case Selection.Line:
				case Selection.FourthRect:
					return StdCursor.MoveHorizontal;
				case Selection.ThirdRect:
					return StdCursor.MoveAll;
				}
			}
			else if (MouseOver)
			{
				return StdCursor.Cross;
			}

			return base.GetCursor(e);
		}

		public override double GetHitDistance(Point point)
		{
			// During placement, and on any handle or the second-edge zone, fixed negative values
			// are returned; misses and the first-edge zone use the base distance.
			if (IsUnderCursor || _autoSetSecondPos)
			{
				return -2.0;
			}

			switch (GetSelection(point))
			{
			case Selection.FirstRect:
			case Selection.SecondRect:
			case Selection.ThirdRect:
			case Selection.FourthRect:
				return -1.0;
			case Selection.NONE:
			case Selection.Line:
				return base.GetHitDistance(point);
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		public override string ToString()
		{
			return EmbeddedStringLoader.Lookup(1805321157);
		}

		private void DrawHandles(RenderContext context, int plotRight)
		{
			// Handles appear only while selected, hovered or being placed.
			if (!Selected && !MouseOver && !_autoSetSecondPos)
			{
				return;
			}

			// Edge handles at or right of plotRight are skipped; the middle handle is always
			// drawn.
			if (firstX < plotRight)
			{
				RenderSelectionMarker(context, firstHandleRect);
			}

			if (secondX < plotRight)
			{
				RenderSelectionMarker(context, secondHandleRect);
			}

			RenderSelectionMarker(context, thirdHandleRect);
		}

		private void DrawArea(RenderContext context, int plotRight)
		{
			var left = Math.Min(Math.Min(firstX, secondX), plotRight);
			// Both the left and right edges are clamped to the right border plotRight. When the band
			// starts right of it, the width becomes 0.
			var right = Math.Min(left + Math.Abs(secondX - firstX), plotRight);
			var leftMinusRight = left - right;
			// Here right is never below left, so leftMinusRight is zero or negative and Math.Abs gives the
			// width. Example: edges at 100 and 300 with plotRight 250 give x 100 and width 150.
			var rectangle = new Rectangle(left, 0, Math.Abs(leftMinusRight), GetChartCoordinates().ChartArea.Height);
			context.FillRectangle(areaColor, rectangle);
			// The edge lines follow the clamped rectangle, so a band running past plotRight shows
			// its right line at plotRight.
			var renderPen = new RenderPen(lineColor, width)
			{
				DashStyle = Style
			};
			context.DrawLine(renderPen, rectangle.X, rectangle.Y, rectangle.X, rectangle.Y + rectangle.Height);
			context.DrawLine(renderPen, rectangle.X + rectangle.Width, rectangle.Y, rectangle.X + rectangle.Width, rectangle.Y + rectangle.Height);
		}

		/// <summary>
		/// Checks run in a fixed order: points right of the plot or outside its height miss, then
		/// the three handles, then the edge zones. Where regions overlap, the earlier check wins.
		/// </summary>
		private Selection GetSelection(Point point)
		{
			var right = GetChartCoordinates().RightBottom.X;
			var top = 0;
			var bottom = GetChartCoordinates().ChartArea.Height;

			if (point.X > right || point.Y < top || point.Y > bottom)
			{
				return Selection.NONE;
			}

			if (point.Y >= firstHandleRect.Y && point.Y <= firstHandleRect.Y + firstHandleRect.Height && point.X >= firstHandleRect.X && point.X <= firstHandleRect.X + firstHandleRect.Width)
			{
				return Selection.FirstRect;
			}

			if (point.Y >= secondHandleRect.Y && point.Y <= secondHandleRect.Y + secondHandleRect.Height && point.X >= secondHandleRect.X && point.X <= secondHandleRect.X + secondHandleRect.Width)
			{
				return Selection.SecondRect;
			}

			if (point.Y >= thirdHandleRect.Y && point.Y <= thirdHandleRect.Y + thirdHandleRect.Height && point.X >= thirdHandleRect.X && point.X <= thirdHandleRect.X + thirdHandleRect.Width)
			{
				return Selection.ThirdRect;
			}

			// The edge zones extend DefaultLabelHeight pixels to either side of each edge line,
			// over the full height.
			if (Math.Abs(point.X - firstX) < DrawingObject.DefaultLabelHeight)
			{
				return Selection.Line;
			}

			if (Math.Abs(point.X - secondX) < DrawingObject.DefaultLabelHeight)
			{
				return Selection.FourthRect;
			}

			return Selection.NONE;
		}

		/// <summary>
		/// FirstRect, SecondRect and ThirdRect are the first-edge, second-edge and middle handles.
		/// Line and FourthRect are the zones near the first and second edge lines.
		/// </summary>
		public enum Selection
		{
			FirstRect = 0,
			SecondRect = 1,
			NONE = 2,
			Line = 3,
			ThirdRect = 4,
			FourthRect = 5,
		}
	}
}
