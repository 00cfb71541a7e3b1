/*
 * Draws a market-profile histogram object on a chart. OnRender first places the box, either pinned
 * to the left or right edge of the chart area across its full height in fixed mode, or spanning
 * two bar positions and two prices otherwise, and returns early when the box is off screen. It
 * then draws the high/low labels, the profile body through DrawProfileLayout, the level lines for
 * the volume and TPO parts, the selection handles and the cumulative values. DrawProfileLayout
 * paints DrawProfileContents into a cached layout that is drawn at the box origin, or paints
 * straight to the chart when the box is very large. DrawProfileContents sets candleCount and
 * profileBarWidth, which OnRender reads afterwards, and isBusy records which of the two paths ran.
 */
using SyveFen.Indicators.IndicatorsParameters;

using BRARIVIA.Controls.Chart;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using Utils.Common.Logging;

namespace BRARIVIA.Platform.DrawingObjects
{
	public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement, IExternalChartElement, ICustomTypeDescriptor
	{
		protected override void OnRender(RenderContext d)
		{
			// While the object is under the cursor and not in fixed mode, nothing is drawn in this
			// pass.
			if (this.IsUnderCursor && !this.IsFixedMode)
				return;

			if (this.profileCandle == null)
				return;

			if (this.IsFixedMode)
			{
				// Fixed mode spans from one below the lowest row price up to lowest plus
				// PriceLevelsCount, so a lowest price of 100 with 50 levels gives 99..150.
				this.FirstPrice = GetLowestRowPrice() - 1;
				this.SecondPrice = GetLowestRowPrice() + GetChartParameters().PriceLevelsCount;
				if (this.ProfileLocation == ProfileLocations.Left)
				{
					// Offset is written back, so the clamp persists: with a width of 800,
					// ProfileWidth 200 and Offset 700, Offset becomes 600 and x runs from 600 to
					// 800.
					if (Offset + ProfileWidth > GetChartCoordinates().ChartArea.Width)
						Offset = GetChartCoordinates().ChartArea.Width - ProfileWidth;
					this.firstX = Offset;
					this.secondX = Math.Min(Offset + ProfileWidth, GetChartCoordinates().ChartArea.Width);
				}
				else if (this.ProfileLocation == ProfileLocations.Right)
				{
					// Here Offset is measured from the right edge: with a width of 800,
					// ProfileWidth 200 and Offset 700, the result is -100, so Offset becomes 600
					// and x runs from 0 to 200.
					if (GetChartCoordinates().ChartArea.Width - ProfileWidth - Offset < 0)
						Offset = GetChartCoordinates().ChartArea.Width - ProfileWidth;
					this.firstX = Math.Max(0, GetChartCoordinates().ChartArea.Width - ProfileWidth - Offset);
					this.secondX = GetChartCoordinates().ChartArea.Width - Offset;
				}
			}
			else
			{
				// The later anchor bar is tested against the first visible bar, which is the last
				// visible bar minus the visible count. If it lies before that bar, the box is off
				// to the left, so only the extended lines are drawn across the whole width and the
				// method returns.
				int startBar = Math.Max(this.FirstPos, this.SecondPos);
				if (startBar < GetChartParameters().CachedLastVisibleBarNumber - GetChartParameters().VisibleBarsCount)
				{
					if (this.ExtendLines)
					{
						// These cached label references are cleared, so the label drawing further
						// down in OnRender has none to draw from this pass.
						this.firstProfileLine = null;
						this.valueAreaHighLabel = null;
						this.valueAreaLowLabel = null;
						double max = Math.Max(this.FirstPrice, this.SecondPrice);
						double min = Math.Min(this.FirstPrice, this.SecondPrice);
						if (this.ValueAreaVisualType != ValueAreaVisualizationTypes.None && this.ValueAreaVisualType != ValueAreaVisualizationTypes.Area)
						{
							// valueAreaLevels holds the upper value-area price at index 0 and the
							// lower one at index 1.
							int tpHigh = this.valueAreaLevels[0];
							int tpLow = this.valueAreaLevels[1];
							this.DrawPriceLevel(d, max, min, 0, GetChartCoordinates().ChartArea.Width, tpHigh, this._valueAreaColor, this.GetLevel1().GetVolume(), this.ExtendLines, this.labelPrefix, this.highlightFillColor);
							this.DrawPriceLevel(d, max, min, 0, GetChartCoordinates().ChartArea.Width, tpLow, this._valueAreaColor, this.GetLevel2().GetVolume(), this.ExtendLines, this.labelSuffix, this.highlightFillColor);
						}
						if (this.MaxLeveltype != MaxLevelType.None)
							this.DrawPriceLevel(d, max, min, 0, GetChartCoordinates().ChartArea.Width, this.lastPriceInfo.Item2.Price, this._linesColor, this.GetLevel0().GetVolume(), this.ExtendLines, this.maxLevelText, this._maxLevelColor);

					}
					return;
				}
				// When FirstPos <= SecondPos, x runs from the left edge of FirstPos to the left
				// edge of SecondPos + 1, so both bars are covered. When reversed, firstX is
				// greater than secondX. startBar becomes the bar after the later anchor.
				this.firstX = (FirstPos <= SecondPos) ? GetChartCoordinates().GetXByBar(FirstPos, true) : GetChartCoordinates().GetXByBar(FirstPos + 1, true);
				this.secondX = (FirstPos <= SecondPos) ? GetChartCoordinates().GetXByBar(SecondPos + 1, true) : GetChartCoordinates().GetXByBar(SecondPos, true);
				startBar = (FirstPos <= SecondPos) ? (SecondPos + 1) : (FirstPos + 1);
				if (this.UseAdditionalProportion)
				{
					// The width is stretched by 100 / PercentComplete: a 60 px span with
					// PercentComplete 40 becomes 150 px, while firstX stays fixed.
					int newWidth = Convert.ToInt32((decimal)((this.secondX - this.firstX) * 100) / this.PercentComplete);
					this.secondX = this.firstX + newWidth;
				}
				// When the box runs past the last candle and crosses the right edge, secondX is
				// cut to the chart width if the last candle is visible, otherwise to the x of the
				// bar after the last candle.
				if (startBar > GetChartParameters().TotalCandles)
				{
					if (this.firstX < GetChartCoordinates().ChartArea.Width && this.secondX > GetChartCoordinates().ChartArea.Width)
						this.secondX = ((GetChartParameters().CachedLastVisibleBarNumber == GetChartParameters().TotalCandles) ? GetChartCoordinates().ChartArea.Width : GetChartCoordinates().GetXByBar(GetChartParameters().TotalCandles + 1, true));
				}
			}
			double profileMax = Math.Max(FirstPrice, SecondPrice);
			double profileMin = Math.Min(FirstPrice, SecondPrice);
			int maxChartHeight = GetChartCoordinates().ChartArea.Height;
			if (this.IsFixedMode)
			{
				this.firstY = 0;
				this.secondY = maxChartHeight;
			}
			else
			{
				// profileMin - 1 is used so that the lowest row is inside the box; Convert.ToInt32
				// rounds the price to the nearest integer.
				this.firstY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(profileMin - 1), true, false);
				this.secondY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(profileMax), true, false);
			}
			// The box is skipped when both x edges lie past the right-bottom corner, or both y
			// edges lie below the chart height or above zero.
			if (this.firstX > GetChartCoordinates().RightBottom.X && this.secondX > GetChartCoordinates().RightBottom.X)
				return;
			if (this.firstY > maxChartHeight && this.secondY > maxChartHeight)
				return;
			if (this.firstY < 0 && this.secondY < 0)
				return;
			// Each flag is true when that edge's y is at or above the bottom of the chart area;
			// both flags are passed on to DrawSelectionHandles.
			bool isFirstOutsideBottomLimit = this.firstY <= maxChartHeight;
			bool isSecondOutsideBottomLimit = this.secondY <= maxChartHeight;
			// left is clamped to the right-bottom x, and right is clamped the same way, but the
			// rectangle keeps the full unclamped width. right is used only by
			// DrawCumulativeValues.
			int left = Math.Min(Math.Min(this.firstX, this.secondX), GetChartCoordinates().RightBottom.X);
			int boxRight = left + Math.Abs(this.secondX - this.firstX);
			int right = Math.Min(boxRight, GetChartCoordinates().RightBottom.X);
			double high = Math.Max(FirstPrice, SecondPrice);
			double low = Math.Min(FirstPrice, SecondPrice);
			Rectangle rectangle = new Rectangle(left, Math.Min(this.firstY, this.secondY), Math.Abs(this.secondX - this.firstX), Math.Abs(this.secondY - this.firstY));
			if (this.ShowHighLowPrices)
			{
				// The price labels go 15 px above and 2 px below the box with anti-aliased text,
				// and the hint is then set back to ClearType.
				d.SetTextRenderingHint(RenderTextRenderingHint.AntiAliasGridFit);
				d.DrawString(FormatPrice(high), GetChartParameters().Settings.Axisfont, this.finishedLineColor, left, rectangle.Y - 15);
				d.DrawString(FormatPrice(low), GetChartParameters().Settings.Axisfont, this.finishedLineColor, left, rectangle.Y + rectangle.Height + 2);
				d.SetTextRenderingHint(RenderTextRenderingHint.ClearTypeGridFit);
			}
			this.DrawProfileLayout(d, rectangle, high, low);
			// After a cached-layout paint, isBusy is true and positions computed inside the layout
			// are relative to its corner, so the box origin is added. After direct drawing the
			// coordinates are already chart-based, so the offsets are 0.
			int offsetX = this.isBusy ? rectangle.X : 0;
			int offsetY = this.isBusy ? rectangle.Y : 0;
			// The volume-profile lines start at candleCount and have width profileBarWidth, both
			// left by the last DrawProfileContents run.
			if (this.TPOMode != MarketProfiliesSettings.TPOModes.TPO)
			{
				if (this.ValueAreaVisualType != ValueAreaVisualizationTypes.None && this.ValueAreaVisualType != ValueAreaVisualizationTypes.Area)
				{
					int tpHigh = this.valueAreaLevels[0];
					int tpLow = this.valueAreaLevels[1];
					this.DrawPriceLevel(d, high, low, offsetX + this.candleCount, this.profileBarWidth, tpHigh, this._valueAreaColor, this.GetLevel1().GetVolume(), this.ExtendLines, this.labelPrefix, this.highlightFillColor);
					this.DrawPriceLevel(d, high, low, offsetX + this.candleCount, this.profileBarWidth, tpLow, this._valueAreaColor, this.GetLevel2().GetVolume(), this.ExtendLines, this.labelSuffix, this.highlightFillColor);
					if (this.valueAreaHighLabel != null)
						d.DrawString(this.valueAreaHighLabel.Text, this.valueAreaHighLabel.Font, this.valueAreaHighLabel.Color, new Rectangle(offsetX + this.candleCount, this.valueAreaHighLabel.Rectangle.Y + offsetY, this.valueAreaHighLabel.Rectangle.Width, this.valueAreaHighLabel.Rectangle.Height), this.valueAreaHighLabel.GetStringFormat());
					if (this.valueAreaLowLabel != null)
						d.DrawString(this.valueAreaLowLabel.Text, this.valueAreaLowLabel.Font, this.valueAreaLowLabel.Color, new Rectangle(offsetX + this.candleCount, this.valueAreaLowLabel.Rectangle.Y + offsetY, this.valueAreaLowLabel.Rectangle.Width, this.valueAreaLowLabel.Rectangle.Height), this.valueAreaLowLabel.GetStringFormat());
				}
				if (this.MaxLeveltype != MaxLevelType.None)
				{
					string text = this.maxLevelText;
					if (ShowMaxLevelValueFilter.Value)
					{
						// The volume suffix is shown raw below 1000, in K below one million and in
						// M above that; a value of 45 appends " 45".
						if (lastPriceInfo.Item1 / 1000 < 1)
							text += $" {lastPriceInfo.Item1}";
						else if (lastPriceInfo.Item1 / 1000000 < 1)
							text += $" {lastPriceInfo.Item1 / 1000}K";
						else
							text += $" {lastPriceInfo.Item1 / 1000000}M";
					}
					if (ShowMaxLevelDateFilter.Value)
					{
						// The date prefix is the profile candle's begin time shifted by
						// ChartCore.TimeZone hours, cut to its date and written as yyyy-MM-dd
						// ahead of the text.
						DateTime time = this.profileCandle.BeginTime;
						time = time.AddHours(ChartCore.TimeZone);
						time = time.Date;
						text = time.ToString("yyyy-MM-dd") + " " + text;
					}
					this.DrawPriceLevel(d, high, low, offsetX + this.candleCount, this.profileBarWidth, this.lastPriceInfo.Item2.Price, this._linesColor, this.GetLevel0().GetVolume(), this.ExtendLines, text, this._maxLevelColor);
					if (this.firstProfileLine != null)
						d.DrawString(this.firstProfileLine.Text, this.firstProfileLine.Font, this.firstProfileLine.Color, new Rectangle(offsetX + this.candleCount, this.firstProfileLine.Rectangle.Y + offsetY, this.firstProfileLine.Rectangle.Width, this.firstProfileLine.Rectangle.Height), this.firstProfileLine.GetStringFormat());
				}
			}
			// The TPO-side lines are drawn in every mode except VolumeProfile; each one starts at
			// offsetX plus that level's GetProfileVolume.
			if (this.TPOMode != MarketProfiliesSettings.TPOModes.VolumeProfile)
			{
				if (this.ExtendSinglePrintsFilter.Value)
				{
					// Every level that passes the cached IsSinglePrintType predicate gets its own
					// line, with extension off and no label text.
					foreach (ProfileLevel level in this.levels.Where(PredicateCache.Instance.IsSinglePrintType))
					{
						this.DrawPriceLevel(d, high, low, offsetX + level.GetProfileVolume(), this.barHeight, level.Price, this.singlePrintColor, level.GetVolume(), false, string.Empty, this.labelColor);
					}
				}
				if (this.ValueAreaVisualMode != MarketProfiliesSettings.ValueAreaVisualModes.Hide && this.GetLevel4().GetSelected())
				{
					this.DrawPriceLevel(d, high, low, offsetX + this.GetLevel4().GetProfileVolume(), this.barHeight, this.tpoProfile.GetTotalVolume(), this.extendColor, this.GetLevel4().GetVolume(), false, this.extendHighText, this.accentColor);
					this.DrawPriceLevel(d, high, low, offsetX + this.GetLevel5().GetProfileVolume(), this.barHeight, this.tpoProfile.GetMaxVolume(), this.extendColor, this.GetLevel5().GetVolume(), false, this.extendLowText, this.accentColor);
				}
				if (this.ShowTPOPoc && this.GetLevel3().GetSelected())
				{
					this.DrawPriceLevel(d, high, low, offsetX + this.GetLevel3().GetProfileVolume(), this.barHeight, this.tpoProfile.GetValueAreaVolume(), this.pocColor, this.GetLevel3().GetVolume(), false, this.pocText, this.areaFillColor);
				}
			}
			// Handles and cumulative values are drawn last, so they sit above the profile body and
			// the lines.
			this.DrawSelectionHandles(d, maxChartHeight, isFirstOutsideBottomLimit, isSecondOutsideBottomLimit, rectangle);
			this.DrawCumulativeValues(d, rectangle, left, right, this.finishedLineColor);
		}

		/// <summary>
		/// This sets the flag that DrawProfileLayout checks as one of its repaint triggers and then
		/// clears, so the next render repaints the cached layout.
		/// </summary>
		public void RedrawLayout()
		{
			this.isMinVolumeSet = true;
		}

		private void DrawProfileLayout(RenderContext d, Rectangle rectangle, double high, double low)
		{
			// The cached layout is used only when both sides are under 6000 px; bigger boxes are
			// painted directly on every call.
			if (rectangle.Width < 6000 && rectangle.Height < 6000)
			{
				bool isSizeChanged;
				bool isNeedToRedraw;
				lock (this.drawingLayout)
				{
					// The size is compared before the layout is resized, while holding the lock on
					// drawingLayout.
					isSizeChanged = rectangle.Width != this.drawingLayout.Width || rectangle.Height != this.drawingLayout.Height;
					isNeedToRedraw = this.drawingLayout.SetSizeAndCheckIsNeedToRedraw(d, Math.Min(10000, rectangle.Width), Math.Min(10000, rectangle.Height));
				}
				bool repainted = false;
				Stopwatch measurementsStopwatch = new();
				// Any changed price, pending redraw, size change or AdditionalY shift forces a
				// repaint. The new values are saved so the next call compares against them.
				if (this.isMinVolumeSet || FirstPrice != this.firstPriceValue || SecondPrice != this.lastSecondPrice || GetRedrawRequired() || isSizeChanged || isNeedToRedraw || GetChartCoordinates().AdditionalY != this.lastAdditionalY)
				{
					this.isMinVolumeSet = false;
					this.lastAdditionalY = GetChartCoordinates().AdditionalY;
					this.firstPriceValue = FirstPrice;
					this.lastSecondPrice = SecondPrice;
					SetRedrawRequired(false);
					RenderContext renderContext = null;
					try
					{
						// BeginRender may return null; then nothing is painted and repainted stays
						// false, EndRender still runs in finally, and the existing layout is still
						// drawn below.
						renderContext = this.drawingLayout.BeginRender(d);
						if (renderContext != null)
						{
							renderContext.SetTextRenderingHint(RenderTextRenderingHint.ClearTypeGridFit);
							renderContext.Clear(System.Drawing.Color.Transparent);
							renderContext.SetSmoothingMode(RenderSmoothingModes.AntiAlias);
							// The contents are painted at the layout's own origin, and rectangle.Y
							// and rectangle.X are passed so that renderBounds can hold chart
							// coordinates.
							Rectangle layoutArea = new(0, 0, rectangle.Width, rectangle.Height);
							repainted = true;
							measurementsStopwatch.Start();
							this.DrawProfileContents(renderContext, layoutArea, low, high, rectangle.Y, rectangle.X);
							measurementsStopwatch.Stop();
							// lastRenderMs times the content paint. The stopwatch is reset so that
							// lastLayoutMs later times only the DrawLayout call, which is measured
							// only after a repaint.
							this.lastRenderMs = measurementsStopwatch.ElapsedMilliseconds;
							measurementsStopwatch.Reset();
							this.isBusy = true;
						}
					}
					catch (Exception ex)
					{
						LoggerHelper.LogError(this, "DrawCachedLayout Error:", ex, true);
					}
					finally
					{
						this.drawingLayout.EndRender(renderContext);
					}
				}
				if (repainted)
				{
					measurementsStopwatch.Start();
				}
				d.DrawLayout(this.drawingLayout, new Point(rectangle.X, rectangle.Y));
				if (repainted)
				{
					measurementsStopwatch.Stop();
					this.lastLayoutMs = measurementsStopwatch.ElapsedMilliseconds;
				}
				this.lastUpdateTime = DateTime.Now.AddSeconds(1.0);
				return;
			}
			Stopwatch directStopwatch = new();
			directStopwatch.Start();
			// On the direct path the chart rectangle is used as is, so the offsets are 0 and
			// isBusy is cleared for OnRender.
			this.DrawProfileContents(d, rectangle, low, high, 0, 0);
			this.isBusy = false;
			directStopwatch.Stop();
			this.lastRenderMs = directStopwatch.ElapsedMilliseconds;
		}

		private void DrawProfileContents(RenderContext d, Rectangle chartArea, double minVisiblePrice, double maxVisiblePrice, int verticalOffset, int horizontalOffset)
		{
			// When IsLoaded is true, the box is filled and shows defaultTitle in a 12 pt font
			// whose family comes from EmbeddedStringLoader.Lookup; no profile is drawn.
			if (this.IsLoaded)
			{
				RenderFont font = new(EmbeddedStringLoader.Lookup(1805325100), 12F);
				d.FillRectangle(_areaColor, chartArea);
				d.DrawString(this.defaultTitle, font, this._textcolor, chartArea);
				return;
			}
			// The current clip bounds are set again here and restored in finally, so the clip in
			// effect is the same before and after this method.
			Rectangle clipBounds = d.ClipBounds;
			d.SetClip(clipBounds);
			try
			{
				// renderBounds is the drawn area moved into chart coordinates by the two offsets.
				this.renderBounds = new Rectangle(chartArea.X + horizontalOffset, chartArea.Y + verticalOffset, chartArea.Width, chartArea.Height);
				d.FillRectangle(this._areaColor, chartArea);
				// xEnd acts as a remaining width, not a right edge. With a width of 300, candle
				// width 8 and drawOrder 1, the candle column takes 11 px, leaving xStart 11 and
				// xEnd 289.
				int xStart = chartArea.X;
				int xEnd = chartArea.Width;
				if (this.CandleMode != MarketProfiliesSettings.CandleModes.None)
				{
					int candleWidth = this.CandleWidthFilter.Value;
					Rectangle candleBox = new Rectangle(xStart, chartArea.Y, candleWidth, chartArea.Height);
					int candleColumnWidth = candleWidth + this.drawOrder + 2;
					xStart += candleColumnWidth;
					xEnd -= candleColumnWidth;
					this.DrawCandle(d, candleBox, minVisiblePrice, maxVisiblePrice, verticalOffset);
				}
				if (this.ShowInitialBalance)
				{
					int balanceWidth = this.InitialBalanceWidthFilter.Value;
					Rectangle balanceBox = new Rectangle(xStart, chartArea.Y, balanceWidth, chartArea.Height);
					// The initial-balance column is followed by a 2 px gap.
					xStart += balanceWidth + 2;
					xEnd -= balanceWidth + 2;
					this.DrawInitialBalance(d, balanceBox, minVisiblePrice, maxVisiblePrice, verticalOffset);
				}
				// afterRender is cleared before drawing and, if it has been set by the time the
				// histograms are drawn, is invoked after them and before the grid.
				this.afterRender = null;
				if (this.TPOMode != MarketProfiliesSettings.TPOModes.VolumeProfile)
				{
					// The TPO histogram gets the full width in ProfileOverTPO mode, else 80% of the
					// box.
					int tpoWidth = (int)(chartArea.Width * ((this.TPOMode == MarketProfiliesSettings.TPOModes.ProfileOverTPO) ? 1.0 : 0.8));
					Rectangle tpoBox = new Rectangle(xStart, chartArea.Y, tpoWidth, chartArea.Height);
					// DrawProfileLevels returns an x, and 10 px are added as a gap. In
					// ProfileOverTPO the volume profile shares xStart and ends there; otherwise it
					// starts there, so a return of 230 in a 300 px box gives xStart 240 and width
					// 60.
					int tpoRight = this.DrawProfileLevels(d, tpoBox, minVisiblePrice, maxVisiblePrice, verticalOffset) + 10;
					if (this.TPOMode == MarketProfiliesSettings.TPOModes.ProfileOverTPO)
						xEnd = tpoRight - xStart;
					else
					{
						xStart = tpoRight;
						xEnd = chartArea.Width - (xStart - chartArea.X);
					}
				}
				Rectangle profileBox = new Rectangle(xStart, chartArea.Y, xEnd, chartArea.Height);
				if (this.WidthFactor != 100)
				{
					var isLeftToRight = IsFixedMode ? LeftToRight : secondX > firstX;
					// WidthFactor is a percentage of the whole chartArea width: 50 in a 300 px box
					// gives 150 px, shifted right by 150 when the profile runs right to left.
					int profileWidth = chartArea.Width * this.WidthFactor / 100;
					profileBox.Width = profileWidth;
					if (!isLeftToRight)
					{
						profileBox.X += chartArea.Width - profileWidth;
					}
				}
				if (this.TPOMode != MarketProfiliesSettings.TPOModes.TPO)
				{
					this.DrawVolumeProfile(d, profileBox, minVisiblePrice, maxVisiblePrice, verticalOffset);
					// These are saved for OnRender, which places the volume-profile level lines
					// with them.
					this.candleCount = profileBox.X;
					this.profileBarWidth = profileBox.Width;
				}
				this.afterRender?.Invoke();
				this.DrawGrid(d, chartArea, minVisiblePrice, maxVisiblePrice, verticalOffset, horizontalOffset);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, "DrawProfileContent Error:", ex, true);
			}
			finally
			{
				d.SetClip(clipBounds);
			}
		}

		/// <summary>
		/// The candle's vertical extent comes from tpoProfile GetLow and GetClose, clamped to the
		/// visible range and to the row range. Each y has verticalOffset subtracted, because inside
		/// a cached layout the coordinates are relative to the box.
		/// </summary>
		private void DrawCandle(RenderContext d, Rectangle boundingBox, double minVisiblePrice, double maxVisiblePrice, int verticalOffset)
		{
			double baseMatchedPrice = Math.Max(minVisiblePrice, GetLowestRowPrice() - 1);
			int topPrice = Convert.ToInt32(Math.Min(Math.Min(maxVisiblePrice, GetLowestRowPrice() + GetChartParameters().PriceLevelsCount), (double)this.tpoProfile.GetLow()));
			int bottomPrice = Convert.ToInt32(Math.Max(baseMatchedPrice, (double)this.tpoProfile.GetClose()));
			int topY = GetChartCoordinates().GetYByPrice(topPrice, false) + 1 - verticalOffset;
			//boundingBox.Width / 2 代表蜡烛图的横坐标
			int centerX = boundingBox.X + boundingBox.Width / 2;
			int bottomY = GetChartCoordinates().GetYByPrice(bottomPrice, false) + 1 - verticalOffset;
			RenderPen renderPen = new(this.borderColor, this.drawOrder);
			if (this.CandleMode == MarketProfiliesSettings.CandleModes.Bar)
			{
				// Bar mode draws a vertical line with a left tick at Open and a right tick at
				// GetHigh, each drawn only when that price is in the visible range.
				d.DrawLine(renderPen, centerX, topY, centerX, bottomY);
				if (this.tpoProfile.Open <= maxVisiblePrice && this.tpoProfile.Open >= minVisiblePrice)
				{
					int openY = GetChartCoordinates().GetYByPrice(this.tpoProfile.Open, false) + 1 - verticalOffset;
					d.DrawLine(renderPen, boundingBox.X, openY, centerX, openY);
				}
				if (this.tpoProfile.GetHigh() <= maxVisiblePrice && this.tpoProfile.GetHigh() >= minVisiblePrice)
				{
					int rightTickY = GetChartCoordinates().GetYByPrice(this.tpoProfile.GetHigh(), false) + 1 - verticalOffset;
					d.DrawLine(renderPen, centerX, rightTickY, boundingBox.X + boundingBox.Width, rightTickY);
				}
			}
			else
			{
				// The body runs between Open and GetHigh, clamped to the visible range, and is
				// filled with the bullish colour when GetHigh is above Open.
				int bodyTopPrice = Convert.ToInt32(Math.Min(maxVisiblePrice, (double)Math.Max(this.tpoProfile.Open, this.tpoProfile.GetHigh())));
				int bodyBottomPrice = Convert.ToInt32(Math.Max(minVisiblePrice, (double)Math.Min(this.tpoProfile.Open, this.tpoProfile.GetHigh())));
				int bodyTopY = GetChartCoordinates().GetYByPrice(bodyTopPrice, false) + 1 - verticalOffset;
				int bodyBottomY = GetChartCoordinates().GetYByPrice(bodyBottomPrice, false) + 1 - verticalOffset;
				d.DrawLine(renderPen, centerX, topY, centerX, bodyTopY);
				d.DrawLine(renderPen, centerX, bodyBottomY, centerX, bottomY);
				// When Open equals GetHigh, a flat line is drawn instead of a zero-height body.
				if (this.tpoProfile.Open != this.tpoProfile.GetHigh())
				{
					Rectangle rect = new Rectangle(boundingBox.X, bodyTopY, boundingBox.Width, bodyBottomY - bodyTopY);
					d.FillRectangle((this.tpoProfile.GetHigh() > this.tpoProfile.Open) ? this.bullishColor : this.bearishColor, rect);
					d.DrawRectangle(renderPen, rect);
				}
				else
					d.DrawLine(renderPen, boundingBox.X, bodyBottomY, boundingBox.X + boundingBox.Width, bodyBottomY);
			}
		}

		private void DrawInitialBalance(RenderContext d, Rectangle boundingBox, double minVisiblePrice, double maxVisiblePrice, int verticalOffset)
		{
			// The band spans GetTickCount to GetMaxPrice, clamped to the visible and row ranges;
			// with a range of 99..150, a band of 140..160 is drawn from 140 to 150.
			double minPrice = Math.Max(minVisiblePrice, GetLowestRowPrice() - 1);
			double maxPrice = Math.Min(maxVisiblePrice, GetLowestRowPrice() + GetChartParameters().PriceLevelsCount);
			// If the band lies entirely outside the range, nothing is filled.
			if (this.tpoProfile.GetTickCount() > maxPrice || this.tpoProfile.GetMaxPrice() < minPrice)
				return;
			int topY;
			int topPrice = Convert.ToInt32(Math.Min(maxPrice, (double)this.tpoProfile.GetMaxPrice()));
			int bottomPrice = Convert.ToInt32(Math.Max(minPrice, (double)this.tpoProfile.GetTickCount()));
			topY = GetChartCoordinates().GetYByPrice(topPrice, false) + 1 - verticalOffset;
			int bottomY = GetChartCoordinates().GetYByPrice(bottomPrice, false) + 1 - verticalOffset;
			Rectangle rect = new Rectangle(boundingBox.X, topY, boundingBox.Width, bottomY - topY);
			d.FillRectangle(this.initialBalanceColor, rect);
		}
	}
}
