/*
 * Holds the user-editable Bitget connection settings and copies them into the connector's
 * ApiSettings when they are applied. Display attributes place each property in a grouped, ordered
 * settings form. Required and Range attributes describe which values are mandatory and which
 * ranges are allowed. CheckSupported rejects environments that lack .NET WebSocket support.
 * Missing credentials are replaced with placeholder strings, and both refresh intervals default to
 * 10.
 */
using BRARIVIA.Core;
using BRARIVIA.Localization;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;

using Utils.Common;
using Utils.Common.SystemInformation;

namespace BRARIVIA.Bitget;

/// <summary>
/// Connector settings
/// </summary>
[DisplayName("Bitget")]
[Category("Crypto")]
public class BitgetConnectorSettings : BaseConnectorSettings<BitgetConnector>
{
    private SecureString _key;
    private SecureString _secret;
    private string _passphrase;
    private bool _demoAccount;

    private string _portfolioName;

    /// <summary>
    /// Default of 10 for both intervals; the Range attributes on their properties describe 1 to
    /// 1000 as the valid span.
    /// </summary>
    private int _stopOrdersRefresh = 10;
    private int _portfolioRefresh = 10;

    /// <summary>
    /// Defaults come from BitgetConstants; the WebSocket default is the private stream address.
    /// </summary>
    private string _webSocketAddress = BitgetConstants.PrivateStreamUrl;
    private string _restAddress = BitgetConstants.DefaultRestUrl;

    /// <summary>
    /// Initializes new instance of <see cref="BitgetConnectorSettings"/>
    /// </summary>
    public BitgetConnectorSettings() : base()
    {
    }

    /// <summary>
    /// Advertises connection, portfolio and history capabilities; no other feature flags are set
    /// here.
    /// </summary>
    public override ConnectorFeatures Features => ConnectorFeatures.Connection | ConnectorFeatures.Portfolio | ConnectorFeatures.History;

    /// <summary>Key</summary>
    [Display(
        Order = 1,
        GroupName = "Connection",
        Name = "ApiKey",
        Description = "ApiKeyDescription",
        ResourceType = typeof(Strings))]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "NotSpecified")]
    public SecureString Key { get => _key; set => _key = value; }

    /// <summary>Secret</summary>
    [Display(
        Order = 2,
        GroupName = "Connection",
        Name = "PrivateKey",
        ResourceType = typeof(Strings))]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "NotSpecified")]
    public SecureString Secret { get => _secret; set => _secret = value; }

    /// <summary>Passphrase</summary>
    [Display(
        Order = 3,
        GroupName = "Connection",
        Name = "Passphrase",
        ResourceType = typeof(Strings))]
    [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "NotSpecified")]
    public string Passphrase { get => _passphrase; set => _passphrase = value; }

    /// <summary>The private stream's address (the connector reads it as its WebSocketUrl).</summary>
    [Display(
        Order = 5,
        GroupName = "Connection",
        Name = "Address",
        ResourceType = typeof(Strings))]
    public string WebSocketAddress { get => _webSocketAddress; set => _webSocketAddress = value; }

    /// <summary>The REST API's address.</summary>
    [Display(
        Order = 6,
        GroupName = "Connection",
        Name = "Address",
        ResourceType = typeof(Strings))]
    public string RestAddress { get => _restAddress; set => _restAddress = value; }

    /// <summary>Demo Account</summary>
    [Display(
        Order = 4,
        GroupName = "Settings",
        Name = "DemoAccount",
        ResourceType = typeof(Strings))]
    public bool DemoAccount { get => _demoAccount; set => _demoAccount = value; }

    /// <summary>DisplayName</summary>
    [Display(
        Order = 10,
        GroupName = "Common",
        Name = "ConnectionName",
        Description = "ConnectionNameDescription",
        ResourceType = typeof(Strings))]
    public new string DisplayName
    {
       // Hides the base DisplayName with new and forwards to base.Name, so the connection name
       // shown in the form and Name are one stored value.
       get => base.Name;
        set => base.Name = value;
    }

    [Display(
       Order = 15,
       GroupName = "Common",
       Name = "PortfolioName",
       Description = "PortfolioNameDescription",
       ResourceType = typeof(Strings))]
    public string PortfolioName { get => _portfolioName; set => _portfolioName = value; }

    /// <summary>
    /// The setter assigns without checking, so the 1 to 1000 limit holds only where the
    /// DataAnnotations attributes are validated.
    /// </summary>
    [Display(
        Order = 20,
        GroupName = "Common",
        Name = "StopOrdersRefresh",
        ResourceType = typeof(Strings))]
    [Range(1, 1000)]
    public int StopOrdersRefresh { get => _stopOrdersRefresh; set => _stopOrdersRefresh = value; }

    /// <summary>
    /// Copied into ApiSettings.PortfolioRefresh and read by the refresh loop as minutes, so a value
    /// of 1 refreshes every minute.
    /// </summary>
    [Display(
      Order = 20,
      GroupName = "Common",
      Name = "PortfolioRefresh",
      ResourceType = typeof(Strings))]
    [Range(1, 1000)]
    public int PortfolioRefresh { get => _portfolioRefresh; set => _portfolioRefresh = value; }
  
    /// <inheritdoc/>
    public override bool CheckSupported(out string errorMessage)
    {
        // The message stays null when the check succeeds.
        errorMessage = null;

        if (EnvironmentHelper.IsDotNetWebsocketsSupported())
            return true;

        errorMessage = Strings.OsNotSupported;
        return false;
    }

    /// <inheritdoc/>
    protected override void OnApplySettings(BitgetConnector connector)
    {
        // Null Key, Secret or Passphrase becomes a fixed placeholder, so ApiSettings never holds
        // null credentials. Empty strings pass through unchanged.
        connector.ApiSettings.Key = Key?.ToSimpleString() ?? "emptyKey";
        connector.ApiSettings.Secret = Secret?.ToSimpleString() ?? "emptySecret";
        connector.ApiSettings.PassPhrase = Passphrase ?? "emptyPassphrase";
        connector.ApiSettings.DemoAccount = DemoAccount;
        // PortfolioName is copied as is and may be null.
        connector.ApiSettings.PortfolioName = PortfolioName;
        connector.ApiSettings.StopOrdersRefresh = StopOrdersRefresh;
        connector.ApiSettings.PortfolioRefresh = PortfolioRefresh;
        // Addresses are copied without validation; WebSocketAddress feeds WebSocketUrl and
        // RestAddress feeds RestUrl.
        connector.ApiSettings.WebSocketUrl = WebSocketAddress;
        connector.ApiSettings.RestUrl = RestAddress;
    }
}
