/*
 * Draws a horizontal price line on a chart, lets the user place, drag or copy it with the mouse,
 * and raises one approximation alert when incoming ticks come near it. The price is kept in price
 * units and divided by the chart step before every coordinate lookup, both when rendering and when
 * hit testing. The hit rectangle in area is rebuilt by OnRender and by IsDoubleClickHandled, and
 * GetHitDistance reads whichever ran last. A mouse press records pressedAt and may set Pressed;
 * chart mouse moves then shift the price while Pressed; mouse up toggles selection when the
 * pointer did not move.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.Serialization;
using OBVENO.Types;
using BRARIVIA.Attributes;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using Color = System.Windows.Media.Color;
using RenderingColor = System.Drawing.Color;
using BRARIVIA.Localization;
using Utils.Common.Logging;

namespace BRARIVIA.Platform.DrawingObjects
{
	/// <summary>
	/// This is global horizontal line
	/// </summary>
	[DataContract]
	[ChartKind((byte)1)]
	[MarketKind((byte)0)]
	public sealed class GlobalHLine : DrawingObject, IChartObject
	{
		/// <summary>
		/// Hit band for mouse tests: full chart width and 2 * DefaultLabelHeight tall, centred on
		/// the line's y.
		/// </summary>
		private System.Drawing.Rectangle area;
		private bool hidePrice;
		/// <summary>
		/// Step-count level for which the last approximation alert fired; OnTickUpdate stays silent
		/// while it equals the current level.
		/// </summary>
		private int approximationAlarm;
		/// <summary>
		/// Mouse-down event kept so ProcessMouseUp can tell a click without movement from a drag.
		/// </summary>
		private RenderControlMouseEventArgs pressedAt = null;
		private decimal price;
		private DashStyle style;
		private HLine.TextPosition textPosition;
		private RenderingColor alertBGColor = RenderingColor.FromArgb(255, 75, 72, 72);
		private RenderingColor alertForeColor = RenderingColor.FromArgb(255, 247, 249, 249);
		/// <summary>
		/// Default line color has alpha 144, so the line is semi-transparent unless the user picks
		/// an opaque color.
		/// </summary>
		private RenderingColor color = RenderingColor.FromArgb(144, 26, 127, 244);
		private string text = string.Empty;
		private int textSize = 9;
		private int width = 1;

		//Filter notification
		private bool isNotifyApproximation;
		/// <summary>
		/// Maximum allowed gap between a tick price and the line's step level, tested in
		/// OnTickUpdate.
		/// </summary>
		private int filter = 3;
		private string alertFilePath = EmbeddedStringLoader.Lookup(1805322496);
		private bool showNotificationIcon = true;

		public GlobalHLine()
		{
			// Sets the same folderPath as the chart constructor but leaves InstrumentName unset.
			folderPath = EmbeddedStringLoader.Lookup(1805320958);
		}

		public GlobalHLine(ChartViewModel chartCore)
			: base(chartCore)
		{
			// Thrown before the base state is used further, so no line exists without a chart
			// here.
			if (chartCore == null)
				throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805320919));

			folderPath = EmbeddedStringLoader.Lookup(1805320958);

			// Every RaiseInstrumentChanged call in this class passes this name.
			InstrumentName = chartCore.Instrument.UniqueName;
		}

		#region Properties
		/// <summary>
		/// Используем алертинг
		/// </summary>
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.AproximationAlert), Name = nameof(Strings.UseAlert))]
		[DataMember]
		public bool UseApproximationAlert
		{
			get => isNotifyApproximation;
			set
			{
				isNotifyApproximation = value;
				// Unlike the filter, file, icon and alert color setters, this setter raises a
				// change notification.
				RaiseInstrumentChanged(this.InstrumentName);
			}
		}

		/// <summary>
		/// Расстояние в пунктах от уровня на котором отрабатывает алерт
		/// </summary>
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.AproximationAlert), Name = nameof(Strings.ApproximationFilter))]
		[DataMember]
		public int ApproximationFilter
		{
			get => filter;
			set
			{
				filter = value;
			}
		}

		/// <summary>
		/// Сработка при уведомлении о приближении
		/// </summary>
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.AproximationAlert), Name = nameof(Strings.AlertFile))]
		[DataMember]
		public string AlertFile
		{
			get => alertFilePath;
			set
			{
				alertFilePath = value;
			}
		}


		/// <summary>
		/// Отображение иконки уведомления
		/// </summary>
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.AproximationAlert), Name = nameof(Strings.ShowAlertIcon))]
		[DataMember]
		public bool ShowAlertIcon
		{
			get => showNotificationIcon;
			set
			{
				showNotificationIcon = value;
			}
		}


		
		/// <summary>
		/// Цвет шрифта для тикетки
		/// </summary>
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.AproximationAlert), Name = nameof(Strings.FontColor))]
		[DataMember]
		public Color AlertForeColor
		{
			get => alertForeColor.To();
			// The property exposes a media color while the field stores a drawing color; To
			// converts in each direction.
			set => alertForeColor = value.To();
		}

		/// <summary>
		/// Цвет фона алерта
		/// </summary>
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.AproximationAlert), Name = nameof(Strings.BackGround))]
		[DataMember]
		public Color AlertBGColor
		{
			get => alertBGColor.To();
			set => alertBGColor = value.To();
		}


		/// <summary>
		/// Text that is displayed on the line
		/// </summary>
		[DataMember]
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.TextLabel), Name = nameof(Strings.TextLabel))]
		public string Text
		{
			get => this.text;
			set
			{
				this.text = value;
				RaiseInstrumentChanged(this.InstrumentName);
			}
		}

		/// <summary>
		/// Font size of the line text
		/// </summary>
		[DataMember]
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.TextLabel), Name = nameof(Strings.FontSize))]
		[Range(9, int.MaxValue)]
		public int TextSize
		{
			get => this.textSize;
			set
			{
				this.textSize = value;
				RaiseInstrumentChanged(this.InstrumentName);
			}
		}

		/// <summary>
		/// Text position in horizontal line
		/// </summary>
		[DataMember]
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.TextLabel), Name = nameof(Strings.TextPosition))]
		public HLine.TextPosition TextPos
		{
			get => this.textPosition;
			set
			{
				this.textPosition = value;
				RaiseInstrumentChanged(this.InstrumentName);
			}
		}

		/// <summary>
		/// Object color
		/// </summary>
		[DataMember]
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Visualization))]
		public Color Color
		{
			get => this.color.To();
			set
			{
				this.color = value.To();
				RaiseInstrumentChanged(this.InstrumentName);
			}
		}

		/// <summary>
		/// Object width
		/// </summary>
		[DataMember]
		[Display(ResourceType=typeof(Strings), Name=nameof(Strings.Width), GroupName=nameof(Strings.Visualization))]
		public int Width
		{
			get => this.width;
			set
			{
				// Widths below one are clamped, so 0 or -3 become 1.
				this.width = Math.Max(value, 1);
				RaiseInstrumentChanged(this.InstrumentName);
			}
		}

		/// <summary>
		/// Set dash style
		/// </summary>
		[DataMember]
		[Display(ResourceType=typeof(Strings), Name=nameof(Strings.DashStyle), GroupName=nameof(Strings.Visualization))]
		public DashStyle Style
		{
			get => this.style;
			set
			{
				// Custom is stored as Solid, since no dash pattern is kept for this line.
				if (value == DashStyle.Custom)
				{
					value = DashStyle.Solid;
				}

				this.style = value;
				RaiseInstrumentChanged(this.InstrumentName);
			}
		}

		/// <summary>
		/// Do not draw a price label
		/// </summary>
		[DataMember]
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Pricesettings), Name = nameof(Strings.HidePrice))]
		public bool HidePrice
		{
			get => this.hidePrice;
			set
			{
				this.hidePrice = value;
				RaiseInstrumentChanged(this.InstrumentName);
			}
		}

		/// <summary>
		/// Price value
		/// </summary>
		[DataMember]
		[Display(ResourceType = typeof(Strings), GroupName = nameof(Strings.Pricesettings), Name = nameof(Strings.Price))]
		[ChartProperty]
		public decimal Price
		{
			get => this.price;
			set
			{
				// Dragging often yields the same price again; returning early avoids a
				// notification for no change.
				if (this.price == value)
					return;

				this.price = value;
				RaiseInstrumentChanged(this.InstrumentName);
			}
		}

		#endregion
		
		public override void OnTickUpdate(List<Tick> ticks, decimal lastStep, string userName, IAlertSink alertSink)
		{
			if (!this.UseApproximationAlert) return;
			// Line price in steps; for example 100.25 / 0.25 gives 401, and the cast truncates any
			// fraction toward zero.
			int currentPrice = (int)(this.Price / lastStep);
			// An alert already fired at this level, so no repeat until the price moves to another
			// level.
			if (approximationAlarm == currentPrice) return;
            foreach (var tick in ticks)
            {
				// The first tick within the filter fires the alert and records the level; the
				// remaining ticks in the batch are not looked at.
				if (Math.Abs(tick.Price - currentPrice) <= this.ApproximationFilter)
                {
					this.approximationAlarm = currentPrice;
					// If the chart parameters or their PriceFormat are null, a looked-up default
					// format is used for the price text.
					alertSink.ShowAlert(this.AlertFile, userName, EmbeddedStringLoader.Lookup(1805320866) + string.Format(GetChartParameters()?.PriceFormat ?? EmbeddedStringLoader.Lookup(1805328912), this.Price), this.AlertBGColor, this.AlertForeColor, null, null);
					return;
				}
			}
        }
		/// <summary>
		/// Draw horizontal line
		/// </summary>
		protected override void OnRender(RenderContext context, ChartViewModel chart)
		{
			try
			{
				// This exception is caught by the handler below and logged, so it never leaves the
				// method.
				if (chart == null)
					throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805320884));

				// A line without a working chart core adopts the chart it is being drawn on.
				if (this.ChartCore?.Engine == null)
					this.ChartCore = chart;

				// Convert.ToInt32 rounds to the nearest step, halves to even; 100.30 / 0.25 =
				// 401.2 becomes 401.
				int lastLinePrice = chart.Coordinates.GetYByPrice(Convert.ToInt32(this.Price / (decimal)chart.Parameters.Step), false);

				// An off-screen line draws nothing and leaves area, text and handles untouched.
				if (lastLinePrice < 0 || lastLinePrice > chart.Coordinates.ChartArea.Height)
					return;

				RenderingColor rectColor = this.color;

				// Icon text for the axis label, present only when the alert is enabled and its
				// icon is shown.
				string? priceString = this.UseApproximationAlert && this.ShowAlertIcon ? EmbeddedStringLoader.Lookup(1805320835) : null;
				var priceText = this.FormatPrice(Convert.ToDouble(this.Price), 1);

				int y1;
				int y2;
				int height;
				// For cluster bars with auto-transform, the line becomes a filled band covering
				// one price step instead of a thin line.
				if (chart.Parameters.BarsType == SyveFen.BarsType.Cluster && chart.Parameters.Settings.AutoTransformHorizontalLines)
				{
					// The y values of this step and the next give the band edges; for 200 and 188
					// the height is 12, never less than 1.
					int maxOfChartArea = chart.Coordinates.GetYByPrice(Convert.ToInt32(this.Price / (decimal)chart.Parameters.Step), true);
					int minOfChartArea = chart.Coordinates.GetYByPrice(Convert.ToInt32(this.Price / (decimal)chart.Parameters.Step) + 1, true);
					height = Math.Max(1, Math.Abs(minOfChartArea - maxOfChartArea));
					var textSize = context.MeasureString(priceText, chart.Parameters.Settings.Axisfont);

					int halfHeightText = Convert.ToInt32(chart.Parameters.TextHeightOnAxis / 2);

					// Only the height of this rectangle is used, to compare the axis label height
					// with the band height.
					Rectangle gapRectangle = new Rectangle(
						new Point(
							chart.Coordinates.RightBottom.X + 7,
							lastLinePrice - halfHeightText),
						new Size(
							Convert.ToInt32(textSize.Width) + 7,
							2 * halfHeightText));


					Rectangle priceLabelRectangle = new Rectangle(
						new Point(
							chart.Coordinates.RightBottom.X,
							lastLinePrice - halfHeightText),
						new Size(
							chart.Parameters.AxisWidth,
							2 * halfHeightText));


					Rectangle rect = new Rectangle(0, maxOfChartArea, chart.Coordinates.ChartArea.Width + chart.Parameters.AxisWidth, height);
					y1 = rect.Y;
					y2 = rect.Y + height;

					// A band thinner than the label stops at the chart area edge, and the label
					// background is drawn on the axis separately below.
					if (gapRectangle.Height > rect.Height)
					{
						// we are under label
						rect.Width = chart.Coordinates.ChartArea.Width;
					}

					var rectColorRendering = rectColor;
					// Fully opaque colors are drawn at alpha 150 so chart content under the band
					// stays visible.
					if (rectColorRendering.A == 255)
						rectColorRendering = System.Drawing.Color.FromArgb(150, rectColorRendering);

					var rectBrush = rectColorRendering;
					context.FillRectangle(rectBrush, rect);
					if (!this.HidePrice)
					{
						if (gapRectangle.Height > rect.Height)
							context.FillRectangle(rectBrush, priceLabelRectangle);

						// Drawing price label on axis
						DrawAxisLabel(
							priceText,
							lastLinePrice,
							chart.Parameters.Settings.AxisCurrentForeBrush,
							rectColor,
							context,
							chart.Coordinates.RightBottom.X,
							true,
							this.width,
							true,
							this.style,
							priceString,
							this.hidePrice,
							0);
					}
				}
				else
				{
					// y1 and y2 mark the line's extent by its width; text above goes over y1, text
					// below starts at y2.
					y1 = lastLinePrice - this.width;
					y2 = lastLinePrice + this.width;

					// Drawing price label on axis
					DrawAxisLabel(
						priceText,
						lastLinePrice,
						chart.Parameters.Settings.AxisCurrentForeBrush,
						rectColor,
							context,
						chart.Coordinates.RightBottom.X,
						true,
						this.width,
						true,
						this.style,
						priceString,
						this.hidePrice,
						0);
				}

				// Select area (where the line will be selected by mouse clicks)
				this.area = new Rectangle(0, lastLinePrice - DrawingObject.DefaultLabelHeight, chart.Coordinates.ChartArea.Width, 2 * DrawingObject.DefaultLabelHeight);

				// Drawing text
				if (this.Text != string.Empty)
				{
					// Goes through the setter, so resetting a zero size also raises a change
					// notification.
					if (this.TextSize == 0)
						this.TextSize = 9;

					var textFont = new RenderFont(chart.Parameters.Settings.Axisfont.FontFamily, this.TextSize);
					var textSize = context.MeasureString(this.Text, textFont);
					// Three pixels of padding on each text dimension.
					int textHeight = textSize.Height + 3;
					int textWidth = textSize.Width + 3;

					Rectangle textRectangle;

					// The final else covers BottomCenter and any other value of the position enum.
					if (this.TextPos == HLine.TextPosition.TopRight)
					{
						textRectangle = new Rectangle(chart.Coordinates.ChartArea.Width - textWidth, y1 - textHeight, textWidth, textHeight);
					}
					else if (this.TextPos == HLine.TextPosition.TopLeft)
					{
						textRectangle = new Rectangle(0, y1 - textHeight, textWidth, textHeight);
					}
					else if (this.TextPos == HLine.TextPosition.TopCenter)
					{
						textRectangle = new Rectangle((chart.Coordinates.ChartArea.Width / 2) - (textWidth / 2), y1 - textHeight, textWidth, textHeight);
					}
					else if (this.TextPos == HLine.TextPosition.BottomRight)
					{
						textRectangle = new Rectangle(chart.Coordinates.ChartArea.Width - textWidth, y2, textWidth, textHeight);
					}
					else if (this.TextPos == HLine.TextPosition.BottomLeft)
					{
						textRectangle = new Rectangle(0, y2, textWidth, textHeight);
					}
					else
					{
						textRectangle = new Rectangle((chart.Coordinates.ChartArea.Width / 2) - (textWidth / 2), y2, textWidth, textHeight);
					}

					context.DrawString(
						this.Text,
						textFont,
						rectColor,
						textRectangle);
				}

				// Draw scale point
				if (this.Selected || this.MouseOver)
				{
					// Three handles at the left edge, right edge and middle of the chart area, on
					// the line's y.
					var scaleLeftPoint = GetHandleRect(0, lastLinePrice);
					var scaleRightPoint = GetHandleRect(chart.Coordinates.ChartArea.Width, lastLinePrice);
					var scaleMiddlePoint = GetHandleRect(chart.Coordinates.ChartArea.Width / 2, lastLinePrice);

					RenderSelectionMarker(context, scaleLeftPoint);
					RenderSelectionMarker(context, scaleRightPoint);
					RenderSelectionMarker(context, scaleMiddlePoint);
				}
			}
			catch (Exception ex)
			{
				// Any failure in rendering is logged and this object is skipped for the frame
				// instead of breaking the chart draw.
				LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805320841), ex, true);
			}
		}

		/// <summary>
		/// Change line price when mouse clicked
		/// </summary>
		public override bool ProcessMouseClick(RenderControlMouseEventArgs e)
		{
			_lastScale = GetChartParameters().ChartScale;
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
			{
				// While the line follows the cursor for placement, a left click fixes it at the
				// price under the mouse; 401 steps at step 0.25 gives 100.25.
				if (IsUnderCursor)
				{
					IsUnderCursor = false;
					// Reassigning TextPos only triggers its setter's change notification.
					TextPos = TextPos;
					Price = (decimal)GetChartParameters().CurrentPriceBelowMouse * (decimal)GetChartParameters().Step;
					return true;
				}
			}
			else if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				// Right button returns true only when HandleDoubleClick reports the event handled.
				if (HandleDoubleClick(e))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Processes action
		/// </summary>
		public override bool ProcessMouseDown(RenderControlMouseEventArgs e)
		{
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
				return false;
			// A line still being placed consumes the press; the click handler then fixes its
			// price.
			if (IsUnderCursor) return true;

			if (!this.IsUnderCursor)
			{
				// The press point is kept for the click test in ProcessMouseUp.
				pressedAt = e;
			}
			else
			{
				return true;
			}

			// Pressing on a selected line starts a drag; with a key pressed and being processed,
			// isCreating makes the first drag move spawn a copy.
			if (this.IsDoubleClickHandled(e, this.ChartCore) && Selected)
			{
				if (GetChartContext().GetPressedKey() != null && GetChartContext().GetIsKeyProcessing())
					this.isCreating = true;
				Pressed = true;
				return true;
			}
			else if (this.IsDoubleClickHandled(e, this.ChartCore))
			{
				return true;
			}
			else
			{
				// Presses away from the line fall through to the base handling.
				return base.ProcessMouseDown(e);
			}
		}

		/// <summary>
		/// Processes action
		/// </summary>
		public override bool ProcessMouseUp(RenderControlMouseEventArgs e)
		{
			// A copy made during this drag gets the mouse-up too, then is released.
			this.lastCreated?.ProcessMouseUp(e);
            this.lastCreated = null;

            // Middle button returns before Pressed is cleared, so a drag in progress is left as
            // is.
            if (e.Button == System.Windows.Forms.MouseButtons.Middle)
			{
				return false;
			}
			bool wasPressed = this.Pressed;
			this.Pressed = false;

			// A left release on the line at the exact press point counts as a click and toggles
			// selection.
			if(e.Button == System.Windows.Forms.MouseButtons.Left
			   && this.pressedAt != null
			   && this.pressedAt.X == e.X
			   && this.pressedAt.Y == e.Y  
			   && this.IsDoubleClickHandled(e, ChartCore))
			{
				this.Selected = !this.Selected;
				return true;
			}
			// Returns true when this release ended a drag.
			return wasPressed;
		}

		/// <summary>
		/// Processes action
		/// </summary>
		public override bool ProcessChartMouseDown(RenderControlMouseEventArgs e, ChartViewModel chartArea)
		{
			bool wasMouseOver = MouseOver;
			// Hover state comes from the hit band; the chart is also adopted for later coordinate
			// lookups.
			MouseOver = this.IsDoubleClickHandled(e);
			ChartCore = chartArea;

			if (this.Pressed)
			{
				// On the first move of a copy-drag the copy takes over and this line stays put.
				if (TryManageMagnet(e))
					return true;

				// Mouse value in steps, snapped by FindNearestPoint, then multiplied back by the
				// step to get a price.
				double priceToSet = GetValueAtMouse(e);
				int barToSet = GetChartParameters().CurrentBarBelowMouse;
				this.FindNearestPoint(ref priceToSet, ref barToSet);
				this.Price = (decimal)(priceToSet * GetChartParameters().Step);
				return true;
			}
			else
			{
				// When not dragging, reports true only when hover state changed.
				return MouseOver != wasMouseOver;
			}
		}

		/// <summary>
		/// Determines if mouse is near the object
		/// </summary>
		public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e)
		{
			return IsDoubleClickHandled(e, ChartCore);
		}

		/// <summary>
		/// Determines if mouse is near the object
		/// </summary>
		public override bool IsDoubleClickHandled(RenderControlMouseEventArgs e, ChartViewModel chartArea)
		{
			// No hits while a redraw is pending, because coordinates may not match the screen.
			if (chartArea == null || chartArea.IsRedrawRequested)
				return false;

			int lastPrice = chartArea.Coordinates.GetYByPrice(Convert.ToInt32(this.Price / (decimal)chartArea.Parameters.Step), false);
			this.area = new Rectangle(0, lastPrice - DrawingObject.DefaultLabelHeight, chartArea.Coordinates.ChartArea.Width, 2 * DrawingObject.DefaultLabelHeight);

			// Edges are inclusive, so a point exactly DefaultLabelHeight away from the line still
			// hits.
			if (e.Y >= this.area.Y && e.Y <= this.area.Y + this.area.Height && e.X >= this.area.X && e.X <= this.area.X + this.area.Width)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Cursor state depending on pointer location
		/// </summary>
		public override BRARIVIA.Rendering.StdCursor GetCursor2(RenderControlMouseEventArgs e, ChartViewModel chartArea)
		{
			if(this.IsUnderCursor)
				return BRARIVIA.Rendering.StdCursor.HLineCursor;
			if(this.Selected && this.IsDoubleClickHandled(e, chartArea))
			{
				return BRARIVIA.Rendering.StdCursor.HLineMovingCursor;
			}
			if(this.MouseOver && !this.Selected)
				return BRARIVIA.Rendering.StdCursor.HLineCursor;
			return base.GetCursor(e);
		}

		/// <summary>
		/// Gets the distance from a chart point to the line.
		/// </summary>
		/// <param name="chartPoint">Coordinates of a point to calculate the distance for.</param>
		/// <returns>Distance.</returns>
		public override double GetHitDistance(Point chartPoint)
		{
			// Negative values sit below any real distance: -2 while placing, -1 while dragging a
			// selected line.
			if (this.IsUnderCursor)
				return -2;
			if (this.Pressed && Selected)
				return -1;
			// area.Y plus DefaultLabelHeight is the line's y, so only vertical distance counts.
			int nearest = this.area.Y + DrawingObject.DefaultLabelHeight;
			return Math.Abs(chartPoint.Y - nearest);
		}

		/// <summary>
		/// The method is being called when user removes an object from the chart.
		/// </summary>
		public override void Delete()
		{
			// Deleting only raises a change notification for the instrument.
			RaiseInstrumentChanged(this.InstrumentName);
		}

		/// <summary>
		/// Outputs string representation of horizontal line
		/// </summary>
		public override string ToString()
		{
			return EmbeddedStringLoader.Lookup(1805321073);
		}


		/// <summary>
		/// Creates a duplicate object of this object
		/// </summary>
		protected override DrawingObject CreateNewInstance()
		{
			// Builds the runtime type through the chart constructor, so the duplicate gets the
			// same chart core and instrument name.
			return (DrawingObject)Activator.CreateInstance(GetType(), new object[] { ChartCore })!;
		}

		/// <summary>
		/// Fires just after the property value changed
		/// </summary>
		protected override void OnChangeProperty(string name)
		{
			this.RaiseInstrumentChanged(this.InstrumentName);
		}

		/// <summary>
		/// Used on the first drag move after a press that set isCreating; returns false otherwise.
		/// </summary>
		private bool TryManageMagnet(RenderControlMouseEventArgs e)
		{
			if(this.isCreating)
			{
				isCreating = false;
				// The copy takes the move and joins the chart's drawing objects, while this line
				// is deselected and released; lastCreated keeps the copy until mouse up.
				DrawingObject mouseSnapObject = CreateCopy();
				Selected = false;
				Pressed = false;
				mouseSnapObject.ProcessMouseMove(e);
				GetChartSource().DrawingObjects.AddObject(mouseSnapObject, false);
				this.lastCreated = mouseSnapObject;

				return true;
			}
			return false;
		}
	}
}
