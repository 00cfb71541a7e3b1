/*
 * Renders one cell per price level of a depth-of-market ladder, showing bid or ask size with
 * optional background highlights, a filter overlay and a volume histogram. It also turns clicks on
 * those cells into new orders or cancellations through Dombox. Draw looks up the row for a price
 * on the bid side first and the ask side second. When the cursor position stored by MouseMove
 * falls inside the cell, Draw records that cell's price, rectangle and side. MouseClick acts only
 * on that recorded state, so a click applies to the cell found by the most recent Draw after the
 * cursor moved.
 */
namespace SyveFen.TradingModule.Columns;

using OBVENO.DataFeedsCore;

using Newtonsoft.Json;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;


using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using BRARIVIA.Attributes;
using Color = System.Drawing.Color;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using OBVENO.Types;
using System.Xml.Serialization;
using System.Windows;
using Brushes = System.Windows.Media.Brushes;

public class BothLimits : BaseColumn
{
    private bool _showbestPrice;
    private bool _righttoleft = true;
    private bool _showHistogram = true;
    private decimal _filter;
    /// <summary>
    /// Cursor position from the last MouseMove, compared by Draw against each cell rectangle; it
    /// holds the default point until the cursor first moves.
    /// </summary>
    private Point _lastMousePosition;
    private Mode _visualMode = Mode.Volume;
    /// <summary>
    /// Price, rectangle and side of the hovered cell are written by Draw and read by MouseClick.
    /// Draw only writes them on a hit, so they keep their last values when the cursor leaves every
    /// cell.
    /// </summary>
    private decimal _openOrderPrice;
    private Rectangle _openOrderRectangle;
    private bool _isAsk;

    /// <summary>
    /// Colours are kept as System.Drawing values for the renderer, and the public properties below
    /// convert them to and from WPF colours on every get and set.
    /// </summary>
    private System.Drawing.Color _bestAskPriceColor = System.Drawing.Color.FromArgb(254, 99, 71);
    private System.Drawing.Color _bestBidPriceColor = System.Drawing.Color.FromArgb(0, 190, 254);
    private System.Drawing.Color _selectionColor = System.Drawing.Color.FromArgb(238, 232, 170);
    private System.Drawing.Color _filterColor = System.Drawing.Color.DarkGray;
    private System.Drawing.Color _asksBackground = System.Drawing.Color.FromArgb(255, 254, 159, 161);
    private System.Drawing.Color _bidsBackground = System.Drawing.Color.FromArgb(255, 134, 205, 234);

    private System.Drawing.Color _histogramBidColor = System.Drawing.Color.FromArgb(100, 148, 236);
    private System.Drawing.Color _histogramAskColor = System.Drawing.Color.FromArgb(219, 20, 60);

    public BothLimits()
    {
    }


    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.SelectedRowColor), GroupName = nameof(BRARIVIA.Localization.Strings.CommonSettings), Order = 130)]
    public System.Windows.Media.Color SelectionColor
    {
        get => _selectionColor.To();
        set
        {
            _selectionColor = value.To();
            OnPropertyChanged(nameof(SelectionColor));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Mode), GroupName = nameof(BRARIVIA.Localization.Strings.CommonSettings), Order = 10)]
    public Mode VisualMode
    {
        get => _visualMode;
        set
        {
            _visualMode = value;
            // SetVisualName is called before the change notification; Filter, ShowHistogram and
            // RightToLeft setters follow the same order.
            SetVisualName();
            OnPropertyChanged(nameof(VisualMode));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.BidsBackGround), GroupName = nameof(BRARIVIA.Localization.Strings.CommonSettings), Order = 130)]
    public System.Windows.Media.Color BidsBackground
    {
        get => _bidsBackground.To();
        set
        {
            _bidsBackground = value.To();
            OnPropertyChanged(nameof(BidsBackground));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.AsksBackGround), GroupName = nameof(BRARIVIA.Localization.Strings.CommonSettings), Order = 130)]
    public System.Windows.Media.Color AsksBackground
    {
        get => _asksBackground.To();
        set
        {
            _asksBackground = value.To();
            OnPropertyChanged(nameof(AsksBackground));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Show), GroupName = nameof(BRARIVIA.Localization.Strings.BestPrice), Order = 10)]
    public bool BestPriceMode
    {
        get => _showbestPrice;
        set
        {
            _showbestPrice = value;
            OnPropertyChanged(nameof(BestPriceMode));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.BestAsk), GroupName = nameof(BRARIVIA.Localization.Strings.BestPrice), Order = 20)]
    public System.Windows.Media.Color BestAskPriceColor
    {
        get => _bestAskPriceColor.To();
        set
        {
            _bestAskPriceColor = value.To();
            OnPropertyChanged(nameof(BestAskPriceColor));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.BestBid), GroupName = nameof(BRARIVIA.Localization.Strings.BestPrice), Order = 20)]
    public System.Windows.Media.Color BestBidPriceColor
    {
        get => _bestBidPriceColor.To();
        set
        {
            _bestBidPriceColor = value.To();
            OnPropertyChanged(nameof(BestBidPriceColor));
        }
    }

    /// <summary>
    /// Zero turns the filter off. Otherwise Draw overlays FilterColor on unselected rows whose
    /// value is strictly greater than this. That value is the orders count in OrdersCount mode and
    /// the total volume in the other two modes, including AvgVolume.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Filter), GroupName = nameof(BRARIVIA.Localization.Strings.Filter), Order = 3)]
    public decimal Filter
    {
        get => _filter;
        set
        {
            _filter = value;
            SetVisualName();
            OnPropertyChanged(nameof(Filter));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Color), GroupName = nameof(BRARIVIA.Localization.Strings.Filter), Order = 4)]
    public System.Windows.Media.Color FilterColor
    {
        get => _filterColor.To();
        set
        {
            _filterColor = value.To();
            OnPropertyChanged(nameof(FilterColor));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Show), GroupName = nameof(BRARIVIA.Localization.Strings.Histogram), Order = 10)]
    public bool ShowHistogram
    {
        get => _showHistogram;
        set
        {
            _showHistogram = value;
            SetVisualName();
            OnPropertyChanged(nameof(ShowHistogram));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Bid), GroupName = nameof(BRARIVIA.Localization.Strings.Histogram), Order = 20)]
    public System.Windows.Media.Color HistogramBidColor
    {
        get => _histogramBidColor.To();
        set
        {
            _histogramBidColor = value.To();
            OnPropertyChanged(nameof(HistogramBidColor));
        }
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Ask), GroupName = nameof(BRARIVIA.Localization.Strings.Histogram), Order = 20)]
    public System.Windows.Media.Color HistogramAskColor
    {
        get => _histogramAskColor.To();
        set
        {
            _histogramAskColor = value.To();
            OnPropertyChanged(nameof(HistogramAskColor));
        }
    }

    /// <summary>
    /// When true, the histogram bar grows leftward from the cell's right edge; when false, it grows
    /// rightward from the left edge.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.RightToLeft), GroupName = nameof(BRARIVIA.Localization.Strings.Histogram), Order = 30)]
    public bool RightToLeft
    {
        get => _righttoleft;
        set
        {
            _righttoleft = value;
            SetVisualName();
            OnPropertyChanged(nameof(RightToLeft));
        }
    }

    /// <summary>
    /// Paints layers in a fixed order so later ones cover earlier ones: background, filter overlay,
    /// histogram, then the centred text. As a side effect, it records the hovered cell for
    /// MouseClick.
    /// </summary>
    public override void Draw(RenderContext g, decimal price, int x, int y, int width)
    {
        // The false/true argument selects the side, and bids are tried first, so a price that has
        // a bid row is always drawn as a bid. If neither side has a row, isAsk still ends up true
        // while the cell keeps ColumnBrush and gets no text.
        var row = Dombox.GetRowByPrice(price, false);
        bool isAsk = false;
        var bHistogramColor = _histogramBidColor;
        if (row == null)
        {
            isAsk = true;
            row = Dombox.GetRowByPrice(price, true);
            bHistogramColor = _histogramAskColor;
        }

        // The fill stops one pixel short of the given width and row height.
        var rect = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);

        var backGroundColor = ColumnBrush;
        if (row != null)
        {
            backGroundColor = isAsk ? _asksBackground : _bidsBackground;
        }

        if (_showbestPrice)
        {
            // BestBid.price and BestAsk.price are counted in ticks, so they are scaled by TickSize
            // before comparing. For example, a price of 400 with TickSize 0.25 matches the cell at
            // 100.00.
            if (!isAsk && Dombox.BestBid != null && price == Dombox.BestBid.price * Dombox.TickSize)
            {
                backGroundColor = _bestBidPriceColor;
            }
            else if (isAsk && Dombox.BestAsk != null && price == Dombox.BestAsk.price * Dombox.TickSize)
            {
                backGroundColor = _bestAskPriceColor;
            }
        }

        var drawHistogram = true;
        var isSelected = false;
        // The hovered cell takes the selection colour and suppresses both the histogram and the
        // filter overlay. Its price, rectangle and side become the target of the next click.
        if (rect.IsPointInRectangle(_lastMousePosition))
        {
            isSelected = true;
            _openOrderPrice = price;
            _openOrderRectangle = rect;
            backGroundColor = _selectionColor;
            drawHistogram = false;
            _isAsk = isAsk;
        }

        g.FillRectangle(backGroundColor, rect);
        if (row != null)
        {
            decimal value = row.Volume;

            if (VisualMode == Mode.OrdersCount)
            {
                value = row.OrdersCount;
            }

            if (!isSelected && Filter != 0 && value > Filter)
            {
                g.FillRectangle(_filterColor, rect);
            }

            // One shared maximum scales both sides, so bid and ask bars are comparable. A zero
            // maximum skips the histogram and avoids dividing by zero.
            var maxValue = Math.Max(Dombox.MaxAskVolume, Dombox.MaxBidVolume);
            if (maxValue != 0 && drawHistogram && ShowHistogram)
            {
                // Bar length always follows volume, whatever the mode. For example, width 101,
                // volume 50 and maximum 200 give (100 * 50 / 200) = 25 pixels.
                var vward = (int)((width - 1) * row.Volume / maxValue);

                Rectangle rctvolume;

                if (_righttoleft)
                    rctvolume = new Rectangle(x + width - 1 - vward, y, vward, Dombox.ActualRowHeight - 1);
                else
                    rctvolume = new Rectangle(x, y, vward, Dombox.ActualRowHeight - 1);

                g.FillRectangle(bHistogramColor, rctvolume);
            }

            var volume = Dombox.GetVolumeString(row.Volume);
            if (VisualMode == Mode.OrdersCount)
            {
                volume = row.OrdersCount.ToString(CultureInfo.InvariantCulture);
            }

            // With no orders, AvgVolume falls back to the total-volume text set above instead of
            // dividing by zero.
            if (VisualMode == Mode.AvgVolume && row.OrdersCount != 0)
            {
                volume = Dombox.GetVolumeString(row.Volume / row.OrdersCount);
            }

            var textColor = TextBrush;
            g.DrawString(volume, RenderFont, textColor, rect, System.Windows.Media.Imaging.ColorHelper.StringCenterFormat);
        }
    }

    /// <summary>
    /// Assigns each property to itself so that its setter runs again. For the setters shown here,
    /// that converts the colour again and raises a property-changed notification.
    /// </summary>
    public override void SettingsChanged()
    {
        HeaderColor = HeaderColor;
        HeaderFontColor = HeaderFontColor;
        FontColor = FontColor;
        ColumnColor = ColumnColor;
        SelectionColor = SelectionColor;
        HistogramBidColor = HistogramBidColor;
        FilterColor = FilterColor;
    }

    /// <summary>
    /// Only stores the position; the highlight and click target are updated on the next Draw.
    /// </summary>
    public override void MouseMove(Point point) => _lastMousePosition = point;

    /// <summary>
    /// In simple order entry, a left click opens an order and a right click cancels same-side
    /// orders at the price; other buttons do nothing. Otherwise, any button opens an order, and a
    /// right click makes it a Stop.
    /// </summary>
    public override void MouseClick(Point point, RenderControlMouseEventArgs mouseButtonEventArgs)
    {
        // Only the rectangle recorded by the last Draw that found the cursor reacts.
        if (_openOrderRectangle.IsPointInRectangle(point))
        {
            // Stays default(OrderTypes) unless a branch below chooses Market or Stop.
            OrderTypes orderTypes = default;
            if (Dombox.SimpleOrderEntry)
            {
                if (mouseButtonEventArgs.ChangedButton == RenderControlMouseButtons.Left)
                {
                    if (_isAsk is false)
                    {
                        if (Dombox.BestBid is null)
                            return;
                        // With TickSize 0.25 and a best bid at tick 400 (100.00), a click at
                        // 100.25 gives Market, 100.50 or higher gives Stop, and 100.00 or lower
                        // keeps the default type. Without a best bid, nothing is sent.
                        if (_openOrderPrice == (Dombox.BestBid.price + 1) * Dombox.TickSize)
                            orderTypes = OrderTypes.Market;
                        else if (_openOrderPrice > Dombox.BestBid.price * Dombox.TickSize)
                            orderTypes = OrderTypes.Stop;
                    }
                    else
                    {
                        if (Dombox.BestAsk is null)
                            return;
                        // Mirror of the bid case: one tick below the best ask gives Market,
                        // anything lower gives Stop, and the best ask or higher keeps the default.
                        // Without a best ask, nothing is sent.
                        if (_openOrderPrice == (Dombox.BestAsk.price - 1) * Dombox.TickSize)
                            orderTypes = OrderTypes.Market;
                        else if (_openOrderPrice < Dombox.BestAsk.price * Dombox.TickSize)
                            orderTypes = OrderTypes.Stop;
                    }
                }
                else if (mouseButtonEventArgs.ChangedButton == RenderControlMouseButtons.Right)
                {
                    // Picks orders at the clicked price whose direction matches the clicked side:
                    // Buy for a bid cell, Sell for an ask cell.
                    var orders = Dombox.GetOrdersBytPrice(_openOrderPrice).Where(t =>
                    {
                        if (_isAsk is false && t.Direction == OrderDirections.Buy)
                            return true;
                        if (_isAsk && t.Direction == OrderDirections.Sell)
                            return true;
                        return false;
                    })
                        .ToList();
                    // Handled is set only when something was cancelled; either way no new order is
                    // opened.
                    if (orders.Count != 0)
                    {
                        Dombox.CancelOrders(orders);
                        mouseButtonEventArgs.Handled = true;
                    }
                    return;
                }
                else
                    return;
            }
            else
            {
                // Outside simple order entry, a right click sends a Stop and marks the event
                // handled, while other buttons keep the default type and leave Handled unchanged.
                if (mouseButtonEventArgs.ChangedButton == RenderControlMouseButtons.Right)
                {
                    orderTypes = OrderTypes.Stop;
                    mouseButtonEventArgs.Handled = true;
                }
            }

            // A market order is sent with price zero. The field is overwritten again the next time
            // Draw finds the cursor in a cell.
            if(orderTypes == OrderTypes.Market)
            {
                _openOrderPrice = 0;
            }

            // An ask cell produces a Sell and a bid cell a Buy, using the side recorded by Draw.
            Dombox.OpenNewOrder(_isAsk ? OrderDirections.Sell : OrderDirections.Buy, orderTypes, _openOrderPrice);
        }
    }
    public override string ToString() => BRARIVIA.Localization.Language.t(nameof(BRARIVIA.Localization.Strings.BothLimits));

    /// <summary>
    /// Numbering starts at 1, so no member has the value zero; _visualMode starts at Volume.
    /// </summary>
    public enum Mode
    {
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Volume))]
        Volume = 1,

        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.OrdersCount))]
        OrdersCount = 2,

        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.AvgVolume))]
        AvgVolume = 3
    }
}
