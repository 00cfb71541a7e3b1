/*
 * Holds the Phemex connection options a user edits (API key, secret, testnet switch, connection
 * name and portfolio name) and copies them onto a PhemexConnector in OnApplySettings. The Display
 * attributes group and order these options and take their labels from Strings.
 */
namespace BRARIVIA.Phemex;

using BRARIVIA.Core;
using BRARIVIA.Localization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Security;
using Utils.Common;

/// <summary>
/// Represents Phemex's connector settings.
/// </summary>
[DisplayName("Phemex")]
[Category("Crypto")]
public class PhemexConnectorSettings : BaseConnectorSettings<PhemexConnector>
{
    #region Fields
    string key;
    SecureString secret;
    private bool useTestnet;
    #endregion

    /// <summary>
    /// Declares Quotes, DOM and OpenClose as the connector's features.
    /// </summary>
    public override ConnectorFeatures Features => ConnectorFeatures.Quotes | ConnectorFeatures.DOM | ConnectorFeatures.OpenClose;

	[Display(Order = 1, GroupName = "Connection", Name = "ApiKey", Description = "ApiKeyDescription", ResourceType = typeof(Strings))]
	[Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "NotSpecified")]
    public string Key
    {
        get => key;
        set => key = value;
    }

	[Display(Order = 2, GroupName = "Connection", Name = "PrivateKey", ResourceType = typeof(Strings))]
	[Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "NotSpecified")]
    public SecureString Secret
    {
        get => secret;
        set => secret = value;
    }

    /// <summary>
    /// Not marked Required, so it stays false when left unset.
    /// </summary>
    [Display(Order = 3, GroupName = "Connection", Name = "UseTestnet", ResourceType = typeof(Strings))]
    public bool UseTestnet
    {
        get => useTestnet;
        set => useTestnet = value;
    }

    /// <summary>
    /// Reads and writes the base class's Name, so the connection name and the settings' name are
    /// one value.
    /// </summary>
    [Display(Order = 10, GroupName = "Common", Name = "ConnectionName", Description = "ConnectionNameDescription", ResourceType = typeof(Strings))]
    public string DisplayName
    {
        get => Name;
        set => Name = value;
    }

    [Display(Order = 15, GroupName = "Common", Name = "PortfolioName", Description = "PortfolioNameDescription", ResourceType = typeof(Strings))]
    public string PortfolioName { get; set; }

    protected override void OnApplySettings(PhemexConnector connector)
    {
        connector.ApiKey = Key;
        // The secret is passed to the connector as plain text, and a null secret becomes an empty
        // string rather than null.
        connector.ApiSecret = Secret?.ToSimpleString() ?? "";
        connector.UseTestnet = UseTestnet;
        connector.PortfolioName = PortfolioName;
    }
}
