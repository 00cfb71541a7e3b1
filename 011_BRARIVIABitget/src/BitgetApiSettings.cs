namespace BRARIVIA.Bitget;

/// <summary>
/// What the connector takes from its settings (credentials, demo mode, portfolio and refresh periods) and the
/// addresses and names it uses.
/// </summary>
public class BitgetApiSettings
{
    public string Key { get; set; }

    public string Secret { get; set; }

    public string PassPhrase { get; set; }

    public bool DemoAccount { get; set; }

    public string PortfolioName { get; set; }

    /// <summary>Minutes between stop-order requests.</summary>
    public int StopOrdersRefresh { get; set; }

    /// <summary>Minutes between portfolio requests.</summary>
    public int PortfolioRefresh { get; set; }

    /// <summary>The private stream's address.</summary>
    public string WebSocketUrl { get; set; } = BitgetConstants.PrivateStreamUrl;

    /// <summary>The REST API's address.</summary>
    public string RestUrl { get; set; } = BitgetConstants.DefaultRestUrl;

    public string BaseWebsocketAddress { get; set; }

    public string WalletAsset { get; set; }

    public string Portfolio { get; set; }

    public string AccountId { get; set; }
}
