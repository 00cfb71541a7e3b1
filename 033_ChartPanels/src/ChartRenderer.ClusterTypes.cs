/*
 * Maps bar numbers and integer price levels to pixel positions for a cluster chart, and draws the
 * text, highlight and selection fills of one price cell. ClusterCoordinates is built once per
 * layout from the plot area, bar width, tick height and scroll offsets, and then answers X and Y
 * lookups. Its visible bar and price ranges are set in the constructor and change only if the
 * setters are called. ClusterDrawState2 paints the selection fills first and then invokes the
 * delta, bid and ask draw actions, so those land on top. ClusterLabelState draws its text through
 * the ClusterDrawState2 it is given.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SyveFen;
using SyveFen.Chartingg;
using OBVENO.Indicators;
using BRARIVIA.Controls.Chart.enums;

public sealed partial class ChartRenderer
{
	#region Nested types

	private sealed class ClusterCoordinates : IClustersCoordinate
	{
		/// <summary>
		/// Holds the left X of each bar's column, keyed by bar number. Only bars whose column
		/// starts before the area's right edge are present, so GetXByBarNumber returns -1 for any
		/// other bar.
		/// </summary>
		private readonly Dictionary<int, int> barPositions = new Dictionary<int, int>();
		private readonly int tickHeight;
		private readonly decimal originY;
		private readonly int tickOffset;
		private int maxPriceLevel;
		private int minPriceLevel;
		private int firstVisibleBar;
		private int lastVisibleBar;

		public ClusterCoordinates(Rectangle area, Point center, int barWidth, int ticksHeight, int offset, int priceOffset, decimal rowFraction, decimal xOffset)
		{
			tickOffset = priceOffset;
			tickHeight = ticksHeight;
			// Moves the starting bar back by half the bars that fit, so the offset bar sits near
			// the middle. Example: width 100 and barWidth 10 give 5, so offset 20 starts at bar
			// 15, and columns at X 0..90 hold bars 15..24.
			var halfBarCount = area.Width / (2 * barWidth);
			offset -= halfBarCount;
			// A fractional xOffset shifts every column left by that share of a bar, so the first
			// column can start left of area.X.
			decimal columnX = area.X - xOffset * barWidth;
			while (columnX < area.X + area.Width)
			{
				barPositions.Add(offset, (int)columnX);

				columnX += barWidth;
				offset++;
			}

			// The first and last entries of the map give the visible range; if no column fits,
			// both fall back to bar 0.
			SetFirstVisibleBarNumber(barPositions.FirstOrDefault().Key);
			SetLastVisibleBarNumber(barPositions.LastOrDefault().Key);

			// Y of the tick level at priceOffset; rowFraction shifts it by that many tick heights,
			// so fractional values scroll smoothly.
			var middleY = center.Y - ticksHeight * rowFraction;

			originY = middleY;

			var visibleRows = area.Height / ticksHeight;
			// Keeps one level beyond half the visible rows on each side of priceOffset. Example:
			// height 200 and tick height 10 give 20 rows, so priceOffset 1000 yields a max of 1011
			// and a min of 989.
			SetMaxPriceLevel(priceOffset + 1 + visibleRows / 2);
			SetMinPriceLevel(priceOffset - 1 - visibleRows / 2);
		}

		public int FirstVisibleBarNumber
		{
			get { return firstVisibleBar; }
		}

		public void SetFirstVisibleBarNumber(int value)
		{
			firstVisibleBar = value;
		}

		public int LastVisibleBarNumber
		{
			get { return lastVisibleBar; }
		}

		public void SetLastVisibleBarNumber(int value)
		{
			lastVisibleBar = value;
		}

		public int GetMaxPriceLevel()
		{
			return maxPriceLevel;
		}

		public void SetMaxPriceLevel(int value)
		{
			maxPriceLevel = value;
		}

		public int GetMinPriceLevel()
		{
			return minPriceLevel;
		}

		public void SetMinPriceLevel(int value)
		{
			minPriceLevel = value;
		}

		public int GetYByPrice(int price, bool confirmed)
		{
			var ticksFromOffset = price - tickOffset;

			// Higher prices get smaller Y, so they sit higher on screen. Example: with originY
			// 300, tickOffset 1000 and tick height 10, price 1003 gives 270, and the cast
			// truncates any fraction.
			return (int)(originY - ticksFromOffset * tickHeight);
		}

		public int GetXByBarNumber(int number)
		{
			return barPositions.ContainsKey(number) ? barPositions[number] : -1;
		}
	}

	private sealed partial class ClusterDrawState2
	{
		public void DrawVolumeText()
		{
			Canvas.DrawString(Owner.FormatVolumeValue(PriceData.Vol), Font, TextColor, CellBounds, Settings.StringFormat);
			Canvas.DrawString(Owner.FormatVolumeValue((decimal)PriceData.Ticks), Font, TextColor, DeltaRect, Settings.StringFormat);
		}

		public void DrawDeltaText()
		{
			Canvas.DrawString(Owner.FormatVolumeValue(PriceData.Vol), Font, TextColor, CellBounds, Settings.StringFormat);
			Canvas.DrawString(Owner.FormatVolumeValue(PriceData.Delta), Font, TextColor, DeltaRect, Settings.StringFormat);
		}

		public void DrawSelections()
		{
			var priceFilter = new PriceLevelFilter();

			if (IsHighlighted)
			{
				// Thick selections above level 2 get an outline rectangle, and every other
				// highlighted cell gets a line along the top edge of BarRect.
				if (Level > 2 && Owner.GetClusterSettings().MaxVolSelectionWidth > 0)
				{
					if (!Owner.GetColorSettings().UseSmoothing)
					{
						// This moves BarRect itself by one pixel up and left, so later uses of
						// BarRect in this state see the shifted rectangle.
						BarRect.X -= 1;
						BarRect.Y -= 1;
					}

					Canvas.DrawRectangle(Owner.GetClusterSettings().MaxVolPen, BarRect);
				}
				else
				{
					Canvas.DrawLine(Owner.GetClusterSettings().MaxVolPen, BarRect.X, BarRect.Y,
									 BarRect.X + BarRect.Width, BarRect.Y);
				}
			}

			priceFilter.PriceThreshold = (decimal)Column * Owner.GetCoordinates().Step;

			foreach (var selectionCluster in Levels.Where(priceFilter.ContainsPrice).ToList())
			{
				var selectionColor = selectionCluster.GetPriceSelectionColor();

				// A fully transparent selection color means the level is not selected, so nothing
				// is filled for it.
				if (selectionColor.A == 0)
				{
					continue;
				}

				if (Settings.ClustersMode == ClustersVisualModes.BidAskLadder || Settings.ClustersMode == ClustersVisualModes.VolumeDisplayVertical)
				{
					// Detect fills both the bid and the ask cell; Bid or Ask fills only its own
					// side.
					if (selectionCluster.SelectionSide == SelectionType.Bid || selectionCluster.SelectionSide == SelectionType.Detect)
					{
						Owner.FillRegion(Canvas, selectionColor, BidCluster.Rect);
					}

					if (selectionCluster.SelectionSide == SelectionType.Ask || selectionCluster.SelectionSide == SelectionType.Detect)
					{
						Owner.FillRegion(Canvas, selectionColor, AskCluster.Rect);
					}
				}
				else
				{
					Owner.FillRegion(Canvas, selectionColor, DeltaItem.Rect);
				}
			}

			// The items are drawn after the fills so their content is not covered. Each one is
			// skipped if it or its action is null.
			DeltaItem?.DrawAction?.Invoke();

			BidCluster?.DrawAction?.Invoke();

			AskCluster?.DrawAction?.Invoke();
		}
	}

	private sealed class ClusterLabelState
	{
		public string Text;
		public ClusterDrawState2 State;

		internal void DrawText()
		{
			// A negative delta puts the label in the cell bounds, and a zero or positive delta
			// puts it in the delta area.
			var rect = State.PriceData.Delta < 0 ? State.CellBounds : State.DeltaRect;

			State.Canvas.DrawString(Text, State.BoldFont, State.BackColor, rect, State.Settings.StringCenterFormat);
		}

		internal void DrawTextLabel()
		{
			// The same text is passed for both sides. The last two flags come from the sign of the
			// delta, so a zero delta sets both to false.
			ChartRenderExtensions.DrawSideTexts(State.Canvas, Text, Text, State.Font, State.BoldFont, State.HighlightFont, State.HighlightColor,
				State.BarRect, false, State.BackColor, State.BorderColor, State.Settings.StringFormat,
				State.PriceData.Delta < 0, State.PriceData.Delta > 0);
		}
	}

	#endregion
}
