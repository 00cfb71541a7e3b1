/*
 * Draws a price label anchored at a bar: a short horizontal line from the bar's x position,
 * followed by the formatted price text in the same color. While it follows the cursor, a left
 * click places it by storing the price under the mouse, the bar after the current candle, and that
 * bar's time. On a selected label, mouse-down sets Pressed, and later mouse moves re-snap the
 * price and position. A mouse-up at the same point as the mouse-down toggles selection. When the
 * chart is attached again, the bar index is rebuilt from the stored time and the price is rescaled
 * by the change in chart scale.
 */
namespace BRARIVIA.Platform.DrawingObjects;

using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using SyveFen;
using BRARIVIA.Localization;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;

using DrawingColor = System.Drawing.Color;
using DrawingPoint = System.Drawing.Point;
using DrawingRectangle = System.Drawing.Rectangle;
using Media = System.Windows.Media;
using MouseButtons = System.Windows.Forms.MouseButtons;

[DataContract]
[ChartKind((byte)1)]
[MarketKind((byte)0)]
public sealed class RightPriceMetka : DrawingObject
{
	/// <summary>
	/// Handle rectangle from the last render; hit tests and hit distance read it, so they reflect
	/// where the label was last drawn.
	/// </summary>
	private DrawingRectangle _boundsRect;
	/// <summary>
	/// Kept so mouse-up can tell a click, meaning the same X and Y, from a drag.
	/// </summary>
	private RenderControlMouseEventArgs _mouseDown;
	private DrawingColor _priceLineColor = DrawingColor.FromArgb(144, 26, 127, 244);
	private double _textSize = 9;

	/// <summary>
	/// Время свечи, по которой будут рисоваться метки.
	/// </summary>
	[DataMember]
	public DateTime _firstTime;

	/// <summary>
	/// Цена, по которой будет выводиться метка.
	/// </summary>
	[DataMember]
	public double Price;

	/// <summary>
	/// Позиция, с которой будут рисоваться метки.
	/// </summary>
	[DataMember]
	public int FirstPos = -1;

	public RightPriceMetka(ChartViewModel chart) : base(chart)
	{
		folderPath = EmbeddedStringLoader.Lookup(1805352875);
	}

	protected override void OnRender(RenderContext context)
	{
		// Nothing is drawn while the label is still following the cursor and has not been placed.
		if (IsUnderCursor) return;

		int y = GetChartCoordinates().GetYByPrice(Convert.ToInt32(Price), false);
		DrawingColor color = _priceLineColor;

		if (Panel != null) return;
		string priceText = FormatPrice(Price);

		var pen = new RenderPen(color);

		//determine x axis of right aligned metke
		int x = GetChartCoordinates().GetXByBar(FirstPos, false);

		// For intrabar charts the anchor shifts right by half a bar width, e.g. a width of 10
		// moves x by 5.
		if (GetChartParameters().BarsType == BarsType.IntraBar) x += (int)GetChartParameters().BarsWidth / 2;

		//out of chart
		if (y > GetChartCoordinates().ChartArea.Height || y < 0) return;

		// The line length is the bar width but at least 5 pixels, so narrow bars still get a
		// visible stub.
		var minmetkalen = (int)GetChartParameters().BarsWidth;
		if (minmetkalen < 5) minmetkalen = 5;

		var font = new RenderFont(GetChartParameters().Settings.Axisfont.FontFamily, (float)TextSize);
		var size = context.MeasureString(priceText, font);
		// The text box is padded by 3 pixels in each dimension; its height is halved below to
		// center the text on y.
		int metkaHeight = size.Height + 3;
		int metkaSize = size.Width + 3;

		//out of chart
		if (x > GetChartCoordinates().RightBottom.X) return;
		// Drawing is skipped only when the whole line plus text ends left of 0, so a partly
		// visible label is still drawn.
		if (x + minmetkalen + metkaSize < 0) return;

		context.DrawLine(pen, x, y, x + minmetkalen, y);

		// Saved on every drawn frame so the next mouse events hit-test against this frame's
		// position.
		_boundsRect = GetHandleRect(x, y);

		var rectangle = new DrawingRectangle(x + minmetkalen, y - metkaHeight / 2, metkaSize, metkaHeight);
		context.DrawString(priceText, font, color, rectangle);

		if (MouseOver || Selected) RenderSelectionMarker(context, _boundsRect);
	}

	/// <summary>
	/// Double click.
	/// </summary>
	public override bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e)
	{
		return HandleDoubleClick(e);
	}

	/// <summary>
	/// Determines if point belongs to this metka.
	/// </summary>
	/// <param name="e">Mouse event args.</param>
	/// <returns>True if belongs to.</returns>
	public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
	{
		// The handle rectangle is widened by 3 pixels on each side; e.g. a rectangle at Y 100 with
		// height 10 accepts Y from 97 to 113.
		if (e.Y < _boundsRect.Y - 3 || e.Y > _boundsRect.Y + _boundsRect.Height + 3) return false;
		if (e.X >= _boundsRect.X - 3 && e.X <= _boundsRect.X + _boundsRect.Width + 3) return true;

		return false;
	}

	/// <inheritdoc/>
	public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
	{
		_lastScale = GetChartParameters().ChartScale;

		if (e.Button == MouseButtons.Left)
		{
			if (IsUnderCursor)
			{
				// Placement is refused over a panel, so the label keeps following the cursor.
				if (GetChartSource().FindPanel(e.Y, e.X, GetChartParameters().BarsType) != null) return false;

				IsUnderCursor = false;
				Price = GetChartParameters().CurrentPriceBelowMouse;
				// The anchor is the bar after the current candle; its time is stored so
				// OnChartAttached can rebuild the index.
				FirstPos = GetChartParameters().CurrentCandle + 1;

				_firstTime = GetBarTime(FirstPos, false);

				return true;
			}
		}
		else if (e.Button == MouseButtons.Right)
		{
			return ProcessMouseDoubleClick(e);
		}

		return false;
	}

	/// <inheritdoc/>
	public override StdCursor GetCursor(RenderControlMouseEventArgs e)
	{
		if (IsUnderCursor) return StdCursor.Pin;
		if (Selected && IsDoubleClickHandled(e)) return StdCursor.Defer;

		return base.GetCursor(e);
	}

	/// <inheritdoc/>
	public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
	{
		if (e.Button != MouseButtons.Left) return false; // LButton

		if (!IsUnderCursor)
		{
			_mouseDown = e;
		}
		else
		{
			// While the label is unplaced, mouse-down is consumed without being recorded.
			return true;
		}

		if (IsDoubleClickHandled(e) && Selected)
		{
			// start moving, all moving is processed in ProcessMouseMove
			if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing()) isCreating = true;
			Pressed = true;

			return true;
		}

		if (IsDoubleClickHandled(e))
		{
			// button where pressed
			return true;
		}

		return base.ProcessMouseDown(e);
	}

	/// <inheritdoc/>
	public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
	{
		// The mouse-up is forwarded to the last created object once, and then the reference is
		// cleared.
		if (lastCreated != null) lastCreated.ProcessMouseUp(e);

		lastCreated = null;

		if (e.Button == MouseButtons.Middle)
		{
			return false;
		}

		// Pressed is cleared on any non-middle release; the returned value reports whether a drag
		// was in progress.
		var res = Pressed;
		Pressed = false;

		if (e.Button == MouseButtons.Left) // LButton
		{
			// check if it was click on control area
			// or start mouse moving (mouse down happens and IsDoubleClickHandled verified it on mouse down)
			if (_mouseDown != null &&
				_mouseDown.X == e.X && _mouseDown.Y == e.Y &&
				IsDoubleClickHandled(e))
			{
				Selected = !Selected;
				return true;
			}
		}

		return res;
	}

	/// <inheritdoc/>
	public override bool ProcessMouseMove(RenderControlMouseEventArgs e)
	{
		var oldMouseOver = MouseOver;
		MouseOver = IsDoubleClickHandled(e);

		// if pressed - moving metka
		if (Pressed == true)
		{
			if (TryFinishCreation(e)) return true;

			// recalculating metka price and position by curent mouse position
			double price;
			int firstPos;

			firstPos = GetChartParameters().CurrentCandle;
			price = GetValueAtMouse(e);
			// The candle and price under the mouse are snapped together before being stored.
			FindNearestPoint(ref price, ref firstPos);

			Price = price;
			FirstPos = firstPos;

			_firstTime = GetBarTime(FirstPos, false);

			return true;
		}

		// A change in hover state returns true so the caller can redraw the marker.
		if (oldMouseOver != MouseOver)
		{
			return true;
		}

		return false;
	}

	public override void OnChartAttached(ChartViewModel chart)
	{
		base.OnChartAttached(chart);
		if (Panel == null)
		{
			//restore metka position
			FirstPos = GetBarIndex(_firstTime);

			if (_lastScale != GetChartParameters().ChartScale)
			{
				// The ratio of the old scale to the new one; e.g. old 100 and new 50 give 2, which
				// doubles Price.
				double ratio = (double)_lastScale / GetChartParameters().ChartScale;

				Price *= ratio;

				_lastScale = GetChartParameters().ChartScale;
			}
		}
	}

	/// <inheritdoc />
	public override string ToString()
	{
		return EmbeddedStringLoader.Lookup(1805352835);
	}

	public override double GetHitDistance(DrawingPoint ptMouse)
	{
		// Returns -2.0 while the label follows the cursor; otherwise the distance to the handle
		// center.
		if (IsUnderCursor) return -2.0;

		return GetDistance(ptMouse.X, ptMouse.Y, _boundsRect.X + _boundsRect.Width / 2, _boundsRect.Y + _boundsRect.Height / 2);
	}

	[Display(ResourceType = typeof(Strings), Name = nameof(TextSize), GroupName = "Visualization")]
	[DataMember]
	public double TextSize
	{
		get => _textSize;
		set => _textSize = value;
	}


	/// <inheritdoc/>
	[Display(ResourceType = typeof(Strings), Name = nameof(Color), GroupName = "Visualization")]
	[DataMember]
	public Media.Color Color
	{
		get => _priceLineColor.To();
		set => _priceLineColor = value.To();
	}
}
