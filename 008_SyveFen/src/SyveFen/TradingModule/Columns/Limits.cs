/*
 * Draws one side of a market-depth ladder, bid or offer, and turns clicks on it into orders. Each
 * price row shows volume, order count or average volume, with an optional histogram bar and
 * highlighting for the best price and the filter. The header can show cumulative size, and a
 * button sends market orders. MouseMove only stores the cursor position; the next Draw and
 * DrawButton pass compares it with each rectangle, and the hovered row saves its price and
 * rectangle for MouseClick. Color setters keep each color field and its paired brush field in
 * step, and SettingsChanged reruns them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Globalization;
using System.Linq;

using OBVENO.DataFeedsCore;
using OBVENO.Types;

using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Settings;
using BRARIVIA.Rendering.Tools;

using MouseButtons = System.Windows.Forms.MouseButtons;
using Point = System.Windows.Point;

namespace SyveFen.TradingModule.Columns;

public class Limits : BaseColumn
{
    #region Fields

    private FontSetting _buttonFont;

    /// <summary>
    /// ButtonFont's setter passes this field by reference to SetFont, together with a change
    /// handler that rewrites it.
    /// </summary>
    private RenderFont _buttonTop = new RenderFont("MS Reference Sans Serif", 8f, FontStyle.Bold, GraphicsUnit.Point, 204);

    private bool _righttoleft = true;

    private bool _showHistogram = true;

    /// <summary>
    /// Mode starts at 1, so an unset value of 0 matches no named mode, and Draw then shows plain
    /// volume as in Volume mode.
    /// </summary>
    private Mode _visualMode = Mode.Volume;

    private Color _bestpricebrush = Color.DarkGray;

    private Color _bestPriceColor = Color.DarkGray;

    private Side _side;

    /// <summary>
    /// This brush, like _mouseOverButtonBrush and _histogramBrush, gets a value only from its color
    /// property's setter. It stays the default Color until that setter or SettingsChanged runs.
    /// </summary>
    private Color _buttonBrush;

    private Color _mouseOverButtonBrush;

    private Color _unvailableBrush = Color.Gray;

    private Color _unvailableRowsColor = Color.Gray;

    private Color _selectionColor = Color.FromArgb(0xEE, 0xE8, 0xAA);

    private bool _showbestPrice;

    private bool _showUnvailableRows;

    private bool _showCumulativeValues;

    private decimal _filter;

    private Color _filterbrush = Color.DarkGray;

    private Color _filterColor = Color.DarkGray;

    private Color _buttonColor = Color.FromArgb(0xE3, 0xE3, 0xE3);

    private string _buttontext = string.Empty;

    private Color _buttonfontColor = Color.Black;

    private Color _buttonTextBrush = Color.Black;

    /// <summary>
    /// Price of the row that was under the cursor at the last Draw. MouseClick uses it for limit
    /// and stop orders and for finding orders to cancel.
    /// </summary>
    private decimal _openOrderPrice;

    /// <summary>
    /// These three rectangles are captured while drawing and used for hit-testing in MouseClick.
    /// Before the first draw they are empty.
    /// </summary>
    private Rectangle _button;

    private Rectangle _openOrderRectangle;

    private Rectangle _header;

    /// <summary>
    /// Cursor position from MouseMove; it is compared with the row and button rectangles only when
    /// they are next drawn.
    /// </summary>
    private Point _lastMousePosition;

    private Color _histogramBrush;

    private Color _histogramColor = Color.Crimson;

    #endregion

    #region Properties

    [Display(ResourceType = typeof(Strings), Name = "Show", GroupName = "BestPrice", Order = 10)]
    public bool BestPriceMode
    {
        get => _showbestPrice;
        set
        {
            _showbestPrice = value;
            OnPropertyChanged("BestPriceMode");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "BestPrice", Order = 20)]
    public System.Windows.Media.Color BestPriceColor
    {
        // Getters and setters convert between the WPF color and the stored System.Drawing color
        // with To(). Setters also copy the value into the matching brush field.
        get => _bestPriceColor.To();
        set
        {
            _bestPriceColor = value.To();
            _bestpricebrush = _bestPriceColor;
            OnPropertyChanged("BestPriceColor");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "TextTxt", GroupName = "Button", Order = 10)]
    public string ButtonText
    {
        get => _buttontext;
        set
        {
            _buttontext = value;
            OnPropertyChanged("ButtonText");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Button", Order = 20)]
    public System.Windows.Media.Color ButtonColor
    {
        get => _buttonColor.To();
        set
        {
            _buttonColor = value.To();
            _buttonBrush = _buttonColor;
            OnPropertyChanged("ButtonColor");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "Font", GroupName = "Button", Order = 30)]
    public FontSetting ButtonFont
    {
        get => _buttonFont;
        // The lambda passes _buttonTop by reference, so a later change to the font setting
        // rewrites the render font used by DrawButton.
        set => SetFont(ref _buttonFont, value, ref _buttonTop, (sender, e) => FontOnChanged(sender, e, ref _buttonTop), "ButtonFont");
    }

    [Display(ResourceType = typeof(Strings), Name = "FontColor", GroupName = "Button", Order = 40)]
    public System.Windows.Media.Color ButtonFontColor
    {
        get => _buttonfontColor.To();
        set
        {
            _buttonfontColor = value.To();
            _buttonTextBrush = _buttonfontColor;
            OnPropertyChanged("ButtonFontColor");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "UnvailableRowFontColor", GroupName = "CommonSettings", Order = 110)]
    public System.Windows.Media.Color UnvailableRowFontColor
    {
        get => _unvailableRowsColor.To();
        set
        {
            _unvailableRowsColor = value.To();
            _unvailableBrush = _unvailableRowsColor;
            OnPropertyChanged("UnvailableRowFontColor");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "ShowUnvailableRows", GroupName = "CommonSettings", Order = 110)]
    public bool ShowUnvailableRows
    {
        get => _showUnvailableRows;
        set
        {
            _showUnvailableRows = value;
            OnPropertyChanged("ShowUnvailableRows");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "SelectedRowColor", GroupName = "CommonSettings", Order = 130)]
    public System.Windows.Media.Color SelectionColor
    {
        get => _selectionColor.To();
        set
        {
            _selectionColor = value.To();
            _mouseOverButtonBrush = _selectionColor;
            OnPropertyChanged("SelectionColor");
        }
    }

    /// <summary>
    /// Hidden from the property grid. The setting decides whether rows are looked up on the offer
    /// side, whether clicks buy or sell, and which cumulative total the header shows.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public Side Side
    {
        get => _side;
        set
        {
            _side = value;
            SetVisualName();
            OnPropertyChanged("Side");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "Mode", GroupName = "CommonSettings", Order = 10)]
    public Mode VisualMode
    {
        get => _visualMode;
        set
        {
            _visualMode = value;
            SetVisualName();
            OnPropertyChanged("VisualMode");
        }
    }

    /// <summary>
    /// Zero turns filtering off. Otherwise a row whose value is strictly greater than this gets the
    /// filter color. In AvgVolume mode the compared value is still the row's total volume, not the
    /// average.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = "Filter", GroupName = "Filter", Order = 3)]
    public decimal Filter
    {
        get => _filter;
        set
        {
            _filter = value;
            SetVisualName();
            OnPropertyChanged("Filter");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Filter", Order = 4)]
    public System.Windows.Media.Color FilterColor
    {
        get => _filterColor.To();
        set
        {
            _filterColor = value.To();
            _filterbrush = _filterColor;
            OnPropertyChanged("FilterColor");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "Show", GroupName = "Histogram", Order = 10)]
    public bool ShowHistogram
    {
        get => _showHistogram;
        set
        {
            _showHistogram = value;
            SetVisualName();
            OnPropertyChanged("ShowHistogram");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "Color", GroupName = "Histogram", Order = 20)]
    public System.Windows.Media.Color HistogramColor
    {
        get => _histogramColor.To();
        set
        {
            _histogramColor = value.To();
            _histogramBrush = _histogramColor;
            OnPropertyChanged("HistogramColor");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "RightToLeft", GroupName = "Histogram", Order = 30)]
    public bool RightToLeft
    {
        get => _righttoleft;
        set
        {
            _righttoleft = value;
            SetVisualName();
            OnPropertyChanged("RightToLeft");
        }
    }

    [Display(ResourceType = typeof(Strings), Name = "ShowCumulativeValues", GroupName = "Header", Order = 115)]
    public bool ShowCumulativeValues
    {
        get => _showCumulativeValues;
        set
        {
            _showCumulativeValues = value;
            OnPropertyChanged("ShowCumulativeValues");
        }
    }

    #endregion

    public enum Mode
    {
        [Display(ResourceType = typeof(Strings), Name = "Volume")]
        Volume = 1,

        [Display(ResourceType = typeof(Strings), Name = "OrdersCount")]
        OrdersCount,

        [Display(ResourceType = typeof(Strings), Name = "AvgVolume")]
        AvgVolume
    }

    #region Constructor

    /// <summary>
    /// Sets the font through the property so the SetFont path runs and _buttonTop follows the
    /// setting.
    /// </summary>
    public Limits()
    {
        ButtonFont = new FontSetting("MS Reference Sans Serif", 8)
        {
            Bold = true
        };
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Saves the header rectangle so MouseClick can ignore clicks on it. With ShowCumulativeValues
    /// on, the caption is replaced by the cumulative bid or ask total for this side.
    /// </summary>
    public override void DrawHeader(RenderContext g, int x, int y, int width)
    {
        // Subtracting one from width and row height leaves a one-pixel gap between neighboring
        // cells.
        var w = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);
        _header = w;

        var text = Headertext;
        if (ShowCumulativeValues)
        {
            text = Side == Side.Bid ? Dombox.CumulativeBids.ToString() : Dombox.CumulativeAsks.ToString();
        }

        g.FillRectangle(TopBrush, w);
        g.DrawString(text, FontTop, HeaderTextBrush, w, ColorHelper.StringCenterFormat);
    }

    /// <summary>
    /// Draws one price row. It layers the background, filter fill, histogram and text, and records
    /// the hovered row for MouseClick.
    /// </summary>
    public override void Draw(RenderContext g, decimal price, int x, int y, int width)
    {
        var rectangle = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);

        var backcolor = ColumnBrush;
        if (_showbestPrice)
        {
            // BestBid.price is multiplied by TickSize to compare it with the row price. For
            // example, 4012 times 0.25 gives 1003.00, which matches the 1003.00 row.
            if (Side == Side.Bid && Dombox.BestBid != null && price == Dombox.BestBid.price * Dombox.TickSize)
            {
                backcolor = _bestpricebrush;
            }
            else if (Side == Side.Offer && Dombox.BestAsk != null && price == Dombox.BestAsk.price * Dombox.TickSize)
            {
                backcolor = _bestpricebrush;
            }
        }

        var drawHisto = true;
        var isselect = false;
        // The hovered row takes the selection color. It also skips its histogram and filter fill,
        // and saves its price and rectangle as the click target.
        if (rectangle.IsPointInRectangle(_lastMousePosition))
        {
            isselect = true;
            _openOrderPrice = price;
            _openOrderRectangle = rectangle;
            backcolor = _mouseOverButtonBrush;
            drawHisto = false;
        }

        g.FillRectangle(backcolor, rectangle);

        var isNotAvaliable = false;
        var row = Dombox.GetRowByPrice(price, Side == Side.Offer);
        // Unavailable rows are looked up only when no regular row exists and the option is on.
        // Such rows get no histogram and use the unavailable text color.
        if (row == null && _showUnvailableRows)
        {
            isNotAvaliable = true;
            row = Dombox.GetUnvailableRowByPrice(price, Side == Side.Offer);
        }

        if (row != null)
        {
            var volumeModevalue = row.Volume;
            if (VisualMode == Mode.OrdersCount)
            {
                volumeModevalue = row.OrdersCount;
            }

            if (!isselect && Filter != 0 && volumeModevalue > Filter)
            {
                g.FillRectangle(_filterbrush, rectangle);
            }

            // Bars are scaled to the larger of both sides' maximum volume, so bid and ask bars are
            // comparable. A zero maximum skips the bar and avoids dividing by zero.
            var max = Math.Max(Dombox.MaxAskVolume, Dombox.MaxBidVolume);

            if (max != 0 && drawHisto && ShowHistogram && !isNotAvaliable)
            {
                // Bar length is always based on volume, whatever the mode, and is cast to int. For
                // example, width 101, volume 250 and max 1000 give 100 × 250 / 1000 = 25 pixels.
                var vol = (int)((width - 1) * row.Volume / max);
                Rectangle r;

                if (_righttoleft)
                {
                    // Right-to-left anchors the bar at the cell's right edge and grows it
                    // leftward.
                    r = new Rectangle(x + width - 1 - vol, y, vol, Dombox.ActualRowHeight - 1);
                }
                else
                {
                    r = new Rectangle(x, y, vol, Dombox.ActualRowHeight - 1);
                }

                g.FillRectangle(_histogramBrush, r);
            }

            var txt = Dombox.GetVolumeString(row.Volume);
            if (VisualMode == Mode.OrdersCount)
            {
                txt = row.OrdersCount.ToString(CultureInfo.InvariantCulture);
            }

            // With zero orders the average can't be computed, so the text stays as the total
            // volume.
            if (VisualMode == Mode.AvgVolume && row.OrdersCount != 0)
            {
                txt = Dombox.GetVolumeString(row.Volume / row.OrdersCount);
            }

            var text = TextBrush;

            if (isNotAvaliable)
            {
                text = _unvailableBrush;
            }

            g.DrawString(txt, RenderFont, text, rectangle, ColorHelper.StringCenterFormat);
        }
    }

    /// <summary>
    /// Saves the button rectangle for MouseClick and swaps in the selection color while the cursor
    /// is over it.
    /// </summary>
    public override void DrawButton(RenderContext g, int x, int y, int height, int width)
    {
        _button = new Rectangle(x, y, width - 1, height);

        var col = _buttonBrush;
        if (_button.IsPointInRectangle(_lastMousePosition))
        {
            col = _mouseOverButtonBrush;
        }

        g.FillRectangle(col, _button);
        g.DrawString(_buttontext, _buttonTop, _buttonTextBrush, _button, ColorHelper.StringCenterFormat);
    }

    /// <summary>
    /// Assigns each property to itself so the setters run again. For the color properties shown
    /// here, that rebuilds each brush field from its stored color, after which the brushes are no
    /// longer default.
    /// </summary>
    public override void SettingsChanged()
    {
        ButtonFont = ButtonFont;
        HeaderColor = HeaderColor;
        HeaderFontColor = HeaderFontColor;
        ButtonColor = ButtonColor;
        FontColor = FontColor;
        ColumnColor = ColumnColor;
        SelectionColor = SelectionColor;

        HistogramColor = HistogramColor;
        FilterColor = FilterColor;
    }

    public override void MouseMove(Point point)
    {
        _lastMousePosition = point;
    }

    /// <summary>
    /// Checks run in order: header clicks are ignored, then the button, then the row under the
    /// cursor at the last draw. Only the first match acts.
    /// </summary>
    public override void MouseClick(Point point, RenderControlMouseEventArgs mouseButtonEventArgs)
    {
        if (_header.IsPointInRectangle(point))
        {
            return;
        }

        if (_button.IsPointInRectangle(point))
        {
            // Market order from the button, buying on the bid side and selling on the offer side,
            // with price 0.
            Dombox.OpenNewOrder(Side == Side.Bid ? OrderDirections.Buy : OrderDirections.Sell, OrderTypes.Market,
                0m);
            return;
        }

        if (_openOrderRectangle.IsPointInRectangle(point))
        {
            var orderDirection = Side == Side.Bid ? OrderDirections.Buy : OrderDirections.Sell;
            var orderType = OrderTypes.Limit;
            // In simple entry, a left click picks the order type from the clicked price relative
            // to the best price. A right click cancels this side's orders at that price, and other
            // buttons do nothing. Otherwise any click places a limit order, and a right click
            // places a stop.
            if (Dombox.SimpleOrderEntry)
            {
                if (mouseButtonEventArgs.ChangedButton == MouseButtons.Left)
                {
                    if (Side == Side.Bid)
                    {
                        if (Dombox.BestBid != null)
                        {
                            // A click exactly one tick above the best bid sends a market buy, and
                            // any higher price sends a stop. For example, with best bid 4012 ticks
                            // and TickSize 0.25, 1003.25 is market, 1003.50 is stop, and 1003.00
                            // or lower stays limit.
                            if (_openOrderPrice == ((decimal)Dombox.BestBid.price + 1) * Dombox.TickSize)
                            {
                                orderType = OrderTypes.Market;
                            }
                            else if (_openOrderPrice > Dombox.BestBid.price * Dombox.TickSize)
                            {
                                orderType = OrderTypes.Stop;
                            }
                        }
                        else
                        {
                            // Without a best bid the order type can't be chosen, so nothing is
                            // sent.
                            return;
                        }
                    }
                    else
                    {
                        if (Dombox.BestAsk != null)
                        {
                            // Mirror of the bid case: one tick below the best ask sends a market
                            // sell, and any lower price sends a stop.
                            if (_openOrderPrice == (decimal)(Dombox.BestAsk.price - 1) * Dombox.TickSize)
                            {
                                orderType = OrderTypes.Market;
                            }
                            else if (_openOrderPrice < Dombox.BestAsk.price * Dombox.TickSize)
                            {
                                orderType = OrderTypes.Stop;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else if (mouseButtonEventArgs.ChangedButton == MouseButtons.Right)
                {
                    var orders = GetOrders();
                    if (orders.Count > 0)
                    {
                        Dombox.CancelOrders(orders);
                        // The event is marked handled only when orders were actually cancelled.
                        mouseButtonEventArgs.Handled = true;
                    }

                    return;
                }
                else
                {
                    return;
                }
            }
            else
            {
                if (mouseButtonEventArgs.ChangedButton == MouseButtons.Right)
                {
                    orderType = OrderTypes.Stop;
                    mouseButtonEventArgs.Handled = true;
                }
            }

            if (orderType == OrderTypes.Market)
            {
                // Market orders are sent with the default price of zero, and the stored hover
                // price is reset too.
                _openOrderPrice = default;
            }

            Dombox.OpenNewOrder(orderDirection, orderType, _openOrderPrice);
        }
    }

    /// <summary>
    /// Cumulative totals change with every depth update, so the header is flagged for redraw before
    /// the base class processes the updates.
    /// </summary>
    public override void MarketDepthChanged(IEnumerable<OBVENOMarketDepthEventArgs> updates)
    {
        if (ShowCumulativeValues)
        {
            IsWaitingForRedrawHeader = true;
        }

        base.MarketDepthChanged(updates);
    }

    public override string ToString()
    {
        return Side == Side.Offer ? Strings.Asks : Strings.Bids;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Gets orders at the last hovered price and keeps only those in this column's direction: buys
    /// for bids, sells for offers.
    /// </summary>
    private List<Order> GetOrders()
    {
        return Dombox.GetOrdersBytPrice(_openOrderPrice).Where(t =>
                (Side == Side.Bid && t.Direction == OrderDirections.Buy) ||
                (Side == Side.Offer && t.Direction == OrderDirections.Sell))
            .ToList();
    }

    #endregion
}
