namespace BRARIVIA.Cqg;

#region Using Directives

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Security;
using Utils.Common;
using Utils.Common.Network;

using BRARIVIA.Attributes;
using BRARIVIA.Core;

#endregion

/// <summary>
/// Represents a set of parameters that define the operation of the <see cref="CqgConnector"/>.
/// </summary>
[LogoAttribute("CqgLogo.png")]
[DisplayName("CQG")]
[Category("US and EU markets")]
[HelpLink("https://support.vendor.example/knowledge-bases/2/articles/345-podklyuchenie-cqgcontinuum")]
public class CqgConnectorSettings : BaseConnectorSettings<CqgConnector>, ILoginPasswordConnectorSettings
{
    private string _login;
    private string _endPoint;
    private SecureString _password;
    private bool _reconnectOnForced;
    private TimeSpan _subscriptionDelay;

    /// <summary>
    /// Initializes a new instance of the <see cref="CqgConnectorSettings"/> class.
    /// </summary>
    public CqgConnectorSettings()
    {
        // The default server is the first entry offered by CqgHostEndPointItemsSource, in
        // host:port form, which OnApplySettings later splits into address and port.
        EndPoint = "demoapi.cqg.com:443";
        // Requests tied to market data subscriptions are spaced by 100 ms unless a caller changes
        // this value.
        SubscriptionDelay = TimeSpan.FromMilliseconds(100d);
    }

    /// <inheritdoc/>
    public override ConnectorFeatures Features => ConnectorFeatures.Orders | ConnectorFeatures.OCO;

    /// <inheritdoc/>
    public override bool IsDemo => EndPoint.CompareInvariant("demoapi.cqg.com:443") || EndPoint.CompareInvariant("api.cqgtrader.com:2083") || EndPoint.CompareInvariant("demoapi.cqg.com:2083");

    /// <summary>
    /// Gets or sets the server IP for the connection.
    /// </summary>
    [Display(Name = "Server", GroupName = "Connector settings", Order = 10)]
    [Required(ErrorMessage = "Not specified.")]
    [Editor(typeof(CqgHostEndPointItemsSource), typeof(CqgHostEndPointItemsSource))]
    public string EndPoint
    {
        // The value is stored as typed; it is only parsed into an end point when the settings are
        // applied.
        get => _endPoint;
        set => _endPoint = value;
    }

    /// <summary>
    /// Gets or sets a login for connection an account.
    /// </summary>
    [Display(Name = "Login", GroupName = "Connector settings", Order = 20)]
    [Required(ErrorMessage = "Not specified.")]
    public string Login
    {
        get => _login;
        set
        {
            _login = value;
            // The connector's display name follows the login, so changing the login also renames
            // the connection.
            Name = value;
        }
    }

    /// <summary>
    /// Gets or sets a password for the connection an account.
    /// </summary>
    [Display(Name = "Password", GroupName = "Connector settings", Order = 30)]
    [Required(ErrorMessage = "Not specified.")]
    public SecureString Password
    {
        get => _password;
        set => _password = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether to reconnect after a forced disconnection.
    /// </summary>
    [Browsable(false)]
    public bool ReconnectOnForced
    {
        get => _reconnectOnForced;
        set => _reconnectOnForced = value;
    }

    /// <summary>
    /// Gets or sets a position request delay for subscriptions to market data.
    /// </summary>
    [Browsable(false)]
    public TimeSpan SubscriptionDelay
    {
        get => _subscriptionDelay;
        set => _subscriptionDelay = value;
    }

    /// <inheritdoc/>
    protected override void OnApplySettings(CqgConnector connector)
    {
        // EndPoint must be in host:port form, as in the item list below, for the address and port
        // to be taken from it.
        var endPoint = EndPoint.ToEndPoint();

        connector.Address = endPoint.GetAddress();
        connector.Port = endPoint.GetPort();
        connector.Login = Login;
        // The password is handed to the connector as a plain string, so Password must be set
        // before settings are applied.
        connector.Password = Password.ToSimpleString();
        connector.ReconnectOnForced = ReconnectOnForced;
        connector.SubscriptionDelay = SubscriptionDelay;
    }

    /// <inheritdoc/>
    public override string ToString() =>
        $"Login: {Login}, EndPoint: {EndPoint}";

    /// <summary>
    /// These are the server choices shown in the editor for EndPoint; each stored value is a
    /// host:port string.
    /// </summary>
    private sealed class CqgHostEndPointItemsSource : ItemsSource
    {
        public override IEnumerable<Tuple<string, object>> GetValues()
        {
            return new[] {
                new Tuple<string, object>("CQG US Demo", "demoapi.cqg.com:443"),
                new Tuple<string, object>("CQG US Broker", "api.cqg.com:443"),
                new Tuple<string, object>("CQG EU Demo", "api.cqgtrader.com:2083"),
                new Tuple<string, object>("CQG EU Broker", "api.cqgtrader.com:443"),
                new Tuple<string, object>("Tradovate US Demo", "demoapi.cqg.com:2083")
            };
        }
    }
}
