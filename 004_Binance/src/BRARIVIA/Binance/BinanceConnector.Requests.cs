namespace BRARIVIA.Binance;

using System;
using System.Threading.Tasks;

using OBVENO.DataFeedsCore;

using Common;

using Rest.Commands;

using Utils.Common;

/// <summary>
/// The connector's requests to the exchange: the REST client of each account, the listen keys of
/// the user data streams, what is loaded once a user data stream is open, depth snapshots, open
/// interest, and orders.
/// </summary>
public partial class BinanceConnector
{
    /// <summary>
    /// Registers the account's REST client and queues the server time request, which the client
    /// answers itself by correcting its clock for the signed requests after it.
    /// </summary>
    private void SendRequestGetServerTime(ApiTypes apiType, BinanceApiSettings apiSettings)
    {
        _commandDispatcher.RegisterProcessor(apiType,
            new BinanceRestClient(apiSettings.BaseRestAddress, apiSettings.Key, apiSettings.Secret));

        _commandDispatcher.CreateCommand<GetServerTime>(apiType, null);
    }

    /// <summary>
    /// Asks, for each enabled account, its exchange information (rate limits and securities) and
    /// then a listen key, whose answer opens the user data stream: the securities are known before
    /// the stream's reports come.
    /// </summary>
    private void InitUserDataStreamChannel()
    {
        foreach (var (apiType, apiSettings) in _apiSettings)
        {
            if (!apiSettings.IsEnabled)
                continue;

            _commandDispatcher.CreateCommand<GetExchangeInfo>(apiType, null);
            _commandDispatcher.CreateCommand<GetUserDataStreamId>(apiType, null);
        }
    }

    /// <summary>
    /// Closes the account's listen key, if it has one.
    /// </summary>
    private void DisposeListenKey(ApiTypes apiType)
    {
        var listenKey = _webSocketManager.TakeListenKey(apiType);

        if (listenKey == null)
            return;

        _commandDispatcher.CreateCommand<CloseUserDataStreamId>(apiType, c => c.ListenKey = listenKey);
    }

    /// <summary>
    /// The account's user data stream is open: its balances, positions, open orders and referral
    /// state are asked for.
    /// </summary>
    private void ProcessSocketConnected(ApiTypes apiType)
    {
        switch (apiType)
        {
            case ApiTypes.Spot:
                _commandDispatcher.CreateCommand<GetSpotAccountInfo>(apiType, null);
                _commandDispatcher.CreateCommand<GetSpotIfNewUserCommand>(apiType, c => c.BrokerId = OBVENOBinanceBrokerId.Spot);
                break;

            case ApiTypes.Margin:
                _commandDispatcher.CreateCommand<GetMarginAccountInfo>(apiType, null);
                break;

            case ApiTypes.Futures:
                _commandDispatcher.CreateCommand<GetFuturesLeverageBrackets>(apiType, null);
                _commandDispatcher.CreateCommand<GetFuturesAccountInfo>(apiType, null);
                _commandDispatcher.CreateCommand<GetFuturesIfNewUserCommand>(apiType, c => c.BrokerId = OBVENOBinanceBrokerId.Futures);
                break;
        }

        _commandDispatcher.CreateCommand<GetCurrentOpenOrders>(apiType, null);
    }

    /// <summary>
    /// The account's rate limits replace those it had, and each of its symbols becomes a security.
    /// </summary>
    private void ProcessExchangeInfo(ExchangeInfoResponse response)
    {
        var data = response.Data;

        if (data == null)
            return;

        _rateLimitManager.RemoveLimiters(response.ApiType);

        foreach (var rateLimit in data.RateLimits)
            _rateLimitManager.AddLimiter(response.ApiType, rateLimit);

        foreach (var symbol in data.Symbols)
            ProcessCryptoSecurity(response.ApiType, symbol);
    }

    /// <summary>
    /// Asks the book of one symbol; the symbol rides along to name the security of the answer.
    /// </summary>
    private void RequestDepthSnapshot(ApiTypes apiType, string symbol)
    {
        var code = symbol.ToUpperInvariant();

        _commandDispatcher.CreateCommand<GetDepthSnapshot>(apiType, c =>
        {
            c.Symbol = code;
            c.Limit = MarketDepthLimit;
            c.UserData = code;
        });
    }

    /// <summary>
    /// Asks the open interest of a futures security at once and then every
    /// OpenInterestPollInterval, as long as the security stays subscribed.
    /// </summary>
    private async Task GetTheFirstOpenInterestData(Security security)
    {
        while (_hashPriceCollection.ContainsKey(security.Code) && _commandDispatcher != null)
        {
            _commandDispatcher.CreateCommand<GetOpenInterest>(ApiTypes.Futures, c => c.Symbol = security.Code);

            await Task.Delay(OpenInterestPollInterval);
        }
    }

    /// <summary>
    /// Sends the order to its portfolio's account; the client order id is the broker prefix and
    /// the order's ExtId, which the order reports carry back.
    /// </summary>
    protected override void OnRegisterOrder(Order order)
    {
        var apiType = GetApiType(order.Portfolio);

        _commandDispatcher.CreateCommand<NewOrder>(apiType, c =>
        {
            c.Symbol = order.Security.Code;
            c.Side = order.Direction.ToOrderSide();
            c.Quantity = order.QuantityToFill;
            c.NewClientOrderId = apiType.GetBrokerPrefix() + order.ExtId.ToInvariantString();
            c.UserData = order.ExtId;

            ApplyOrderData(c, order, apiType);
        });
    }

    /// <summary>
    /// Cancels the order by the client order id it was sent with.
    /// </summary>
    protected override void OnCancelOrder(Order order, long extId)
    {
        var apiType = GetApiType(order.Portfolio);

        _commandDispatcher.CreateCommand<CancelOrder>(apiType, c =>
        {
            c.Symbol = order.Security.Code;
            c.OriginalClientOrderId = apiType.GetBrokerPrefix() + extId.ToInvariantString();
            c.UserData = extId;
        });
    }
}
