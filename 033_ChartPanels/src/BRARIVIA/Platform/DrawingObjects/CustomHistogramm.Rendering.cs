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
			// While the cursor is over a movable box nothing is drawn this frame.
			if (this.IsUnderCursor && !this.IsFixedMode)
				return;

			if (this.profileCandle == null)
				return;

			if (this.IsFixedMode)
			{
				// Fixed mode spans the whole visible price range, from one row below the lowest
				// row up to the top row.
				this.FirstPrice = GetLowestRowPrice() - 1;
				this.SecondPrice = GetLowestRowPrice() + GetChartParameters().PriceLevelsCount;
				if (this.ProfileLocation == ProfileLocations.Left)
				{
					// Keep the profile inside the chart width by pulling the offset back when it
					// would overflow.
					if (Offset + ProfileWidth > GetChartCoordinates().ChartArea.Width)
						Offset = GetChartCoordinates().ChartArea.Width - ProfileWidth;
					this.firstX = Offset;
					this.secondX = Math.Min(Offset + ProfileWidth, GetChartCoordinates().ChartArea.Width);
				}
				else if (this.ProfileLocation == ProfileLocations.Right)
				{
					if (GetChartCoordinates().ChartArea.Width - ProfileWidth - Offset < 0)
						Offset = GetChartCoordinates().ChartArea.Width - ProfileWidth;
					this.firstX = Math.Max(0, GetChartCoordinates().ChartArea.Width - ProfileWidth - Offset);
					this.secondX = GetChartCoordinates().ChartArea.Width - Offset;
				}
			}
			else
			{
				int startBar = Math.Max(this.FirstPos, this.SecondPos);
				// The box ends before the visible bar window, so only its extended level lines can
				// still be seen; the box itself is skipped.
				if (startBar < GetChartParameters().CachedLastVisibleBarNumber - GetChartParameters().VisibleBarsCount)
				{
					if (this.ExtendLines)
					{
						// Cached labels are cleared so stale label positions from an earlier frame
						// are not drawn.
						this.firstProfileLine = null;
						this.valueAreaHighLabel = null;
						this.valueAreaLowLabel = null;
						double max = Math.Max(this.FirstPrice, this.SecondPrice);
						double min = Math.Min(this.FirstPrice, this.SecondPrice);
						if (this.ValueAreaVisualType != ValueAreaVisualizationTypes.None && this.ValueAreaVisualType != ValueAreaVisualizationTypes.Area)
						{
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
				// Bar order may be reversed; the box always covers from the earlier bar's left
				// edge to just past the later bar.
				this.firstX = (FirstPos <= SecondPos) ? GetChartCoordinates().GetXByBar(FirstPos, true) : GetChartCoordinates().GetXByBar(FirstPos + 1, true);
				this.secondX = (FirstPos <= SecondPos) ? GetChartCoordinates().GetXByBar(SecondPos + 1, true) : GetChartCoordinates().GetXByBar(SecondPos, true);
				startBar = (FirstPos <= SecondPos) ? (SecondPos + 1) : (FirstPos + 1);
				if (this.UseAdditionalProportion)
				{
					// Stretches the width to 100 / PercentComplete; e.g. 200 px at 50 becomes 400
					// px. PercentComplete of zero would throw here.
					int newWidth = Convert.ToInt32((decimal)((this.secondX - this.firstX) * 100) / this.PercentComplete);
					this.secondX = this.firstX + newWidth;
				}
				// For a box reaching past the last candle, its right edge is clipped at the chart
				// edge or at the slot after the last candle.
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
				// One row below the low is included so the lowest price row is fully inside the
				// box.
				this.firstY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(profileMin - 1), true, false);
				this.secondY = GetChartCoordinates().GetYByPrice(Convert.ToInt32(profileMax), true, false);
			}
			// Nothing to draw when the box lies entirely right of, below, or above the plot area.
			if (this.firstX > GetChartCoordinates().RightBottom.X && this.secondX > GetChartCoordinates().RightBottom.X)
				return;
			if (this.firstY > maxChartHeight && this.secondY > maxChartHeight)
				return;
			if (this.firstY < 0 && this.secondY < 0)
				return;
			bool isFirstOutsideBottomLimit = this.firstY <= maxChartHeight;
			bool isSecondOutsideBottomLimit = this.secondY <= maxChartHeight;
			int left = Math.Min(Math.Min(this.firstX, this.secondX), GetChartCoordinates().RightBottom.X);
			int num3 = left + Math.Abs(this.secondX - this.firstX);
			int right = Math.Min(num3, GetChartCoordinates().RightBottom.X);
			double high = Math.Max(FirstPrice, SecondPrice);
			double low = Math.Min(FirstPrice, SecondPrice);
			Rectangle rectangle = new Rectangle(left, Math.Min(this.firstY, this.secondY), Math.Abs(this.secondX - this.firstX), Math.Abs(this.secondY - this.firstY));
			if (this.ShowHighLowPrices)
			{
				d.SetTextRenderingHint(RenderTextRenderingHint.AntiAliasGridFit);
				d.DrawString(FormatPrice(high), GetChartParameters().Settings.Axisfont, this.finishedLineColor, left, rectangle.Y - 15);
				d.DrawString(FormatPrice(low), GetChartParameters().Settings.Axisfont, this.finishedLineColor, left, rectangle.Y + rectangle.Height + 2);
				d.SetTextRenderingHint(RenderTextRenderingHint.ClearTypeGridFit);
			}
			this.DrawProfileLayout(d, rectangle, high, low);
			// Offsets used to place overlay lines in chart space; zero when the contents were
			// painted directly.
			int num5 = this.isBusy ? rectangle.X : 0;
			int num6 = this.isBusy ? rectangle.Y : 0;
			if (this.TPOMode != MarketProfiliesSettings.TPOModes.TPO)
			{
				if (this.ValueAreaVisualType != ValueAreaVisualizationTypes.None && this.ValueAreaVisualType != ValueAreaVisualizationTypes.Area)
				{
					int tpHigh = this.valueAreaLevels[0];
					int tpLow = this.valueAreaLevels[1];
					this.DrawPriceLevel(d, high, low, num5 + this.candleCount, this.profileBarWidth, tpHigh, this._valueAreaColor, this.GetLevel1().GetVolume(), this.ExtendLines, this.labelPrefix, this.highlightFillColor);
					this.DrawPriceLevel(d, high, low, num5 + this.candleCount, this.profileBarWidth, tpLow, this._valueAreaColor, this.GetLevel2().GetVolume(), this.ExtendLines, this.labelSuffix, this.highlightFillColor);
					if (this.valueAreaHighLabel != null)
						d.DrawString(this.valueAreaHighLabel.Text, this.valueAreaHighLabel.Font, this.valueAreaHighLabel.Color, new Rectangle(num5 + this.candleCount, this.valueAreaHighLabel.Rectangle.Y + num6, this.valueAreaHighLabel.Rectangle.Width, this.valueAreaHighLabel.Rectangle.Height), this.valueAreaHighLabel.GetStringFormat());
					if (this.valueAreaLowLabel != null)
						d.DrawString(this.valueAreaLowLabel.Text, this.valueAreaLowLabel.Font, this.valueAreaLowLabel.Color, new Rectangle(num5 + this.candleCount, this.valueAreaLowLabel.Rectangle.Y + num6, this.valueAreaLowLabel.Rectangle.Width, this.valueAreaLowLabel.Rectangle.Height), this.valueAreaLowLabel.GetStringFormat());
				}
				if (this.MaxLeveltype != MaxLevelType.None)
				{
					string text = this.maxLevelText;
					if (ShowMaxLevelValueFilter.Value)
					{
						// Shows the max level value shortened; e.g. 2500 becomes "2K" and 3 400
						// 000 becomes "3M", using integer division if the value is integral.
						if (lastPriceInfo.Item1 / 1000 < 1)
							text += $" {lastPriceInfo.Item1}";
						else if (lastPriceInfo.Item1 / 1000000 < 1)
							text += $" {lastPriceInfo.Item1 / 1000}K";
						else
							text += $" {lastPriceInfo.Item1 / 1000000}M";
					}
					if (ShowMaxLevelDateFilter.Value)
					{
						DateTime time = this.profileCandle.BeginTime;
						// BeginTime is shifted by the chart time zone in hours before the date is
						// taken, so the label shows the local day.
						time = time.AddHours(ChartCore.TimeZone);
						time = time.Date;
						text = time.ToString("yyyy-MM-dd") + " " + text;
					}
					this.DrawPriceLevel(d, high, low, num5 + this.candleCount, this.profileBarWidth, this.lastPriceInfo.Item2.Price, this._linesColor, this.GetLevel0().GetVolume(), this.ExtendLines, text, this._maxLevelColor);
					if (this.firstProfileLine != null)
						d.DrawString(this.firstProfileLine.Text, this.firstProfileLine.Font, this.firstProfileLine.Color, new Rectangle(num5 + this.candleCount, this.firstProfileLine.Rectangle.Y + num6, this.firstProfileLine.Rectangle.Width, this.firstProfileLine.Rectangle.Height), this.firstProfileLine.GetStringFormat());
				}
			}
			if (this.TPOMode != MarketProfiliesSettings.TPOModes.VolumeProfile)
			{
				if (this.ExtendSinglePrintsFilter.Value)
				{
					foreach (ProfileLevel level in this.levels.Where(PredicateCache.Instance.IsSinglePrintType))
					{
						this.DrawPriceLevel(d, high, low, num5 + level.GetProfileVolume(), this.barHeight, level.Price, this.singlePrintColor, level.GetVolume(), false, string.Empty, this.labelColor);
					}
				}
				if (this.ValueAreaVisualMode != MarketProfiliesSettings.ValueAreaVisualModes.Hide && this.GetLevel4().GetSelected())
				{
					this.DrawPriceLevel(d, high, low, num5 + this.GetLevel4().GetProfileVolume(), this.barHeight, this.tpoProfile.GetTotalVolume(), this.extendColor, this.GetLevel4().GetVolume(), false, this.extendHighText, this.accentColor);
					this.DrawPriceLevel(d, high, low, num5 + this.GetLevel5().GetProfileVolume(), this.barHeight, this.tpoProfile.GetMaxVolume(), this.extendColor, this.GetLevel5().GetVolume(), false, this.extendLowText, this.accentColor);
				}
				if (this.ShowTPOPoc && this.GetLevel3().GetSelected())
				{
					this.DrawPriceLevel(d, high, low, num5 + this.GetLevel3().GetProfileVolume(), this.barHeight, this.tpoProfile.GetValueAreaVolume(), this.pocColor, this.GetLevel3().GetVolume(), false, this.pocText, this.areaFillColor);
				}
			}
			this.DrawSelectionHandles(d, maxChartHeight, isFirstOutsideBottomLimit, isSecondOutsideBottomLimit, rectangle);
			this.DrawCumulativeValues(d, rectangle, left, right, this.finishedLineColor);
		}

		public void RedrawLayout()
		{
			this.isMinVolumeSet = true;
		}

		private void DrawProfileLayout(RenderContext d, Rectangle rectangle, double high, double low)
		{
			// Cached path only for boxes under 6000 px on both sides; larger boxes are painted
			// straight onto the chart context each frame instead of through the layout.
			if (rectangle.Width < 6000 && rectangle.Height < 6000)
			{
				bool isSizeChanged;
				bool isNeedToRedraw;
				lock (this.drawingLayout)
				{
					isSizeChanged = rectangle.Width != this.drawingLayout.Width || rectangle.Height != this.drawingLayout.Height;
					isNeedToRedraw = this.drawingLayout.SetSizeAndCheckIsNeedToRedraw(d, Math.Min(10000, rectangle.Width), Math.Min(10000, rectangle.Height));
				}
				bool flag = false;
				Stopwatch measurementsStopwatch = new();
				// The cached layout is repainted only when a redraw was requested, either price
				// bound moved, the box size changed, the layout itself reports it must redraw, or
				// the chart's vertical shift changed; otherwise the previous bitmap is reused as
				// is.
				if (this.isMinVolumeSet || FirstPrice != this.firstPriceValue || SecondPrice != this.lastSecondPrice || GetRedrawRequired() || isSizeChanged || isNeedToRedraw || GetChartCoordinates().AdditionalY != this.lastAdditionalY)
				{
					// Remember the values just compared so the next frame repaints only on a new
					// change; clearing the flags here also means a failed paint is not retried
					// until something changes again.
					this.isMinVolumeSet = false;
					this.lastAdditionalY = GetChartCoordinates().AdditionalY;
					this.firstPriceValue = FirstPrice;
					this.lastSecondPrice = SecondPrice;
					SetRedrawRequired(false);
					RenderContext renderContext = null;
					try
					{
						renderContext = this.drawingLayout.BeginRender(d);
						if (renderContext != null)
						{
							renderContext.SetTextRenderingHint(RenderTextRenderingHint.ClearTypeGridFit);
							renderContext.Clear(System.Drawing.Color.Transparent);
							renderContext.SetSmoothingMode(RenderSmoothingModes.AntiAlias);
							Rectangle rectangle2 = new(0, 0, rectangle.Width, rectangle.Height);
							flag = true;
							measurementsStopwatch.Start();
							// Contents are painted at origin (0,0) inside the layout, while the
							// real box position is passed as offsets so price-to-Y conversions can
							// be shifted back into layout space.
							this.DrawProfileContents(renderContext, rectangle2, low, high, rectangle.Y, rectangle.X);
							measurementsStopwatch.Stop();
							this.lastRenderMs = measurementsStopwatch.ElapsedMilliseconds;
							measurementsStopwatch.Reset();
							// Marks that the contents now live in a layout placed at the box
							// origin, so the overlay lines in OnRender must add the box X and Y
							// themselves.
							this.isBusy = true;
						}
					}
					catch (Exception ex)
					{
						LoggerHelper.LogError(this, "DrawCachedLayout Error:", ex, true);
					}
					finally
					{
						// EndRender runs even when BeginRender returned null or painting threw, so
						// the layout is always released.
						this.drawingLayout.EndRender(renderContext);
					}
				}
				// Layout blit time is recorded only on frames that actually repainted the layout.
				if (flag)
				{
					measurementsStopwatch.Start();
				}
				d.DrawLayout(this.drawingLayout, new Point(rectangle.X, rectangle.Y));
				if (flag)
				{
					measurementsStopwatch.Stop();
					this.lastLayoutMs = measurementsStopwatch.ElapsedMilliseconds;
				}
				this.lastUpdateTime = DateTime.Now.AddSeconds(1.0);
				return;
			}
			Stopwatch directStopwatch = new();
			directStopwatch.Start();
			this.DrawProfileContents(d, rectangle, low, high, 0, 0);
			// Direct painting already uses chart coordinates, so overlay lines must not add the
			// box offset.
			this.isBusy = false;
			directStopwatch.Stop();
			this.lastRenderMs = directStopwatch.ElapsedMilliseconds;
		}

		private void DrawProfileContents(RenderContext d, Rectangle chartArea, double minVisiblePrice, double maxVisiblePrice, int verticalOffset, int horizontalOffset)
		{
			if (this.IsLoaded)
			{
				// Placeholder state: the box is filled and only the title is drawn.
				RenderFont font = new(EmbeddedStringLoader.Lookup(1805325100), 12F);
				d.FillRectangle(_areaColor, chartArea);
				d.DrawString(this.defaultTitle, font, this._textcolor, chartArea);
				return;
			}
			Rectangle clipBounds = d.ClipBounds;
			d.SetClip(clipBounds);
			try
			{
				// Bounds stored in chart space, adding back the offsets stripped for layout
				// painting.
				this.renderBounds = new Rectangle(chartArea.X + horizontalOffset, chartArea.Y + verticalOffset, chartArea.Width, chartArea.Height);
				d.FillRectangle(this._areaColor, chartArea);
				int xStart = chartArea.X;
				int xEnd = chartArea.Width;
				if (this.CandleMode != MarketProfiliesSettings.CandleModes.None)
				{
					int num = this.CandleWidthFilter.Value;
					Rectangle boundingBox = new Rectangle(xStart, chartArea.Y, num, chartArea.Height);
					// Candle column takes its width plus pen width plus a 2 px gap from the space
					// left for the profiles.
					int num2 = num + this.drawOrder + 2;
					xStart += num2;
					xEnd -= num2;
					this.DrawCandle(d, boundingBox, minVisiblePrice, maxVisiblePrice, verticalOffset);
				}
				if (this.ShowInitialBalance)
				{
					int num4 = this.InitialBalanceWidthFilter.Value;
					Rectangle boundingBox2 = new Rectangle(xStart, chartArea.Y, num4, chartArea.Height);
					xStart += num4 + 2;
					xEnd -= num4 + 2;
					this.DrawInitialBalance(d, boundingBox2, minVisiblePrice, maxVisiblePrice, verticalOffset);
				}
				// Cleared before the levels are drawn; anything DrawProfileLevels queues here runs
				// after the volume profile, so it paints on top.
				this.afterRender = null;
				if (this.TPOMode != MarketProfiliesSettings.TPOModes.VolumeProfile)
				{
					// The TPO histogram gets the full width in ProfileOverTPO mode, else 80% of the
					// box.
					int num5 = (int)(chartArea.Width * ((this.TPOMode == MarketProfiliesSettings.TPOModes.ProfileOverTPO) ? 1.0 : 0.8));
					Rectangle boundingBox3 = new Rectangle(xStart, chartArea.Y, num5, chartArea.Height);
					// The returned X plus a 10 px gap marks where the volume profile may start.
					int num6 = this.DrawProfileLevels(d, boundingBox3, minVisiblePrice, maxVisiblePrice, verticalOffset) + 10;
					if (this.TPOMode == MarketProfiliesSettings.TPOModes.ProfileOverTPO)
						xEnd = num6 - xStart;
					else
					{
						xStart = num6;
						xEnd = chartArea.Width - (xStart - chartArea.X);
					}
				}
				Rectangle boundingBox4 = new Rectangle(xStart, chartArea.Y, xEnd, chartArea.Height);
				if (this.WidthFactor != 100)
				{
					var isLeftToRight = IsFixedMode ? LeftToRight : secondX > firstX;
					// WidthFactor is a percentage of the whole box width; e.g. 300 px at 50 gives
					// 150 px, right-aligned when drawn right to left.
					int num7 = chartArea.Width * this.WidthFactor / 100;
					boundingBox4.Width = num7;
					if (!isLeftToRight)
					{
						boundingBox4.X += chartArea.Width - num7;
					}
				}
				if (this.TPOMode != MarketProfiliesSettings.TPOModes.TPO)
				{
					this.DrawVolumeProfile(d, boundingBox4, minVisiblePrice, maxVisiblePrice, verticalOffset);
					// Saved so OnRender can place value-area and max-level lines over the volume
					// profile column.
					this.candleCount = boundingBox4.X;
					this.profileBarWidth = boundingBox4.Width;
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

		private void DrawCandle(RenderContext d, Rectangle boundingBox, double minVisiblePrice, double maxVisiblePrice, int verticalOffset)
		{
			// Prices are clamped to the visible row range so the candle never draws outside the
			// chart rows.
			double baseMatchedPrice = Math.Max(minVisiblePrice, GetLowestRowPrice() - 1);
			int num = Convert.ToInt32(Math.Min(Math.Min(maxVisiblePrice, GetLowestRowPrice() + GetChartParameters().PriceLevelsCount), (double)this.tpoProfile.GetLow()));
			int num2 = Convert.ToInt32(Math.Max(baseMatchedPrice, (double)this.tpoProfile.GetClose()));
			int num3 = GetChartCoordinates().GetYByPrice(num, false) + 1 - verticalOffset;
			//boundingBox.Width / 2 代表蜡烛图的横坐标
			int skWidth = boundingBox.X + boundingBox.Width / 2;
			int num5 = GetChartCoordinates().GetYByPrice(num2, false) + 1 - verticalOffset;
			RenderPen renderPen = new(this.borderColor, this.drawOrder);
			// This mode draws a vertical line with an open tick on the left and a tick on the
			// right, each only if its price is visible.
			if (this.CandleMode == MarketProfiliesSettings.CandleModes.Bar)
			{
				d.DrawLine(renderPen, skWidth, num3, skWidth, num5);
				if (this.tpoProfile.Open <= maxVisiblePrice && this.tpoProfile.Open >= minVisiblePrice)
				{
					int num6 = GetChartCoordinates().GetYByPrice(this.tpoProfile.Open, false) + 1 - verticalOffset;
					d.DrawLine(renderPen, boundingBox.X, num6, skWidth, num6);
				}
				if (this.tpoProfile.GetHigh() <= maxVisiblePrice && this.tpoProfile.GetHigh() >= minVisiblePrice)
				{
					int yByPrice = GetChartCoordinates().GetYByPrice(this.tpoProfile.GetHigh(), false) + 1 - verticalOffset;
					d.DrawLine(renderPen, skWidth, yByPrice, boundingBox.X + boundingBox.Width, yByPrice);
				}
			}
			else
			{
				int val = Convert.ToInt32(Math.Min(maxVisiblePrice, (double)Math.Max(this.tpoProfile.Open, this.tpoProfile.GetHigh())));
				int val2 = Convert.ToInt32(Math.Max(minVisiblePrice, (double)Math.Min(this.tpoProfile.Open, this.tpoProfile.GetHigh())));
				int num8 = GetChartCoordinates().GetYByPrice(val, false) + 1 - verticalOffset;
				int num9 = GetChartCoordinates().GetYByPrice(val2, false) + 1 - verticalOffset;
				d.DrawLine(renderPen, skWidth, num3, skWidth, num8);
				d.DrawLine(renderPen, skWidth, num9, skWidth, num5);
				// Equal values give a zero-height body, so a single horizontal line is drawn
				// instead.
				if (this.tpoProfile.Open != this.tpoProfile.GetHigh())
				{
					Rectangle rect = new Rectangle(boundingBox.X, num8, boundingBox.Width, num9 - num8);
					d.FillRectangle((this.tpoProfile.GetHigh() > this.tpoProfile.Open) ? this.bullishColor : this.bearishColor, rect);
					d.DrawRectangle(renderPen, rect);
				}
				else
					d.DrawLine(renderPen, boundingBox.X, num9, boundingBox.X + boundingBox.Width, num9);
			}
		}

		private void DrawInitialBalance(RenderContext d, Rectangle boundingBox, double minVisiblePrice, double maxVisiblePrice, int verticalOffset)
		{
			double num = Math.Max(minVisiblePrice, GetLowestRowPrice() - 1);
			double num2 = Math.Min(maxVisiblePrice, GetLowestRowPrice() + GetChartParameters().PriceLevelsCount);
			// Skips the initial-balance bar when its range lies wholly outside the visible rows.
			if (this.tpoProfile.GetTickCount() > num2 || this.tpoProfile.GetMaxPrice() < num)
				return;
			int num4;
			int num3 = Convert.ToInt32(Math.Min(num2, (double)this.tpoProfile.GetMaxPrice()));
			int num5 = Convert.ToInt32(Math.Max(num, (double)this.tpoProfile.GetTickCount()));
			num4 = GetChartCoordinates().GetYByPrice(num3, false) + 1 - verticalOffset;
			int num6 = GetChartCoordinates().GetYByPrice(num5, false) + 1 - verticalOffset;
			Rectangle rect = new Rectangle(boundingBox.X, num4, boundingBox.Width, num6 - num4);
			d.FillRectangle(this.initialBalanceColor, rect);
		}
	}
}
