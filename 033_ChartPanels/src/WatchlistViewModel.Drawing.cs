/*
 * Paints the visible rows of a watchlist grid onto the chart render context. The background is
 * cleared first, then, while holding syncLock, the rows come either from SortItems over the
 * visible columns or from ItemsSource. Only the range that the scroll offset and viewport allow is
 * drawn. Each drawn row gets a background chosen by its selection, focus and odd or even index,
 * and its y position is recorded in itemIndexMap. Each visible column's cell is then drawn
 * according to the column type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ChartPanels;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.ViewModels;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;
using WatchlistRowData = ChartPanels.WatchlistItemViewModel;

internal sealed partial class WatchlistViewModel : LoggerSourceViewModelBase, IParameterizedViewModel<WatchlistSettings>, IClosableViewModel, IWithPanelTitle, IWithDisplayTitle, ISupportInitialize, IChangeNotifier, IContractHolder, IContentVisibility
{
    #region Overrides

    public void DrawRows(object sender, ChartRenderEventArgs e)
    {
        var rowHeight = CommonSettings.RowHeight;

        var selectionColor = CommonSettings.SelectionColor.To();
        var backColor = CommonSettings.Background.To();
        var altBackColors = CommonSettings.AlternativeBackground.To();
        var foreColor = CommonSettings.Foreground.To();
        var selectionForecolor = CommonSettings.SelectionForegroundColor.To();
        var focusedRowColor = CommonSettings.FocusedRowColor.To();
        var unfocusedColor = CommonSettings.UnfocusedColor.To();
        var upColor = CommonSettings.UpColor.To();
        var nullColor = CommonSettings.NullColor.To();
        var downColor = CommonSettings.DownColor.To();
        var bestAskColor = CommonSettings.BestAskColor.To();
        var bestBidColor = CommonSettings.BestBidColor.To();

        var width = e.GetStartIndex();
        // Text height is capped at the row height so glyphs stay inside a row; with FontSize 14
        // and RowHeight 12 the font is 12 pixels.
        var height = Math.Min(CommonSettings.FontSize, rowHeight);
        var context = e.GetRenderContext();

        context.SetSmoothingMode(RenderSmoothingModes.AntiAlias);
        context.SetTextRenderingHint(RenderTextRenderingHint.AntiAlias);

        var font = new RenderFont(AppFonts.AppFont, (float) height, GraphicsUnit.Pixel);
        var currentY = 0;

        // Clears the whole surface, so space below the last row keeps the plain background.
        context.Clear(backColor);

        lock (syncLock)
        {
            HasChanged = false;

            // When SortItems yields null, the rows are taken from ItemsSource in their existing
            // order.
            IList<WatchlistRowData> sortedContracts = SortItems(e.GetVisibleSeries().OfType<SortableColumnItem>())?.ToArray() ?? (IList<WatchlistRowData>) ItemsSource;

            // Integer division turns the scroll offset into a row index, clamped to the list: an
            // offset of 95 with a row height of 20 gives 4, reduced to 2 if only three items
            // exist. With an empty list the upper clamp gives -1 and the lower clamp brings it
            // back to 0.
            var firstRowIndex = Math.Max(Math.Min((int) (e.VerticalScrollOffset.GetValueOrDefault() / rowHeight), sortedContracts.Count - 1), 0);
            // Adds the number of whole rows in the viewport and clamps to the last item; an empty
            // list yields -1, so the loop below never runs.
            var lastRowIndex = Math.Min(firstRowIndex + e.GetEndIndex() / rowHeight, sortedContracts.Count - 1);

            // Holds only the rows drawn in this pass, each mapped to its pixel y within the
            // surface.
            itemIndexMap.Clear();

            for (var i = firstRowIndex; i <= lastRowIndex; i++)
            {
                var contract = sortedContracts[i];

                var isSelected = ReferenceEquals(contract, SelectedItem);

                var isContractSelected = contract.IsSelected;

                // The current item that is also flagged selected gets the focused color. Other
                // flagged rows use the selection color when the panel has focus and the unfocused
                // color otherwise. Unflagged rows alternate, so row 3 takes the alternative
                // background.
                var rowColor = isContractSelected && isSelected
                    ? focusedRowColor
                    : isContractSelected
                        ? IsFocused ? selectionColor : unfocusedColor
                        : i % 2 != 0
                            ? altBackColors
                            : backColor;

                var forecolor = contract.IsSelected ? selectionForecolor : foreColor;

                context.FillRectangle(rowColor, new Rectangle(0, currentY, width, rowHeight));

                // Outlines the current item, inset by one pixel at the top and bottom so the
                // border stays inside its row.
                if (isSelected)
                {
                    context.DrawRectangle(new RenderPen(focusedRowColor), new Rectangle(0, currentY + 1, width, rowHeight - 2));
                }

                itemIndexMap.Add(contract, currentY);
                foreach (var column in e.GetVisibleSeries().OfType<SortableColumnItem>())
                {
                    switch (column.Type)
                    {
                        case InstrumentColumn.Code:
                            context.DrawString(contract.Code, font, forecolor, column.GetBounds(currentY, rowHeight, 3), defaultStringFormat);
                            break;
                        case InstrumentColumn.Name:
                            context.DrawString(contract.Name, font, forecolor, column.GetBounds(currentY, rowHeight, 3), defaultStringFormat);
                            break;
                        case InstrumentColumn.Exchange:
                            context.DrawString(contract.Exchange, font, forecolor, column.GetBounds(currentY, rowHeight, 3), defaultStringFormat);
                            break;
                        case InstrumentColumn.LastPrice:
                            // Last price goes through DrawDeltaIndicator, which receives the up,
                            // down and null colors.
                            DrawDeltaIndicator(context, contract.LastPrice, font, column.GetBounds(currentY, rowHeight, 3), forecolor, upColor, downColor, nullColor);
                            break;
                        case InstrumentColumn.LastPriceVolume:
                            // Volumes are drawn with farTextFormat, in the null color when no
                            // value is present.
                            context.DrawString(contract.LastPriceVolume.GetDisplayText(), font, contract.LastPriceVolume.Value.HasValue ? forecolor : nullColor, column.GetBounds(currentY, rowHeight, 3), farTextFormat);
                            break;
                        case InstrumentColumn.BestBidVolume:
                            context.DrawString(contract.BestBidVolume.GetDisplayText(), font, contract.BestBidVolume.Value.HasValue ? forecolor : nullColor, column.GetBounds(currentY, rowHeight, 3), farTextFormat);
                            break;
                        case InstrumentColumn.BestAskVolume:
                            context.DrawString(contract.BestAskVolume.GetDisplayText(), font, contract.BestAskVolume.Value.HasValue ? forecolor : nullColor, column.GetBounds(currentY, rowHeight, 3), farTextFormat);
                            break;
                        case InstrumentColumn.BestBid:

                            // Bid and ask cells get bounds with zero padding, and 3 is passed
                            // separately, along with the row's selection flag.
                            DrawValueCell(context, contract.BestBid, font, column.GetBounds(currentY, rowHeight, 0), 3, contract.IsSelected, forecolor, bestBidColor, nullColor);

                            break;
                        case InstrumentColumn.BestAsk:

                            DrawValueCell(context, contract.BestAsk, font, column.GetBounds(currentY, rowHeight, 0), 3, contract.IsSelected, forecolor, bestAskColor, nullColor);

                            break;
                    }
                }

                // Rows are laid out from y 0 regardless of scroll offset, so the first visible row
                // always sits at the top.
                currentY += rowHeight;
            }
        }
    }

    #endregion
}
