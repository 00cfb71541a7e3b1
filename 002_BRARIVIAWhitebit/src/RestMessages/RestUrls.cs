/*
 * Collects the WhiteBIT REST endpoints as constants: one host address plus relative paths. The
 * paths have no leading slash and the host has no trailing one, so joining them needs a separator.
 */
namespace BRARIVIA.Whitebit.RestMessages;

/// <summary>
/// Rest urls.
/// </summary>
public static class RestUrls
{
    /// <summary>
    /// Main address.
    /// </summary>
    public const string BaseRestAddress = "https://whitebit.com";

    public const string UrlMarkets = "api/v4/public/markets";
    public const string UrlFutures = "api/v4/public/futures";
    public const string UrlBalance = "api/v4/trade-account/balance";
    public const string UrlMarginBalance = "api/v4/collateral-account/balance";
    public const string UrlWsToken = "api/v4/profile/websocket_token";

    /// <summary>
    /// Spot and collateral orders use separate paths, so pick the one that matches the account the
    /// order targets.
    /// </summary>
    public const string UrlPlaceSpotMarket = "api/v4/order/stock_market";
    public const string UrlPlaceCollateralMarket = "api/v4/order/collateral/market";

    public const string UrlPlaceSpotLimit = "api/v4/order/new";
    public const string UrlPlaceCollateralLimit = "api/v4/order/collateral/limit";

    /// <summary>
    /// The collateral stop paths use hyphenated names, unlike the underscored spot ones, so keep
    /// each spelling exactly as shown.
    /// </summary>
    public const string UrlPlaceStop = "api/v4/order/stop_market";
    public const string UrlPlaceStopLimit = "api/v4/order/stop_limit";
    public const string UrlPlaceCollateralStopLimit = "api/v4/order/collateral/stop-limit";
    public const string UrlPlaceCollateralStop = "api/v4/order/collateral/trigger-market";

    /// <summary>
    /// Cancelling and listing orders each have a single path, with no collateral variant.
    /// </summary>
    public const string UrlCancelOrder = "api/v4/order/cancel";
    public const string UrlOrders = "api/v4/orders";

    public const string UrlAccountInfo = "api/v4/collateral-account/summary";
    public const string UrlSetLeverage = "api/v4/collateral-account/leverage";
    public const string UrlPositions = "api/v4/collateral-account/positions/open";
}
