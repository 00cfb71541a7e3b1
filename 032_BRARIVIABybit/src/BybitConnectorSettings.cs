/*
 * Holds the editable settings for the Bybit connector and copies them onto a connector instance.
 * Each property wraps a backing field and carries attributes for the settings editor: Display sets
 * the group, order and localized labels, Required makes the API key and secret mandatory, and
 * Range bounds the leverage limit. OnApplySettings turns the secure strings into plain strings and
 * pushes every value to the connector. CheckSupported allows the connector only where .NET
 * websockets are supported.
 */
namespace BRARIVIA.Bybit;

using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Rebate;

using Attributes;
using Attributes.Editors;
using Core;
using Localization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using Utils.Common;
using Utils.Common.SystemInformation;

/// <summary>
/// Connection settings
/// </summary>
[DisplayName("Bybit")]
[Category("Crypto")]
[HelpLink("https://docs.example/articles/43975")]
public class BybitConnectorSettings : BaseConnectorSettings<BybitConnector>
{
    #region Fields

    private SecureString? _apiKey;
    private SecureString? _privateKey;
    private bool _testNet;
    private bool _useAlternateEndpoint;
    private string? _portfolioName;
    /// <summary>
    /// With no initializer, this holds the enum's zero value until it is set.
    /// </summary>
    private BybitDomLength _domLength;
    /// <summary>
    /// The receive window defaults to 15000; the editor labels it with the RequestTimeoutMs
    /// resource. The leverage limit defaults to 20, inside its 0–100 range.
    /// </summary>
    private int _recvWindow = 15000;
    private int _leverageLimit = 20;

    #endregion

    public BybitConnectorSettings()
    {
    }

    #region ApiSettings implementation

    /// <summary>
    /// The Rebate flag goes with the connector's IRebateProvider implementation.
    /// </summary>
    public override ConnectorFeatures Features => ConnectorFeatures.MarketData |
                                                  ConnectorFeatures.Trading |
                                                  ConnectorFeatures.Rebate;

    /// <summary>
    /// A testnet connection is reported as a demo connection.
    /// </summary>
    public override bool IsDemo => TestNet;

    /// <summary>
    /// Api Key
    /// </summary>
    [Display(
        Order = 10,
        GroupName = "Connection",
        Name = nameof(ApiKey),
        Description = nameof(Strings.ApiKeyDescription),
        ResourceType = typeof(Strings))]
    [Required(
        ErrorMessageResourceName = nameof(Strings.NotSpecified),
        ErrorMessageResourceType = typeof(Strings))]
    public SecureString? ApiKey
    {
        get => _apiKey;
        set => _apiKey = value;
    }

    /// <summary>
    /// Private Key
    /// </summary>
    [Display(
        Order = 20,
        GroupName = "Connection",
        Name = nameof(Strings.PrivateKey),
        Description = nameof(Strings.PrivateKeyDescription),
        ResourceType = typeof(Strings))]
    [Required(
        ErrorMessageResourceName = nameof(Strings.NotSpecified),
        ErrorMessageResourceType = typeof(Strings))]
    public SecureString? Secret
    {
        get => _privateKey;
        set => _privateKey = value;
    }

    /// <summary>
    /// Test net
    /// </summary>
    [Display(
        Order = 30,
        GroupName = "Connection",
        Name = nameof(Strings.UseTestnet),
        Description = nameof(Strings.UseTestnetBybitDescription),
        ResourceType = typeof(Strings))]
    public bool TestNet
    {
        get => _testNet;
        set => _testNet = value;
    }

    /// <summary>
    /// Alternative endpoint
    /// </summary>
    [Display(
        Order = 40,
        GroupName = "Connection",
        Name = nameof(UseAlternateEndpoint),
        Description = nameof(Strings.UseAlternateEndpointBybitDescription),
        ResourceType = typeof(Strings))]
    public bool UseAlternateEndpoint
    {
        get => _useAlternateEndpoint;
        set => _useAlternateEndpoint = value;
    }

    #endregion

    #region Common

    [Display(
        Order = 10,
        GroupName = "Common",
        Name = nameof(Strings.ConnectionName),
        Description = nameof(Strings.ConnectionNameDescription),
        ResourceType = typeof(Strings))]
    public string? DisplayName
    {
        // The getter and setter pass straight through to the base Name, so editing either one
        // changes both.
        get => Name;
        set => Name = value;
    }

    /// <summary>
    /// Positions portfolio name
    /// </summary>
    [Display(
        Order = 20,
        GroupName = "Common",
        Name = nameof(PortfolioName),
        Description = nameof(Strings.PortfolioNameDescription),
        ResourceType = typeof(Strings))]
    public string? PortfolioName
    {
        get => _portfolioName;
        set => _portfolioName = value;
    }

    /// <summary>
    /// Recv Window
    /// </summary>
    [Display(
        Order = 30,
        GroupName = "Common",
        Name = nameof(Strings.RequestTimeoutMs),
        Description = nameof(Strings.RequestTimeoutDescription),
        ResourceType = typeof(Strings))]
    public int RecvWindow
    {
        get => _recvWindow;
        set => _recvWindow = value;
    }

    /// <summary>
    /// Leverage limit
    /// </summary>
    [Display(
        Order = 40,
        GroupName = "Common",
        Name = nameof(LeverageLimit),
        Description = nameof(Strings.LeverageLimitDescription),
        ResourceType = typeof(Strings))]
    [Range(0, 100)]
    public int LeverageLimit
    {
        // The Range attribute only validates the value; the setter stores any value it receives
        // unchanged.
        get => _leverageLimit;
        set => _leverageLimit = value;
    }

    /// <summary>
    /// Depth of market
    /// </summary>
    [Display(
        Order = 50,
        GroupName = "Common",
        Name = nameof(Strings.DomDepth),
        ResourceType = typeof(Strings))]
    public BybitDomLength DomLength
    {
        get => _domLength;
        set => _domLength = value;
    }

    #endregion

    #region Methods

    protected override void OnApplySettings(BybitConnector connector)
    {
        // A null secure string becomes a null connector string. Several settings go to connector
        // properties with different names: TestNet becomes TestMode, UseAlternateEndpoint becomes
        // AlternateMainnet and LeverageLimit becomes MaxLeverage.
        connector.ApiKey = ApiKey?.ToSimpleString();
        connector.Secret = Secret?.ToSimpleString();
        connector.TestMode = TestNet;
        connector.PortfolioName = PortfolioName;
        connector.RecvWindow = RecvWindow;
        connector.AlternateMainnet = UseAlternateEndpoint;
        connector.MaxLeverage = LeverageLimit;
        connector.DomLength = DomLength;
    }

    public override bool CheckSupported(out string? errorMessage)
    {
        // On success the message stays null; on failure it is set to OsNotSupported.
        errorMessage = default;

        if (EnvironmentHelper.IsDotNetWebsocketsSupported())
        {
            return true;
        }

        errorMessage = Strings.OsNotSupported;
        return false;
    }

    #endregion
}
