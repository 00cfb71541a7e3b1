/*
 * Holds the options for trading from a chart and for drawing the user's own trades, working orders
 * and open position, as a settings object derived from ChartSettingsBase. Each option is a
 * property whose setter passes its backing field and the new value to SetProperty. A few setters
 * also pass a callback that calls OnChangeProperty with the name of a different property. Display
 * attributes place the browsable options into the Trading, MyTrades, Orders and Position groups,
 * take labels from the shared localized Strings resource and sort entries by their Order number.
 * The constructor assigns the defaults through these same setters rather than writing the fields
 * directly.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using BRARIVIA.Controls.Chart;
using Color = System.Windows.Media.Color;

namespace SyveFen;

public class ChartTradingSettings : ChartSettingsBase
{
    #region Enums

    /// <summary>
    /// Three-state switch shared by ShowTrades, ShowOrders and ShowPosition; the third state ties
    /// visibility to whether the chart trader is enabled rather than fixing it on or off.
    /// </summary>
    public enum TradingObjectVisibility
    {
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Visible))]
        Visible = 0,
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Hidden))]
        Hidden = 1,
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.VisibleWhenChartTraderIsEnabled))]
        VisibleWhenChartTraderIsEnabled = 2
    }

    /// <summary>
    /// The explicit numeric values fix each member's number, so reordering the members does not
    /// change them.
    /// </summary>
    public enum TradingFromChartMode
    {
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.TradingFromChartModeAuto))]
        AutoDetection = 0,
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.LBuyRSell))]
        LBuyRSell = 1,
        
    }

    public enum StopOrderMode
    {
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.Stop))]
        Stop = 0,
        [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.StopLimit))]
        StopLimit = 1
    }

    /// <summary>
    /// Unlike the other enums, these members carry no Display attributes, so no localized label is
    /// attached to them.
    /// </summary>
    public enum PnlType
    {
        Money = 0, 
        Percent = 1, 
        Ticks = 2,
        None = 3,
    }
    #endregion

    #region Fields
    
    private bool _oneclickMode;
    private StopOrderMode _stopMode;
    private int _slippage;
    private TradingFromChartMode _tradingMode;

    private TradingObjectVisibility _showTrades;
    private bool _showText;
    private Color _tradesColor;
    private Color _tradesSellColor;
    private int _size;

    private Color _buyOrderColor;
    private Color _sellOrderColor;
    private Color _orderstextColor;
    private TradingObjectVisibility _showOrders;
    private int _ordersOffset;

    private int _positionOffset;
    private Color _positiontextColor;
    private Color _positionbackground;
    private Color _positionpositive;
    private Color _positionnegative;
    private TradingObjectVisibility _showPosition;

    #endregion
    
    /// <summary>
    /// Browsable(false) hides this option from property grids even though it still has a Display
    /// name and group; the constructor defaults it to true.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), Name = nameof(BRARIVIA.Localization.Strings.ShowText),
        GroupName = "MyTrades")]
    [Browsable(false)]
    public bool ShowText
    {
        get => _showText;
        set => SetProperty(ref _showText, value);
    }

    #region Trading
    
    /// <summary>
    /// Order numbers run from 10 to 210 in steps of 10 across all groups, and that sequence sets
    /// the display order in the grid; values 160 and 170 are left unused.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Trading), Name = nameof(BRARIVIA.Localization.Strings.OneClickMode), Description = nameof(BRARIVIA.Localization.Strings.EnableTradeOnOneClickDescription), Order = 10)]
    public bool OneClickMode
    {
        get => _oneclickMode;
        set => SetProperty(ref _oneclickMode, value);
    }
    
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Trading), Name = nameof(BRARIVIA.Localization.Strings.TradingFromChartMode), Order = 20)]
    public TradingFromChartMode TradingMode
    {
        get => _tradingMode;
        set => SetProperty(ref _tradingMode, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Trading), Name = nameof(BRARIVIA.Localization.Strings.StopMode), Order = 30)]
    public StopOrderMode StopMode
    {
        get => _stopMode;
        set => SetProperty(ref _stopMode, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Trading), Name = nameof(BRARIVIA.Localization.Strings.Slippage), Order = 40)]
    public int Slippage
    {
        get => _slippage;
        set => SetProperty(ref _slippage, value);
    }

    #endregion

    #region MyTrades
    
    /// <summary>
    /// GroupName here is the literal "MyTrades" rather than a nameof lookup, but because
    /// ResourceType is set, DisplayAttribute still treats it as a key into Strings, like the other
    /// groups.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MyTrades", Name = nameof(BRARIVIA.Localization.Strings.Visibility), Order = 50)]
    public TradingObjectVisibility ShowTrades
    {
        get => _showTrades;
        set => SetProperty(ref _showTrades, value);
    }

    /// <summary>
    /// Declares 3 as the smallest allowed size; the constructor's default of 6 lies inside that
    /// range.
    /// </summary>
    [Range(3, Int32.MaxValue)]
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MyTrades", Name = nameof(Size), Order = 60)]
    public int Size
    {
        get => _size;
        set => SetProperty(ref _size, value);
    }

    /// <summary>
    /// Despite the field name, this is the buy-side color for the user's own trades;
    /// TradesSellColor is its sell-side counterpart.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MyTrades", Name = $"{nameof(BRARIVIA.Localization.Strings.BuyColor)}",
        Order = 70)]
    public Color TradesColor
    {
        get => _tradesColor;
        set => SetProperty(ref _tradesColor, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = "MyTrades", Name = $"{nameof(BRARIVIA.Localization.Strings.SellColor)}",
        Order = 80)]
    public Color TradesSellColor
    {
        get => _tradesSellColor;
        set => SetProperty(ref _tradesSellColor, value);
    }

    #endregion

    #region Orders

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Orders), Name = nameof(BRARIVIA.Localization.Strings.Visibility), Order = 90)]
    public TradingObjectVisibility ShowOrders
    {
        get => _showOrders;
        set => SetProperty(ref _showOrders, value);
    }

    /// <summary>
    /// The setter's callback raises a change for PnLMode, not for OrdersOffset, each time
    /// SetProperty invokes it.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Orders), Name = nameof(BRARIVIA.Localization.Strings.Offset), Order = 100)]
    public int OrdersOffset
    {
        get => _ordersOffset;
        set => SetProperty(ref _ordersOffset, value, () => OnChangeProperty(nameof(PnLMode)));
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Orders), Name = nameof(BRARIVIA.Localization.Strings.BuyColor), Order = 110)]
    public Color BuyOrdersColors
    {
        get => _buyOrderColor;
        set => SetProperty(ref _buyOrderColor, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Orders), Name = nameof(BRARIVIA.Localization.Strings.SellColor), Order = 120)]
    public Color SellOrdersColor
    {
        get => _sellOrderColor;
        set => SetProperty(ref _sellOrderColor, value);
    }
    
    /// <summary>
    /// Obsolete alias with no storage of its own: reads and writes go straight to BuyOrdersColors,
    /// so both names share one value. It reuses Order 110 but is hidden from the grid.
    /// </summary>
    [Obsolete]
    [Browsable(false)]
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Orders), Name = $"{nameof(BRARIVIA.Localization.Strings.LimitColor)}", Order = 110)]
    public Color LimitColors
    {
        get => BuyOrdersColors;
        set => BuyOrdersColors = value;
    }

    /// <summary>
    /// Obsolete alias for SellOrdersColor, working the same way as LimitColors: it has no field of
    /// its own and is hidden from the grid.
    /// </summary>
    [Obsolete]
    [Browsable(false)]
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Orders), Name = $"{nameof(BRARIVIA.Localization.Strings.StopColor)}", Order = 120)]
    public Color StopColor
    {
        get => SellOrdersColor;
        set => SellOrdersColor = value;
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Orders), Name = nameof(BRARIVIA.Localization.Strings.TextColor), Order = 130)]
    public Color OrderstextColor
    {
        get => _orderstextColor;
        set => SetProperty(ref _orderstextColor, value);
    }

    #endregion

    #region Position

    /// <summary>
    /// Its callback raises a change for ShowTrades, so listeners bound to trade visibility are
    /// notified when position visibility changes.
    /// </summary>
    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Position), Name = nameof(BRARIVIA.Localization.Strings.Visibility), Order = 140)]
    public TradingObjectVisibility ShowPosition
    {
        get => _showPosition;
        set => SetProperty(ref _showPosition, value, () => OnChangeProperty(nameof(ShowTrades)));
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Position), Name = nameof(BRARIVIA.Localization.Strings.Offset),
        Order = 150)]
    public int PositionOffset
    {
        get => _positionOffset;
        // Like OrdersOffset, this setter's callback raises a change for PnLMode.
        set => SetProperty(ref _positionOffset, value, () => OnChangeProperty(nameof(PnLMode)));
    }

    /// <summary>
    /// PnLMode is a plain public field, not a property, so assigning it bypasses SetProperty and
    /// raises no change. The constructor never sets it, so it starts at the enum's zero value,
    /// Money.
    /// </summary>
    [Browsable(false)]
    
    public PnlType PnLMode;

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Position), Name = nameof(BRARIVIA.Localization.Strings.TextColor), Order = 180)]
    public Color PositionTextColors
    {
        get => _positiontextColor;
        set => SetProperty(ref _positiontextColor, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Position), Name = nameof(BRARIVIA.Localization.Strings.BackGround), Order = 190)]
    public Color PositionBackGround
    {
        get => _positionbackground;
        set => SetProperty(ref _positionbackground, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Position), Name = nameof(BRARIVIA.Localization.Strings.PositivePnl), Order = 200)]
    public Color PositionPositive
    {
        get => _positionpositive;
        set => SetProperty(ref _positionpositive, value);
    }

    [Display(ResourceType = typeof(BRARIVIA.Localization.Strings), GroupName = nameof(BRARIVIA.Localization.Strings.Position), Name = nameof(BRARIVIA.Localization.Strings.NegativePnl), Order = 210)]
    public Color PositionNegative
    {
        get => _positionnegative;
        // Its callback raises a change for PositionPositive, so the pair of PnL colors is notified
        // together when the negative color changes.
        set => SetProperty(ref _positionnegative, value, () => OnChangeProperty(nameof(PositionPositive)));
    }

    #endregion
    
    /// <summary>
    /// Each default goes through its property setter, so the OrdersOffset and PositionOffset
    /// callbacks get the chance to fire for PnLMode as each value moves from 0 to 115.
    /// </summary>
    public ChartTradingSettings()
    {
        OneClickMode = false;
        StopMode = StopOrderMode.Stop;
        Slippage = 5;
        TradingMode = TradingFromChartMode.AutoDetection;

        ShowTrades = TradingObjectVisibility.Visible;
        ShowText = true;
        Size = 6;
        
        // Orders and position use the same default offset of 115.
        OrdersOffset = 115;
        PositionOffset = 115;
        
        ShowPosition = TradingObjectVisibility.Visible;

        TradesColor = Colors.Navy;
        TradesSellColor = Colors.Red;
        // LimitColors and StopColor write through to BuyOrdersColors and SellOrdersColor, so
        // SkyBlue becomes the buy-order color.
        LimitColors = Colors.SkyBlue;
        // Fully opaque custom color (alpha 255) that becomes the sell-order color through the
        // StopColor alias.
        StopColor = Color.FromArgb(255, 255, 160, 162);
        OrderstextColor = Colors.Black;
        
        ShowOrders = TradingObjectVisibility.Visible;
        PositionTextColors = Colors.White;
        PositionBackGround = Colors.Black;
        PositionPositive = Colors.Green;
        PositionNegative = Colors.Red;
    }
    
}
