namespace BRARIVIA.Bybit.Rest;

using System;
using System.Net.Http;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Bybit.Messages;
using BRARIVIA.Bybit.Models;

/// <summary>
/// Paths of the exchange's REST API that the connector asks.
/// </summary>
public static class BybitWsApi
{
    public const string ServerTime = "/v2/public/time";
    public const string Symbols = "/v2/public/symbols";
    public const string RiskLimit = "/v2/public/risk-limit/list";
    public const string ApiKey = "/v2/private/account/api-key";
    public const string WalletBalance = "/v2/private/wallet/balance";
    public const string OrderCreate = "/v2/private/order/create";
    public const string OrderCancel = "/v2/private/order/cancel";
    public const string OrderList = "/v2/private/order/list";
    public const string StopOrderCreate = "/v2/private/stop-order/create";
    public const string StopOrderList = "/v2/private/stop-order/list";
    public const string PositionList = "/v2/private/position/list";
    public const string LinearPositionList = "/private/linear/position/list";
    public const string Leverage = "/v2/private/position/leverage/save";
    public const string SwitchIsolated = "/v2/private/position/switch-isolated";
    public const string PositionMargin = "/v2/private/position/change-position-margin";
}

/// <summary>
/// Answer to the api key request.
/// </summary>
public class ApiKeyResponseRoot : BybitWebResponse<BybitApiKeyInfo[]>
{
}

/// <summary>
/// Sends the connector's REST requests: private ones signed with its key, and reads the answer's JSON.
/// </summary>
public class BybitRestClient
{
    private readonly BybitConnector connector;
    private readonly HttpClient httpClient;

    public BybitRestClient(BybitConnector connector, HttpClient httpClient)
    {
        this.connector = connector;
        this.httpClient = httpClient;
    }

    public Uri BaseUri => new Uri(connector.RestUrl);

    public Task<T> PublicRequest<T>(HttpRequestMessage request) => SendAsync<T>(request);

    public Task<T> PrivateRequest<T>(HttpRequestMessage request)
    {
        connector.SignRequest(request);
        return SendAsync<T>(request);
    }

    private async Task<T> SendAsync<T>(HttpRequestMessage request)
    {
        var url = request.RequestUri.GetLeftPart(UriPartial.Path);
        using var response = await httpClient.SendAsync(request).ConfigureAwait(false);
        var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
            throw new BybitRestApiException($"{(int)response.StatusCode} {response.ReasonPhrase}", (int)response.StatusCode, url);

        return JsonConvert.DeserializeObject<T>(text);
    }
}

public static class UriExtensions
{
    /// <summary>The address with its path replaced by <paramref name="path"/>.</summary>
    public static Uri WithPath(this Uri uri, string path) => new Uri(uri, path);
}

/// <summary>
/// Places and cancels orders through the connector's requests.
/// </summary>
public class BybitOrdersService
{
    private readonly BybitConnector connector;

    public BybitOrdersService(BybitConnector connector)
    {
        this.connector = connector;
    }

    /// <summary>
    /// Places the order; false when the exchange refused it (the order has then failed with the
    /// exchange's message).
    /// </summary>
    public async Task<bool?> CreateOrderAsync(Order order)
    {
        // The order goes out under its ExtId as the link id, by which the streams name it too.
        order.Id ??= order.ExtId.ToString();
        await connector.SendOrderRequestAsync(order).ConfigureAwait(false);
        return order.State != OrderStates.Failed;
    }

    /// <summary>
    /// Cancels the order; an order the exchange does not know throws <see cref="NoSuchOrderException"/>.
    /// </summary>
    public Task<bool?> CancelOrderAsync(Order order) => connector.CancelOrderRequestAsync(order);
}

/// <summary>
/// Changes the margin of positions through the connector's requests.
/// </summary>
public class BybitPositionsService
{
    private readonly BybitConnector connector;

    public BybitPositionsService(BybitConnector connector)
    {
        this.connector = connector;
    }

    public Task ChangeMarginType(Position position, bool isolated, decimal leverage)
        => connector.ChangeMarginAsync(position, leverage, isolated);

    public Task ChangeIsolatedMarginAsync(Position position, decimal value)
        => connector.ChangeIsolatedMarginAsync(position, value);
}
