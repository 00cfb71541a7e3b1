/*
 * Holds the user-editable settings for a Rithmic connector that has separate orders and
 * market-data logins, and copies them onto a RithmicConnector when settings are applied. Setting
 * either login recomputes the connection's Name from both logins. The orders server is not stored:
 * the base class mirrors the market-data server. Both the demo flag and the status text depend on
 * which of the two connections is enabled.
 */
namespace BRARIVIA.Rithmic;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using OBVENO.DataFeedsCore;

using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Attributes.Restrictions;
using BRARIVIA.Core;

using Utils.Common;

[DisplayName("Rithmic(extended)")]
[Logo("RithmicLogo.png")]
[Category("US and EU markets")]
[HelpLink("https://support.example/knowledge-bases/2/articles/355-podklyuchenie-rithmic")]
public class ExtendedRithmicConnectorSettings : BaseConnectorSettings<RithmicConnector>
{
    private string? ordersLogin;
    private string? marketDataLogin;
    private SecureString? ordersPassword;
    private SecureString? marketDataPassword;
    private bool usePluginConnection;
    private RithmicServerType marketDataServer;
    /// <summary>
    /// Trading, market data and aggregated quotes all start enabled for a new settings object,
    /// while the plugin connection starts off.
    /// </summary>
    private bool allowTrading = true;
    private bool allowMarketData = true;
    private bool aggregatedQuotes = true;

    /// <summary>
    /// Sets the default market-data server to RithmicPaperChicago, and through OrdersServer the
    /// orders server as well.
    /// </summary>
    public ExtendedRithmicConnectorSettings() =>
        MarketDataServer = RithmicServerType.RithmicPaperChicago;

    public override ConnectorFeatures Features
        => ConnectorFeatures.Level2Auto
            | ConnectorFeatures.Level2
            | ConnectorFeatures.Ticks
            | ConnectorFeatures.Candles;

    /// <summary>
    /// When trading is enabled, the orders server decides demo status; otherwise the market-data
    /// server does. With the base OrdersServer, both branches read the same server.
    /// </summary>
    public override bool IsDemo => AllowTrading
        ? OrdersServer.IsDemo()
        : MarketDataServer.IsDemo();

    // ------------- ORDERS START -------------  
    [Display(Name = "Enabled", GroupName = "Orders connection", Order = 20)]
    [Required(ErrorMessage = "Not specified.")]
    public bool AllowTrading { get => this.allowTrading; set => this.allowTrading = value; }

    [Display(Name = "Login", GroupName = "Orders connection", Order = 30)]
    public string? OrdersLogin
    {
        get => this.ordersLogin;
        set
        {
            this.ordersLogin = value;
            UpdateName();
        }
    }

    [Display(Name = "Password", GroupName = "Orders connection", Order = 40)]
    public SecureString? OrdersPassword { get => this.ordersPassword; set => this.ordersPassword = value; }

    /// <summary>
    /// Hidden from the property editor and read-only. It is virtual, so a subclass may return a
    /// server other than MarketDataServer.
    /// </summary>
    [Browsable(false)]
    [Display(Name = "Server", GroupName = "Orders connection", Order = 50)]
    public virtual RithmicServerType OrdersServer => MarketDataServer;

    // -------------- ORDERS END --------------
    [Display(Name = "Enabled", GroupName = "Market data connection", Order = 60)]
    public bool AllowMarketData { get => this.allowMarketData; set => this.allowMarketData = value; }


    [Display(Name = "Login", GroupName = "Market data connection", Order = 70)]
    public string? MarketDataLogin
    {
        get => this.marketDataLogin;
        set
        {
            this.marketDataLogin = value;
            UpdateName();
        }
    }

    [Display(Name = "Password", GroupName = "Market data connection", Order = 80)]
    public SecureString? MarketDataPassword { get => this.marketDataPassword; set => this.marketDataPassword = value; }

    // --------------- SERVER START --------------- 
    [Display(Name = "Server", GroupName = "Server", Order = 90)]
    public virtual RithmicServerType MarketDataServer { get => this.marketDataServer; set => this.marketDataServer = value; }
    // --------------- SERVER END ---------------

    [Display(Name = "Aggregated quotes", GroupName = "Market data connection", Order = 100)]
    public bool AggregatedQuotes { get => this.aggregatedQuotes; set => this.aggregatedQuotes = value; }

    [Display(Name = "Connect via RTrader Pro", GroupName = "Market data connection", Order = 110, Description = "Requires a platform restart to apply changes")]
    public bool UsePluginConnection { get => this.usePluginConnection; set => this.usePluginConnection = value; }

    /// <summary>
    /// Copies every setting onto the connector. Logins and passwords are trimmed, and the ?. chains
    /// leave a null login or password as null rather than throwing. Passwords leave the
    /// SecureString here as plain strings produced by ToSimpleString.
    /// </summary>
    protected override void OnApplySettings(RithmicConnector connector)
    {
        connector.AllowMarketData = AllowMarketData;
        connector.AllowTrading = AllowTrading;
        connector.MarketDataServer = MarketDataServer;
        connector.MarketDataLogin = MarketDataLogin?.Trim();
        connector.MarketDataPassword = MarketDataPassword?.ToSimpleString()?.Trim();
        connector.OrdersServer = OrdersServer;
        connector.OrdersLogin = OrdersLogin?.Trim();
        connector.OrdersPassword = OrdersPassword?.ToSimpleString()?.Trim();
        connector.UsePluginConnection = UsePluginConnection;
        connector.AggregatedQuotes = AggregatedQuotes;
    }

    /// <summary>
    /// Both login setters call this, so Name follows whichever login changed last. For example,
    /// orders "a" with data "b" gives "a", the joiner, then "b"; orders "a" with data "" gives "a";
    /// equal logins, including both null, give that shared value.
    /// </summary>
    private void UpdateName()
    {
        if (OrdersLogin == MarketDataLogin)
        {
            Name = OrdersLogin;
            return;
        }

        if (!string.IsNullOrEmpty(OrdersLogin) && !string.IsNullOrEmpty(MarketDataLogin))
        {
            Name = OrdersLogin + Strings.CONNECTION_JOINER + MarketDataLogin;
        }
        else if (!string.IsNullOrEmpty(OrdersLogin))
        {
            Name = OrdersLogin;
        }
        else
        {
            // Reached only when the logins differ and the orders login is null or empty, so Name
            // takes the market-data login.
            Name = MarketDataLogin;
        }
    }

    public override string ToString()
    {
        // Starts from the connected or not-connected word, then appends one user-and-server
        // segment for each enabled connection, orders first and then data.
        var sb = Connected ? OBVENO.Strings.Instance.Connected : OBVENO.Strings.Instance.NotConnected;

        if (AllowTrading)
            sb += $" {OBVENO.Strings.Instance.OrdersWord} - {OBVENO.Strings.Instance.UserWord}: {OrdersLogin} {OBVENO.Strings.Instance.ServerWord}: {OrdersServer})";

        if (AllowMarketData)
            sb += $" {OBVENO.Strings.Instance.DataWord} - {OBVENO.Strings.Instance.UserWord}: {MarketDataLogin} {OBVENO.Strings.Instance.ServerWord}: {MarketDataServer})";

        return sb;
    }
}
