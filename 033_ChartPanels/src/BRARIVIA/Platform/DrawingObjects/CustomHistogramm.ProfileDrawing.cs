/*
 * Renders the parts of a market-profile drawing object onto a chart: TPO-style rows made of
 * per-period blocks, a volume histogram built from cached price levels, an optional grid, and
 * bid/ask/delta totals. Most drawing methods take a RenderContext, a clip rectangle and a pixel
 * offset. They map prices to y through GetChartCoordinates and size rows from GetChartParameters.
 * Anything that must appear on top is deferred: labels are handed to afterRender, value text is
 * queued until the histogram shapes are drawn, and filter highlights come last. The profile-row
 * pass also keeps single-print markers in the shared levels list in step with the rows it visits,
 * and returns the x it reached.
 */
namespace BRARIVIA.Platform.DrawingObjects
{
    using BRARIVIA.Rendering.Context;
    using BRARIVIA.Rendering.Helpers;
    using BRARIVIA.Rendering.Tools;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using OBVENO.Types;
    using global::Utils.Common.Collections;
    using BRARIVIA.Controls.Chart;
    using SyveFen;
    using SyveFen.Indicators.IndicatorsParameters;

    using Color = System.Drawing.Color;
    using Point = System.Drawing.Point;
    using Rectangle = System.Drawing.Rectangle;
    using Size = System.Drawing.Size;

    #region CustomHistogramm

    public sealed partial class CustomHistogramm : RectangleObj, IMarketProfilesElement, IExternalChartElement, ICustomTypeDescriptor
    {
        /// <summary>
        /// Draws the TPO rows between from and to, one column per block, and returns the x just
        /// past the last column so the caller can place what follows. While walking rows from the
        /// highest price down, it adds or removes single-print markers in levels. It also records
        /// where the poc, vah and val rows and columns land for the deferred labels, and stores the
        /// clip's right edge in barHeight.
        /// </summary>
        private int DrawProfileLevels(RenderContext renderContext, Rectangle clipRectangle, double from, double to,
            int yOffset)
        {
            // Collects label positions during the row pass. Its DrawLabels is handed to
            // afterRender at the end, so the labels are drawn later, over the rows.
            var labels = new LabelRenderer
            {
                owner = this,
                renderContext = renderContext
            };

            // Scaled row height is rounded up and never falls below 1 pixel; e.g. RowsHeight 5 at
            // Scale 1.3 gives ceil(6.5) = 7.
            int rowHeight = Convert.ToInt32(Math.Max(1d, Math.Ceiling(GetChartParameters().RowsHeight * Scale)));
            // Letters are drawn when Litters mode is chosen, or in Auto mode once rows are at
            // least 7 pixels tall; with the 7-pixel row above, Auto draws text.
            bool isText = DrawingMode == MarketProfiliesSettings.DrawingModes.Litters
                          || DrawingMode == MarketProfiliesSettings.DrawingModes.Auto && rowHeight >= 7;

            // Rows of 7 pixels or more that are not drawn as text get the hybrid look, with blocks
            // inset by 2 pixels so neighbours stay apart.
            bool isHybridImage = !isText && rowHeight >= 7;

            // Number of columns the width is split over: the value of GetPocVolume with
            // SplitPeriods, otherwise GetLevelCount.
            int horizontalPosition = SplitPeriods ? tpoProfile.GetPocVolume() : tpoProfile.GetLevelCount();

            // A zero column count is forced to one so the width division below never divides by
            // zero.
            if (horizontalPosition == 0)
            {
                horizontalPosition = 1;
            }

            // The visible price range is clamped to the profile's own rows: from one below the
            // lowest row up to the lowest row plus PriceLevelsCount.
            double fromPrice = Math.Max(from, GetLowestRowPrice() - 1);
            double toPrice = Math.Min(to, GetLowestRowPrice() + GetChartParameters().PriceLevelsCount);

            labels.labelX = 0;
            labels.vahLabelX = 0;
            labels.valLabelX = 0;

            RenderStringFormat format = new RenderStringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center,
                FormatFlags = StringFormatFlags.NoClip
            };

            int candleRectSize = rowHeight;
            if (isHybridImage)
            {
                // Hybrid blocks lose 2 pixels of height; the adjacent-row check in the loop closes
                // part of that gap.
                candleRectSize -= 2;
            }

            int lastRowBottom = 0;
            // True when the profile's high is below its open. While it holds, a row lying directly
            // below another single print is not itself treated as a single print.
            bool isOpen = tpoProfile.GetHigh() < tpoProfile.Open;
            decimal price = 0;
            // hasPrice turns true at the first row with more than one block and stays true, so
            // rows above that row are never single prints. hasOpenPrice is set by the same rows
            // but is cleared whenever a new marker is added.
            bool hasPrice = false;
            bool hasOpenPrice = false;
            // prevOpenPrice is the last single-print row seen, used to drop its marker when the
            // next row down continues the run. prevClosePrice is the last row that received a
            // marker.
            ProfileBuilder.ProfileLevel prevOpenPrice = null;
            ProfileBuilder.ProfileLevel prevClosePrice = null;

            labels.pocLabelY = 0;
            labels.vahLabelY = 0;
            labels.valLabelY = 0;

            RenderFont chartFont = CreateFont(rowHeight, GetChartParameters().DpiY);

            // Column width is the smaller of an equal share of the clip width and the larger of
            // lastTickIndex and a three-letter sample width. E.g. width 300 over 10 columns gives
            // 30, and a 20-pixel sample with lastTickIndex 0 makes it 20.
            int drawWidth = Math.Min(clipRectangle.Width / horizontalPosition,
                Math.Max(lastTickIndex, renderContext.MeasureString("RSJ", chartFont).Width));

            // The profile's level set stays locked for the whole pass, so it cannot change while
            // rows are enumerated and markers updated.
            lock (tpoProfile.SyncRoot)
            {
                // Non-hybrid rows can reuse the y already computed for the price one step below
                // the previous row; these two hold that price and that y.
                int prevPriceLevel = 0;
                int prevPosY = 0;
                // Rows are visited from the highest price down. That order lets the range checks
                // below skip rows above the view and stop at the first row beneath it.
                foreach (KeyValuePair<int, ProfileBuilder.ProfileLevel> row in
                    tpoProfile.Levels.OrderByDescending(kv => kv.Key))
                {
                    RenderFont renderer = chartFont;
                    int pricelevel = row.Key;
                    int rowSize = candleRectSize;
                    ProfileBuilder.ProfileLevel level = row.Value;
                    if (level.Count > 1)
                    {
                        hasOpenPrice = true;
                        hasPrice = true;
                    }

                    // A single print needs all of the following: not already highlighted, the
                    // option on, a multi-block row seen at or above it, exactly one block, that
                    // block's level not equal to GetPocVolume, and a price above GetRowHeight.
                    bool isSinglePrint = !level.GetHighlighted()
                        && ShowSinglePrints
                        && hasPrice
                        && level.Count == 1
                        && level.GetLastBar().GetLevel() != tpoProfile.GetPocVolume()
                        && pricelevel > tpoProfile.GetRowHeight();

                    if (isSinglePrint)
                    {
                        // The row continues a run when its price is exactly Scale below the
                        // previous single print.
                        if (pricelevel == price - Scale)
                        {
                            if (isOpen)
                            {
                                // While the high is below the open, a continuing row is not
                                // treated as a single print, but it still becomes the reference
                                // for the next row.
                                isSinglePrint = false;
                            }
                            else if (prevOpenPrice != null)
                            {
                                // Otherwise the previous row's marker is withdrawn: hidden,
                                // removed from levels and detached. A run therefore ends up marked
                                // only at its lowest row so far.
                                prevOpenPrice.SetHighlighted(true);
                                prevOpenPrice.SetVisible(false);
                                levels.Remove(prevOpenPrice.GetStats());
                                prevOpenPrice.SetStats(null);
                            }
                        }

                        // These are updated even when isOpen broke the run, so the next row always
                        // compares against the latest single-print candidate.
                        prevOpenPrice = level;
                        price = pricelevel;
                    }

                    // A newly found single print gets a selected ProfileLevel marker, which is
                    // placed and added to levels. Clearing hasOpenPrice lets the check after the
                    // loop remove this marker if no multi-block row follows below it.
                    if (isSinglePrint && !level.GetVisible())
                    {
                        level.SetVisible(true);
                        var stats = new ProfileLevel(pricelevel);
                        stats.SetSelected(true);
                        level.SetStats(stats);
                        PlaceItem(level.GetStats());
                        levels.Add(level.GetStats());
                        hasOpenPrice = false;
                        prevClosePrice = level;
                    }

                    // A row that is no longer a single print loses its marker. With
                    // ExtendSinglePrintsFilter on, the marker object stays in levels and only its
                    // link from the row is cleared.
                    if (!isSinglePrint && level.GetVisible())
                    {
                        level.SetHighlighted(true);
                        level.SetVisible(false);
                        if (!ExtendSinglePrintsFilter.Value)
                        {
                            levels.Remove(level.GetStats());
                        }

                        level.SetStats(null);
                    }

                    // The marker bookkeeping above runs for every row; only drawing is limited to
                    // the visible range. A row is skipped while its price minus Scale is still
                    // above the top.
                    if (pricelevel - Scale > toPrice)
                    {
                        continue;
                    }

                    // Since rows descend, the first row below the range ends the pass.
                    if (pricelevel < fromPrice)
                    {
                        break;
                    }

                    int posY;

                    if (isHybridImage)
                    {
                        // Hybrid rows: if this row starts exactly 2 pixels after the last one
                        // ended, it is pulled up by 1 and made 1 taller. E.g. last bottom 40 and
                        // posY 42 give posY 41, leaving a single-pixel gap.
                        posY = GetChartCoordinates().GetYByPrice(pricelevel, true) + 1 - yOffset;

                        if (lastRowBottom != 0 && posY == lastRowBottom + 2)
                        {
                            posY = lastRowBottom + 1;
                            rowSize++;
                        }

                        lastRowBottom = posY + rowSize;
                    }
                    else
                    {
                        // For a price one below the previous row, the y computed last time for
                        // pricelevel - 1 is reused instead of a second coordinate lookup.
                        if (pricelevel == prevPriceLevel - 1)
                        {
                            posY = prevPosY;
                        }
                        else
                        {
                            posY = GetChartCoordinates().GetYByPrice(pricelevel, true) + 1 - yOffset;
                        }

                        int nextPosY = GetChartCoordinates().GetYByPrice(pricelevel - 1, true) + 1 - yOffset;

                        prevPriceLevel = pricelevel;
                        prevPosY = nextPosY;
                    }

                    // In Area mode every price from GetMaxVolume to GetTotalVolume inclusive
                    // counts as value area; in Lines mode only those two boundary prices do.
                    bool isValueArea =
                        ValueAreaVisualMode == MarketProfiliesSettings.ValueAreaVisualModes.Area && pricelevel >= tpoProfile.GetMaxVolume() && pricelevel <= tpoProfile.GetTotalVolume()
                        || ValueAreaVisualMode == MarketProfiliesSettings.ValueAreaVisualModes.Lines && (pricelevel == tpoProfile.GetMaxVolume() || pricelevel == tpoProfile.GetTotalVolume());

                    bool isTpoPoc = ShowTPOPoc && pricelevel == tpoProfile.GetValueAreaVolume();

                    // The row whose price equals GetTotalVolume gives the vah label y, and the row
                    // equal to GetMaxVolume gives the val label y.
                    bool isVah = pricelevel == tpoProfile.GetTotalVolume();
                    bool isVal = pricelevel == tpoProfile.GetMaxVolume();

                    // Label y values come from the row's posY; their x values are set per block
                    // further down.
                    if (isTpoPoc)
                    {
                        labels.pocLabelY = posY;
                    }

                    if (isVah)
                    {
                        labels.vahLabelY = posY;
                    }

                    if (isVal)
                    {
                        labels.valLabelY = posY;
                    }

                    // index counts the blocks in this row. calculationState gathers the row's
                    // rectangles when they are merged rather than filled one by one.
                    int index = -1;
                    calculationState.Reset();

                    // Each level's blocks are read under that level's own lock, nested inside the
                    // profile lock.
                    lock (level.SyncRoot)
                    {
                        foreach (ProfileBlock item in level.GetBars())
                        {
                            index++;
                            // Block x is 1 + clip.X + column × drawWidth. The column is GetLevel()
                            // - 1 with SplitPeriods, otherwise the block's position in the row;
                            // e.g. clip.X 100, drawWidth 20 and the third block give 1 + 100 + 40
                            // = 141.
                            var histWidth = 1 + clipRectangle.X + (SplitPeriods ? item.GetLevel() - 1 : index) * drawWidth;

                            if (level.GetStats() != null)
                            {
                                // The marker's volume is set to each block's right edge in turn,
                                // so it ends at the right edge of the row's last block.
                                level.GetStats().SetProfileVolume(histWidth + drawWidth);
                            }

                            Color backColor;
                            // Colour priority: visible or open blocks take the profile colour,
                            // then come the POC row colour, the open accent, the close highlight,
                            // the single-print colour and the value-area colour, and finally the
                            // block's own colour.
                            if (item.GetVisible() || item.IsOpen)
                            {
                                backColor = tpoProfile.GetColor();
                            }
                            else if (isTpoPoc)
                            {
                                backColor = pocColor;
                            }
                            else if (HighlightEveryOpen && item.GetSelected())
                            {
                                backColor = defaultAccentColor;
                            }
                            else if (HighlightCloseColorFilter.Enabled && item.GetHighlighted())
                            {
                                backColor = closeHighlightColor;
                            }
                            else if (isSinglePrint)
                            {
                                backColor = singlePrintColor;
                            }
                            else if (isValueArea)
                            {
                                backColor = extendColor;
                            }
                            else
                            {
                                backColor = item.Color;
                            }

                            Rectangle renderArea = new Rectangle(histWidth, posY, drawWidth + 1, rowSize);

                            if (isText)
                            {
                                // In text mode visible blocks show a fixed embedded string, and
                                // the others show their own text, centred in the block cell.
                                string text = item.GetVisible() ? EmbeddedStringLoader.Lookup(1805323209) : item.GetText();
                                renderContext.DrawString(text, renderer, backColor, renderArea, format);
                            }
                            else
                            {
                                if (isHybridImage)
                                {
                                    // Hybrid blocks are also 2 pixels narrower, matching the
                                    // height inset.
                                    renderArea.Width -= 2;
                                }

                                // With SplitPeriods each block is filled on its own; otherwise the
                                // rectangles are accumulated and flushed once per row.
                                if (SplitPeriods)
                                {
                                    renderContext.FillRectangle(backColor, renderArea);
                                }
                                else
                                {
                                    calculationState.AddRectangle(renderContext, backColor, renderArea);
                                }
                            }

                            if (isTpoPoc)
                            {
                                // Label x ends up at the right edge of the last block in the
                                // matching row.
                                labels.labelX = histWidth + drawWidth;
                            }

                            if (isVah)
                            {
                                labels.vahLabelX = histWidth + drawWidth;
                            }

                            if (isVal)
                            {
                                labels.valLabelX = histWidth + drawWidth;
                            }
                        }
                    }

                    if (!isText && !SplitPeriods)
                    {
                        // Flushes this row's accumulated rectangles after its blocks. Text mode
                        // and SplitPeriods never add any, so they skip the flush.
                        calculationState.Flush(renderContext);
                    }
                }
            }

            // Stores the label callback; DrawLabels uses the positions recorded during the pass.
            afterRender = labels.DrawLabels;

            // If no multi-block row came after the last marker was added, that marker is removed
            // again.
            if (!hasOpenPrice && prevClosePrice != null)
            {
                prevClosePrice.SetHighlighted(true);
                prevClosePrice.SetVisible(false);
                levels.Remove(prevClosePrice.GetStats());
                prevClosePrice.SetStats(null);
            }

            // barHeight is set to the clip's right edge.
            barHeight = clipRectangle.X + clipRectangle.Width;

            // Levels 3, 4 and 5 take the x positions gathered for the poc, vah and val labels.
            // This only happens when their level is selected and the matching option shows them.
            if (ShowTPOPoc && GetLevel3().GetSelected())
                GetLevel3().SetProfileVolume(labels.labelX);

            if (ValueAreaVisualMode != MarketProfiliesSettings.ValueAreaVisualModes.Hide && GetLevel4().GetSelected())
            {
                GetLevel4().SetProfileVolume(labels.vahLabelX);
                GetLevel5().SetProfileVolume(labels.valLabelX);
            }

            // Returns the x just past the columns; e.g. clip.X 100 with 10 columns of 20 pixels
            // gives 300. It uses the unforced column count, so a count of zero returns clip.X.
            return SplitPeriods ?
                clipRectangle.X + tpoProfile.GetPocVolume() * drawWidth :
                clipRectangle.X + tpoProfile.GetLevelCount() * drawWidth;
        }

        /// <summary>
        /// Draws the volume histogram for prices between from and to, one bar per cached price
        /// level, in the plain, BidAsk, Delta or DeltaV2 layout. Bars are filled at once in Solid
        /// mode; otherwise they are collected into HistogramRender outlines drawn after the loop.
        /// Value text and filter highlights are queued and drawn last so they sit on top.
        /// </summary>
        private void DrawVolumeProfile(RenderContext drawingContext, Rectangle clipRect, double from, double to, int yOffset)
        {
            var chart = new ChartContext
            {
                owner = this,
                bounds = clipRect,
                renderContext = drawingContext
            };

            // maxLineX caps outline end points at the right edge of the bounds.
            int maxLineX = chart.bounds.X + chart.bounds.Width;
            // Fixed mode follows the LeftToRight option. Otherwise bars grow rightwards when the
            // second anchor lies to the right of the first.
            bool drawToRight = IsFixedMode ? LeftToRight : secondX > firstX;
            int startX = drawToRight ? chart.bounds.X : chart.bounds.X + chart.bounds.Width;
            int fromValue = Convert.ToInt32(from);
            int toValue = Convert.ToInt32(to);

            if (Selected)
            {
                // When the object is selected and WidthFactor is not 100, a vertical line is drawn
                // from firstY to secondY at the edge the bars grow towards.
                if (WidthFactor != 100)
                {
                    int x = drawToRight ? maxLineX : chart.bounds.X;
                    drawingContext.DrawLine(new RenderPen(areaColorBlended), x, firstY - yOffset, x, secondY - yOffset);
                }
            }

            // Row height is at least 1; Solid mode with rows under 3 pixels switches to Border,
            // since filled rows that thin would not separate.
            int rowHeight = GetChartParameters().RowsHeight > 1 ? Convert.ToInt32(GetChartParameters().RowsHeight) : 1;

            var mode = VisualizationMode;

            if (mode == MarketProfiliesSettings.VisualMode.Solid && rowHeight < 3)
            {
                mode = MarketProfiliesSettings.VisualMode.Border;
            }

            // rowWidth holds GetMaxValue; CreateLevel receives it when building a level.
            chart.rowWidth = GetMaxValue();

            // The level cache is rebuilt when the max value, the profile type or the bounds width
            // changes. firstPeriodIndex, customVolume and defaultProfileType hold the values the
            // cache was built for.
            if (chart.rowWidth != customVolume || Type != defaultProfileType || firstPeriodIndex != chart.bounds.Width)
            {
                firstPeriodIndex = chart.bounds.Width;
                candleProfiles.Clear();
                customVolume = chart.rowWidth;
                defaultProfileType = Type;
            }

            // The value-text font is scaled to one pixel less than the row height.
            chart.renderFont = ChartRenderExtensions.ScaleFont(GetChartParameters().Settings.Axisfont, rowHeight - 1, GetChartParameters().DpiY);

            // One outline collector handles plain bars, one each handles the ask and bid sides
            // (the bid side grows the opposite way), and one handles value-area prices.
            HistogramRender hR = new HistogramRender(drawToRight);
            HistogramRender askHistogram = new HistogramRender(drawToRight);
            HistogramRender bidHistogram = new HistogramRender(!drawToRight);
            HistogramRender histogramVA = new HistogramRender(drawToRight);

            List<Rectangle> filtersRects = new List<Rectangle>();

            // The value-area bounds stay -1 unless a value-area visualization is chosen. Then
            // index 0 of valueAreaLevels is the upper price and index 1 the lower.
            int maxYlevelPrice = -1;
            int minYlevelPrice = -1;

            chart.minPrice = Math.Max(fromValue, GetLowestRowPrice() - 1);
            chart.maxPrice = Math.Min(toValue, GetLowestRowPrice() + GetChartParameters().PriceLevelsCount);

            // Deferred value-text draws, run only after every histogram shape.
            List<Action> cA = new List<Action>();

            int startXItem = startX;
            int startPos = 0;
            // The label fields are cleared so they are left null if no row sets them during this
            // render.
            firstProfileLine = null;
            valueAreaHighLabel = null;
            valueAreaLowLabel = null;

            if (Type == ProfileType.Delta)
            {
                // Delta bars grow both ways from the horizontal middle of the bounds.
                startPos = chart.bounds.X + chart.bounds.Width / 2;
                startXItem = startPos;
            }

            if (ValueAreaVisualType != ValueAreaVisualizationTypes.None && ValueAreaVisualType != default(ValueAreaVisualizationTypes))
            {
                maxYlevelPrice = valueAreaLevels[0];
                minYlevelPrice = valueAreaLevels[1];
            }

            // Prices passing chart.IsInRange are visited from lowest to highest.
            foreach (PriceInfo item in profileCandle.AllPrices.Cache.Where(chart.IsInRange).OrderBy(x => x.Price))
            {
                var priceContext = new PriceContext
                {
                    chart = chart,
                    priceInfo = item
                };
                var barState = new BarRenderState
                {
                    context = priceContext
                };
                int pricelevel = item.Price;
                if ((object)item != null)
                {
                    // Cached level for this price, created on first use. It is refreshed from
                    // CreateLevel only when its volume no longer matches the price's volume.
                    var profileItem = candleProfiles.GetOrAdd(pricelevel, priceContext.ResolveLevel);

                    if (profileItem.Volume != item.Vol)
                    {
                        var tempProfileItem = CreateLevel(item, chart.bounds.Width, chart.rowWidth);

                        profileItem.Volume = tempProfileItem.Volume;
                        profileItem.SetDelta(tempProfileItem.GetDelta());
                        profileItem.SetTotalDelta(tempProfileItem.GetTotalDelta());
                        profileItem.SetAskCount(tempProfileItem.GetAskCount());
                        profileItem.SetBidCount(tempProfileItem.GetBidCount());
                        profileItem.Ask = tempProfileItem.Ask;
                        profileItem.Bid = tempProfileItem.Bid;
                    }

                    Color brush = _color;
                    HistogramRender lHr = hR;

                    // True for prices between the two value-area bounds, inclusive.
                    bool isValueAreaPrice = pricelevel <= maxYlevelPrice && pricelevel >= minYlevelPrice;

                    int bottomLeftY = GetChartCoordinates().GetYByPrice(pricelevel, true) + 1 - yOffset;
                    // Outside Solid mode each row is exactly rowHeight tall; in Solid mode it
                    // reaches the next lower price's y, and one pixel is left as a gap.
                    int prevYPrice = mode != MarketProfiliesSettings.VisualMode.Solid
                        ? bottomLeftY + rowHeight
                        : GetChartCoordinates().GetYByPrice(pricelevel - 1, true) + 1 - yOffset;
                    // Bar height is the pixel distance to the row's lower edge minus 1. E.g. a
                    // 10-pixel row outside Solid mode gives a 9-pixel bar; in Solid mode, a next
                    // price 12 pixels away gives 11.
                    int candleTickHeight = Math.Abs(bottomLeftY - prevYPrice) - 1;

                    // Bar widths come straight from the level's bid and ask counts. Delta selects
                    // the side, and total delta drives the gradient shading.
                    int histogramWidth = profileItem.GetBidCount();
                    int histogramWidth2 = profileItem.GetAskCount();
                    decimal deltaWidth = profileItem.GetDelta();
                    decimal cumulativeDelta = profileItem.GetTotalDelta();

                    // DeltaV2 picks both side and colour from the sign of the delta; Delta picks
                    // only the side and keeps the profile colour.
                    if (Type == ProfileType.DeltaV2)
                    {
                        lHr = deltaWidth > 0 ? askHistogram : bidHistogram;
                        brush = deltaWidth > 0 ? askColor2 : bidColor2;
                    }
                    else if (Type == ProfileType.Delta)
                    {
                        lHr = deltaWidth > 0 ? askHistogram : bidHistogram;
                    }

                    Size boundsSize = new Size(Math.Abs(histogramWidth), candleTickHeight);

                    int nextStepX;
                    Rectangle bounds;
                    bool isDelta = Type == ProfileType.Delta;
                    // Delta: a non-negative width grows right from the centre and a negative one
                    // grows left. Text goes in the right part or the left half to match.
                    if (isDelta)
                    {
                        nextStepX = startPos + boundsSize.Width;
                        if (histogramWidth < 0)
                        {
                            nextStepX = startPos - boundsSize.Width;
                        }

                        if (histogramWidth >= 0)
                        {
                            barState.format = DrawingObject.RenderLeftNoWrapFormat;
                            barState.bounds = new Rectangle(startPos, bottomLeftY, chart.bounds.Width,
                                candleTickHeight);
                            bounds = new Rectangle(new Point(startPos, bottomLeftY), boundsSize);
                        }
                        else
                        {
                            histogramWidth = -histogramWidth;
                            barState.format = DrawingObject.RenderRightNoWrapFormat;
                            barState.bounds = new Rectangle(chart.bounds.X, bottomLeftY,
                                chart.bounds.Width / 2, candleTickHeight);
                            bounds = new Rectangle(new Point(startPos - histogramWidth, bottomLeftY), boundsSize);
                        }
                    }
                    else if (Type == ProfileType.DeltaV2)
                    {
                        // DeltaV2 uses the absolute width and grows from startXItem in the drawing
                        // direction; leftward bars start at nextStepX.
                        nextStepX = startXItem + boundsSize.Width * (drawToRight ? 1 : -1);
                        histogramWidth = Math.Abs(histogramWidth);
                        if (drawToRight)
                        {
                            barState.format = DrawingObject.RenderLeftNoWrapFormat;
                            barState.bounds = new Rectangle(startXItem, bottomLeftY, chart.bounds.Width,
                                candleTickHeight);
                            bounds = new Rectangle(new Point(startXItem, bottomLeftY), boundsSize);
                        }
                        else
                        {
                            barState.format = DrawingObject.RenderRightNoWrapFormat;
                            barState.bounds = new Rectangle(chart.bounds.X, bottomLeftY,
                                chart.bounds.Width, candleTickHeight);
                            bounds = new Rectangle(new Point(nextStepX, bottomLeftY), boundsSize);
                        }
                    }
                    else if (drawToRight)
                    {
                        // Plain and BidAsk bars start at startX and grow towards the opposite
                        // edge, with text aligned to that start.
                        barState.format = DrawingObject.RenderLeftNoWrapFormat;
                        barState.bounds = new Rectangle(startX, bottomLeftY, chart.bounds.Width,
                            candleTickHeight);
                        nextStepX = startX + boundsSize.Width;
                        bounds = new Rectangle(new Point(startX, bottomLeftY), boundsSize);
                    }
                    else
                    {
                        barState.format = DrawingObject.RenderRightNoWrapFormat;
                        barState.bounds = new Rectangle(chart.bounds.X, bottomLeftY,
                            chart.bounds.Width, candleTickHeight);
                        nextStepX = startX - histogramWidth;
                        bounds = new Rectangle(new Point(startX - histogramWidth, bottomLeftY), boundsSize);
                    }

                    // A bar reaching past the chart's right-bottom corner is cut to end there.
                    int edgeDelta = bounds.X + bounds.Width;
                    var lastPoint = GetChartCoordinates().RightBottom;
                    if (edgeDelta > lastPoint.X)
                    {
                        lastPoint = GetChartCoordinates().RightBottom;
                        bounds.Width = lastPoint.X - bounds.X;
                    }

                    // The outline end point is capped at maxLineX.
                    int calculatedX = Math.Min(nextStepX, maxLineX);

                    // Value-area prices go to their own outline so they can be drawn in the
                    // value-area colour.
                    if (isValueAreaPrice)
                    {
                        histogramVA.AddPrice(startXItem, calculatedX, prevYPrice, bottomLeftY);
                    }
                    else
                    {
                        lHr.AddPrice(startXItem, calculatedX, prevYPrice, bottomLeftY);
                    }

                    Rectangle t = default(Rectangle);

                    // BidAsk adds a second rectangle t sized from the ask count, starting at the
                    // same x and mirrored in leftward mode, plus a matching outline point on the
                    // bid collector.
                    if (Type == ProfileType.BidAsk)
                    {
                        var bidX = Math.Min(startX + histogramWidth2 * (drawToRight ? 1 : -1), maxLineX);
                        bidHistogram.AddPrice(startXItem, bidX, prevYPrice, bottomLeftY);
                        t = new Rectangle(startXItem - (drawToRight ? 0 : histogramWidth2), bottomLeftY, histogramWidth2, boundsSize.Height);
                    }

                    // The filter highlight applies when delta is at least MinFilter and below
                    // MaxFilter, where a MaxFilter of 0 means no upper bound. E.g. MinFilter 100
                    // with MaxFilter 0 highlights every delta of 100 or more.
                    if (UseFilter && deltaWidth >= MinFilter)
                    {
                        if (deltaWidth < MaxFilter || MaxFilter == 0)
                        {
                            // draw object from obj start position to end of chart area
                            if (FullLine)
                            {
                                // The trimmed width is written back into chart.bounds, so later
                                // rows also use the narrower width.
                                int r = chart.bounds.X + chart.bounds.Width;
                                var topRight = GetChartCoordinates().RightTop;
                                if (r > topRight.X)
                                {
                                    topRight = GetChartCoordinates().RightTop;
                                    chart.bounds.Width = topRight.X - chart.bounds.X;
                                }

                                if (chart.bounds.Width > 0)
                                {
                                    Rectangle filterRect = new Rectangle(chart.bounds.X, bottomLeftY,
                                        chart.bounds.Width, candleTickHeight);
                                    filtersRects.Add(filterRect);
                                }
                            }
                            else
                            {
                                filtersRects.Add(bounds);
                            }
                        }
                    }

                    // Rows with no height are neither filled nor given value text.
                    if (candleTickHeight > 0)
                    {
                        // Solid mode fills rectangles now; other modes rely on the outlines drawn
                        // after the loop.
                        if (mode == MarketProfiliesSettings.VisualMode.Solid)
                        {
                            if (Type == ProfileType.BidAsk)
                            {
                                if (pricelevel <= maxYlevelPrice && pricelevel >= minYlevelPrice)
                                {
                                    drawingContext.FillRectangle(_valueAreaColor, bounds);
                                }
                                else
                                {
                                    // Outside the value area, BidAsk fills bounds in askColor2 and
                                    // t in bidColor2, optionally shaded by total delta.
                                    drawingContext.FillRectangle(Gradient
                                            ? ScaleColor(askColor2, cumulativeDelta)
                                            : askColor2,
                                        bounds);
                                    drawingContext.FillRectangle(Gradient
                                            ? ScaleColor(bidColor2, cumulativeDelta)
                                            : bidColor2,
                                        t);
                                }
                            }
                            else
                            {
                                // Other types use the chosen brush outside the value area, shaded
                                // when Gradient is on, and the value-area colour inside it.
                                var lineColor = pricelevel > maxYlevelPrice || pricelevel < minYlevelPrice
                                    ? (Gradient ? ScaleColor(brush, cumulativeDelta) : brush)
                                    : _valueAreaColor;
                                drawingContext.FillRectangle(lineColor, bounds);
                            }
                        }

                        if (ShowValues && rowHeight > 12)
                        {
                            // Value text needs rows taller than 12 pixels. BidAsk shows bid x ask
                            // in minimized form; the other types show the delta.
                            barState.label = Type == ProfileType.BidAsk
                                ? GetChartCoordinates().TryGetMinimizedVolumeString(profileItem.Bid) + " x " + GetChartCoordinates().TryGetMinimizedVolumeString(profileItem.Ask)
                                : GetChartCoordinates().TryGetMinimizedVolumeString(deltaWidth);

                            Action textAction = barState.Draw;

                            // Rows at the two value-area prices and at the last price also keep a
                            // LevelLabel copy of their text, format and placement in the label
                            // fields.
                            if (pricelevel == valueAreaLevels[0])
                            {
                                var label = new LevelLabel { Color = _textcolor, Font = chart.renderFont };
                                label.SetStringFormat(barState.format);
                                label.Rectangle = barState.bounds;
                                label.Text = barState.label;
                                valueAreaHighLabel = label;
                            }

                            if (pricelevel == valueAreaLevels[1])
                            {
                                var label = new LevelLabel { Color = _textcolor, Font = chart.renderFont };
                                label.SetStringFormat(barState.format);
                                label.Rectangle = barState.bounds;
                                label.Text = barState.label;
                                valueAreaLowLabel = label;
                            }

                            if (pricelevel == lastPriceInfo.Item2.Price)
                            {
                                var label = new LevelLabel { Color = _textcolor, Font = chart.renderFont };
                                label.SetStringFormat(barState.format);
                                label.Rectangle = barState.bounds;
                                label.Text = barState.label;
                                firstProfileLine = label;
                            }

                            // Text is queued rather than drawn, so it lands above the shapes.
                            cA.Add(textAction);
                        }
                    }
                }
            }

            if (mode != MarketProfiliesSettings.VisualMode.Solid)
            {
                // Non-Solid modes draw the collected outlines now, with isFrame true only in
                // Border mode.
                bool isFrame = mode == MarketProfiliesSettings.VisualMode.Border;
                if (Type == ProfileType.DeltaV2)
                {
                    bidHistogram.Draw(drawingContext, bidColor2, isFrame);
                    askHistogram.Draw(drawingContext, askColor2, isFrame);
                }
                else if (Type == ProfileType.Delta)
                {
                    bidHistogram.Draw(drawingContext, _color, isFrame);
                    askHistogram.Draw(drawingContext, _color, isFrame);
                }
                else if (Type == ProfileType.BidAsk)
                {
                    hR.Draw(drawingContext, askColor2, isFrame);
                    bidHistogram.Draw(drawingContext, bidColor2, isFrame);
                }
                else
                {
                    hR.Draw(drawingContext, _color, isFrame);
                }

                if (ValueAreaVisualType != ValueAreaVisualizationTypes.None &&
                    ValueAreaVisualType != default(ValueAreaVisualizationTypes))
                {
                    // The value-area outline is drawn after the other shapes, so it lies over
                    // them.
                    histogramVA.Draw(drawingContext, _valueAreaColor, isFrame);
                }
            }

            // Queued value text runs once all shapes are down.
            foreach (var ac in cA)
            {
                ac();
            }

            // Filter highlights are filled last, over both bars and text.
            var filterBackColor = filteredRectangleColor;
            foreach (var r in filtersRects)
            {
                drawingContext.FillRectangle(filterBackColor, r);
            }
        }

        /// <summary>
        /// Draws a horizontal line per price and a vertical line per bar between the two anchors.
        /// Nothing is drawn unless the grid is on and both bars and rows are wider than 4 pixels.
        /// </summary>
        private void DrawGrid(RenderContext renderContext, Rectangle clipRect, double from, double to, int yOffset, int offsetX)
        {
            bool isBar = GetChartParameters().BarsType == BarsType.Bars;
            int bottomY = clipRect.Y + clipRect.Height;
            int maxX = clipRect.X + clipRect.Width;
            if (ShowGrid)
            {
                if (GetChartParameters().BarsWidth > 4m && GetChartParameters().RowsHeight > 4)
                {
                    RenderPen pen = new RenderPen(GridColor);

                    // Bars-type charts start one price lower. The loop stops at the first line
                    // whose y falls below the clip bottom.
                    for (int price = Convert.ToInt32(from) - (isBar ? 1 : 0); price <= to; price++)
                    {
                        int y = GetChartCoordinates().GetYByPrice(price, isBar, false) - yOffset;
                        if (y > bottomY)
                        {
                            break;
                        }

                        renderContext.DrawLine(pen, clipRect.X, y, maxX, y);
                    }

                    // Vertical lines run from the lower anchor to one past the upper, stopping at
                    // the first x beyond the chart's right edge or the clip's.
                    for (int i = Math.Min(FirstPos, SecondPos); i <= Math.Max(FirstPos, SecondPos) + 1; i++)
                    {
                        int x = GetChartCoordinates().GetXByBar(i, true) - offsetX;
                        if (!(x > GetChartCoordinates().RightBottom.X || x > maxX))
                        {
                            renderContext.DrawLine(pen, x, clipRect.Y, x, bottomY);
                            continue;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Draws the profile's bid, ask and delta totals. In fixed mode they appear as three
        /// coloured boxes across the clip; otherwise they are text placed around the clip according
        /// to CumulativeVauesLocation.
        /// </summary>
        private void DrawCumulativeValues(RenderContext drawingContext, Rectangle clipRect, int offsetX, int rightX, Color textColor)
        {
            if (IsFixedMode)
            {
                if (CumulativeVauesLocation == Location.Hide)
                {
                    return;
                }
                else
                {
                    decimal sumAll = profileCandle.Bid + profileCandle.Ask;
                    // A zero total draws nothing, which also keeps the ratio below from dividing
                    // by zero.
                    if (sumAll != 0)
                    {
                        // Bid and ask boxes share 70% of the width in proportion to volume, with
                        // the bid box at least 1 pixel. E.g. width 200, bid 30, ask 70: maxWid
                        // 140, bidW 1 + round(0.3 × 139) = 43, askW 97, and the delta box gets 200
                        // - 140 - 1 = 59.
                        int maxWid = Convert.ToInt32(clipRect.Width * 0.7);
                        int bidW = 1 + Convert.ToInt32(profileCandle.Bid / sumAll * (maxWid - 1));
                        int bidX = bidW;
                        int askW = maxWid - bidW;

                        int vOffset = 0;
                        // Top placements sit at y 0; bottom ones sit 12 DPI-scaled units above the
                        // chart area's bottom.
                        switch (CumulativeVauesLocation)
                        {
                            case Location.TopLeft:
                            case Location.TopRight:
                                vOffset = 0;
                                break;
                            case Location.BottomLeft:
                            case Location.BottomRight:
                                vOffset = GetChartCoordinates().ChartArea.Y + GetChartCoordinates().ChartArea.Height - Convert.ToInt32(12m * GetChartParameters().DpiY);
                                break;
                        }

                        int textHeight = Convert.ToInt32(15m * GetChartParameters().DpiY);

                        // Skipped when all volume is on the bid side, since the ask box would then
                        // have no width.
                        if (bidX > 0 && askW > 0)
                        {
                            Rectangle bidRect = new Rectangle(new Point(clipRect.X, vOffset), new Size(bidX, textHeight));
                            drawingContext.FillRectangle(bidColor, bidRect);
                            string bidStr = GetChartCoordinates().TryGetMinimizedVolumeString(profileCandle.Bid);
                            drawingContext.DrawString(bidStr, GetChartParameters().TxtFont, cumulativeTextColor, bidRect, GetChartParameters().ClusterSettings.StringRightFormat);

                            Rectangle askRect = new Rectangle(new Point(clipRect.X + bidX, vOffset), new Size(askW, textHeight));
                            drawingContext.FillRectangle(askColor, askRect);

                            string askStr = GetChartCoordinates().TryGetMinimizedVolumeString(profileCandle.Ask);
                            drawingContext.DrawString(askStr, GetChartParameters().TxtFont, cumulativeTextColor, askRect, GetChartParameters().ClusterSettings.StringLeftFormat);

                            // The delta box starts 1 pixel after the ask box and is coloured by
                            // the sign of the delta.
                            Rectangle delRect = new Rectangle(new Point(askRect.X + askRect.Width + 1, vOffset), new Size(clipRect.Width - maxWid - 1, textHeight));
                            drawingContext.FillRectangle(profileCandle.Delta > 0 ? askColor : bidColor, delRect);
                            drawingContext.DrawString(GetValueText(), GetChartParameters().TxtFont, cumulativeTextColor, delRect);
                            return;
                        }
                    }
                }
            }
            else
            {
                // ClearType is used for this text, and AntiAlias is set again at the end.
                drawingContext.SetTextRenderingHint(RenderTextRenderingHint.ClearTypeGridFit);
                int offsetBidAsk = 0;
                // Left-side placements leave 17 pixels for the high/low price text when it is
                // shown.
                int volumeOffset = ShowHighLowPrices ? 17 : 0;

                if (ShowBidAsk)
                {
                    // The C: bid x ask line sits above the clip's top right, and offsetBidAsk
                    // lifts TopRight value text above it.
                    string text = "C:" + GetChartCoordinates().TryGetMinimizedVolumeString(profileCandle.Bid) + " x " + GetChartCoordinates().TryGetMinimizedVolumeString(profileCandle.Ask);

                    Size textSize = drawingContext.MeasureString(text, GetChartParameters().Settings.Axisfont);
                    offsetBidAsk = textSize.Height + 2;
                    drawingContext.DrawString(text, GetChartParameters().Settings.Axisfont, textColor, rightX - textSize.Width - 2, clipRect.Y - textSize.Height - 2);
                }

                if (CumulativeVauesLocation != Location.Hide)
                {
                    string text = GetValueText();
                    Size textSize = drawingContext.MeasureString(text, GetChartParameters().Settings.Axisfont);
                    int x = 0, y = 0;

                    // BottomRight applies neither offset and sits 2 pixels under the clip.
                    switch (CumulativeVauesLocation)
                    {
                        case Location.TopLeft:
                            x = offsetX;
                            y = clipRect.Y - textSize.Height - volumeOffset - 2;
                            break;
                        case Location.TopRight:
                            x = rightX - textSize.Width - 2;
                            y = clipRect.Y - textSize.Height - offsetBidAsk - 2;
                            break;
                        case Location.BottomLeft:
                            x = offsetX;
                            y = clipRect.Y + clipRect.Height + volumeOffset + 2;
                            break;
                        case Location.BottomRight:
                            x = rightX - textSize.Width - 2;
                            y = clipRect.Y + clipRect.Height + 2;
                            break;
                    }

                    drawingContext.DrawString(text, GetChartParameters().Settings.Axisfont, textColor, x, y);
                }

                drawingContext.SetTextRenderingHint(RenderTextRenderingHint.AntiAlias);
            }
        }
    }
    #endregion
}
