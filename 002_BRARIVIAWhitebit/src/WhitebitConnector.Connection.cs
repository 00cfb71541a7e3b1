namespace BRARIVIA.Whitebit;

using System.Net.Http;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using OBVENO.DataFeedsCore;
using BRARIVIA.Whitebit.RestMessages;
using BRARIVIA.Whitebit.RestMessages.Queries;
using Utils.Common;
using Utils.Common.Logging;

/// <summary>
/// What the connector's other files call and no file holds: the steps of the connection's course (the
/// account's sync, the balances, the market list, the hourly funding), the REST requests of the open orders
/// and the funding, the market-data helpers of the subscription, and the bodies of the state machines whose
/// MoveNext the decompiled WhitebitConnector.StateMachines.cs lacks.
/// </summary>
public partial class WhitebitConnector
{
    private const string USDT = "USDT";
    /// <summary>A perpetual market's quote currency.</summary>
    private const string PERP = USDT;
    /// <summary>Separates the prefix of a client order id ("ID-{ExtId}") from the order's ExtId.</summary>
    private const string Delim = "-";
    private const int IDLE = 0;

    /// <summary>Margins of positions kept per (account, market) besides the platform's positions.</summary>
    private readonly Dictionary<(string, string), PositionRisk> _portfolioValue = new();

    private long nextNonce => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    /// <summary>Starts connecting (the base marks the connector as connecting) and points the REST client at the address set.</summary>
    private void ConnectInternal()
    {
        base.OnConnect();

        if (httpClient.BaseAddress?.OriginalString != ApiSettings.RestUrl + "/api/")
            httpClient.BaseAddress = new Uri(ApiSettings.RestUrl + "/api/");
        WhitebitRequests.BaseAddress = ApiSettings.RestUrl;
    }

    /// <summary>
    /// Adds or updates a market's security; one the handler cannot make is logged and left out (null), and the
    /// other markets go on.
    /// </summary>
    private Security TryAddSecurity<T>(string securityId, string code, string exchange, T data, Action<T, bool, Security> handler)
    {
        try
        {
            return ProcessSecurity(securityId, code, data, handler);
        }
        catch (Exception ex)
        {
            this.LogError($"Market {code} not listed: {ex.Message}", ex);
            return null;
        }
    }

    /// <summary>The platform's leverage setting: the account's leverage (<see cref="ChangeLeverageAsync"/>).</summary>
    protected override Task OnChangeMarginParametersAsync(Position position, bool? isolated, decimal? leverage)
        => ChangeLeverageAsync(leverage);

    /// <summary>The account's state at the start of a session (<see cref="AccountSyncStateMachine"/>).</summary>
    private Task PrepareSessionAsync()
    {
        var machine = new AccountSyncStateMachine { Builder = AsyncTaskMethodBuilder.Create(), Connector = this, State = -1 };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

    /// <summary>The funding of the futures (<see cref="FuturesStateMachine"/>).</summary>
    private Task CloseSessionAsync()
    {
        var machine = new FuturesStateMachine { Builder = AsyncTaskMethodBuilder.Create(), Connector = this, State = -1 };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

    /// <summary>Repeats <see cref="CloseSessionAsync"/> every hour until the connection ends (<see cref="PollingStateMachine"/>).</summary>
    private void RunReconnectLoop()
    {
        var machine = new PollingStateMachine { Builder = AsyncVoidMethodBuilder.Create(), Connector = this, State = -1 };
        machine.Builder.Start(ref machine);
    }

    /// <summary>Answers a search from the securities known (<see cref="SecuritySearchStateMachine"/>).</summary>
    private Task RaiseSearchResultAsync(SecurityFilter filter)
    {
        var machine = new SecuritySearchStateMachine { Builder = AsyncTaskMethodBuilder.Create(), Connector = this, Filter = filter, State = -1 };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

    /// <summary>The available balance of each currency of the trade account.</summary>
    private async Task<Dictionary<string, decimal>> GetBalancesAsync(string ticker)
    {
        var body = new RequestBody { Request = "/" + RestUrls.UrlBalance, StringBody = JsonConvert.SerializeObject(new { request = "/" + RestUrls.UrlBalance, ticker, nonce = nextNonce }) };
        var balances = await SendHttpRequestAsync<Dictionary<string, BalanceInfo>>(HttpMethod.Post, body.Request, false, body.StringBody);
        return (balances ?? new()).ToDictionary(pair => pair.Key, pair => pair.Value.Available.StrToDecimal());
    }

    /// <summary>The exchange's markets, each as a security.</summary>
    private async Task LoadInstrumentsAsync()
    {
        var instruments = await RequestAsync<WhitebitInstrument[]>(HttpMethod.Get, "/" + RestUrls.UrlMarkets, isSigned: false);
        await SwitchToConnectorThreadAsync();

        foreach (var instrument in instruments ?? [])
            ProcessInstrument(instrument);
    }

    private Task<WhitebitOrder[]> GetOrdersAsync(OrderRequest request)
        => SendHttpRequestAsync<WhitebitOrder[]>(HttpMethod.Post, request.Request, false, request.StringBody)
            .ContinueWith(task => task.Result ?? []);

    private Task<FuturesResponse> GetFuturesAsync()
        => RequestAsync<FuturesResponse>(HttpMethod.Get, "/" + RestUrls.UrlFutures, isSigned: false);

    /// <summary>Asks the cancellation of an order again, by its exchange id.</summary>
    private void SendCancelOrder(string orderId, bool retry)
    {
        if (Orders.FirstOrDefault(order => order.Id == orderId) is { } order)
            CancelOrder(order);
    }

    /// <summary>Publishes the book made from a depth snapshot and its best bid and ask.</summary>
    private void NewValues(ICollection<MarketDepth> asks, ICollection<MarketDepth> bids, Security security,
        IEnumerable<decimal> keyBidsToUpdate, IEnumerable<decimal> keyAsksToUpdate, MarketDepth bestBid, MarketDepth bestAsk)
    {
        var time = DateTime.UtcNow;
        var depths = bids.Where(depth => keyBidsToUpdate.Contains(depth.Price))
            .Concat(asks.Where(depth => keyAsksToUpdate.Contains(depth.Price)))
            .Select(depth => new MarketDepth { Price = depth.Price, Volume = depth.Volume, Type = depth.Type, Time = time, Security = security })
            .ToList();
        ProcessMarketDepths(security, _ => depths);

        if (bestBid.Price != 0)
            ProcessBestBidAsk(security, time, MarketDataType.Bid, bestBid.Price, bestBid.Volume, string.Empty);
        if (bestAsk.Price != 0)
            ProcessBestBidAsk(security, time, MarketDataType.Ask, bestAsk.Price, bestAsk.Volume, string.Empty);
    }

    private void NewMarketData(Security security, MarketDataArg data)
    {
        security.LastTradePrice = (decimal?)data.LastTradePrice;
        RaiseSecurityChanged(security);
    }

    /// <summary>The outcome of a depth check, as a subscription's callback gets it.</summary>
    private enum Process
    {
        SUCCESS,
        DO_NOTHING,
        ERROR,
    }

    private sealed class MarketDataArg
    {
        public DateTime Timestamp;
        public dynamic LastTradePrice;
    }

    /// <summary>Fills a security from a market of the exchange's list.</summary>
    private sealed class InstrumentContext
    {
        public WhitebitInstrument Instrument;
        public string InstrumentType;
        public string Exchange;
        public string Name;

        internal void ApplyInstrument(WhitebitInstrument instrument, bool isNew, Security security)
        {
            security.Exchange = Exchange;
            security.Parent = instrument;
        }
    }

    /// <summary>The leverage set for the account, applied to the risk of each collateral position.</summary>
    private sealed class CollateralTracker
    {
        public WhitebitConnector Connector;
        public decimal Leverage;

        internal bool ApplyRiskSettings(bool isNew, ISecurityPositionManager manager)
        {
            var risk = (PositionRisk)manager.Position.Risk ?? Connector.CreateMarginSettings();
            return manager.Update(null, null, null, null, null, null, risk with { Leverage = Leverage });
        }
    }

    /// <summary>The positions a sync waits for.</summary>
    private sealed class AwaitingPositions
    {
        public WhitebitConnector Connector;
        public List<Position> Positions;
    }

    private sealed partial class OrderContext
    {
        internal void MapOrder(bool isNew, Order order)
        {
            Connector.UpdateFromResponse(ref order, Order, Security, OrderState);
        }
    }

    private partial struct AccountSyncStateMachine
    {
        public int State;
        public AsyncTaskMethodBuilder Builder;
        public WhitebitConnector Connector;
        private TaskAwaiter<AccountInfoResponse> accountAwaiter;
        private SynchronizationContextAwaiter contextAwaiter;
    }

    private partial struct FuturesStateMachine
    {
        void IAsyncStateMachine.MoveNext()
        {
            var connector = Connector;
            try
            {
                if (State != 1)
                {
                    if (State != 0)
                    {
                        futuresAwaiter = connector.GetFuturesAsync().GetAwaiter();
                        if (!futuresAwaiter.IsCompleted)
                        {
                            State = 0;
                            Builder.AwaitUnsafeOnCompleted(ref futuresAwaiter, ref this);
                            return;
                        }
                    }

                    State = -1;
                    futuresResponse = futuresAwaiter.GetResult();
                    // The funding is set on the connector's thread.
                    contextAwaiter = connector.SwitchToConnectorThreadAsync().GetAwaiter();
                    if (!contextAwaiter.IsCompleted)
                    {
                        State = 1;
                        Builder.AwaitOnCompleted(ref contextAwaiter, ref this);
                        return;
                    }
                }

                State = -1;
                contextAwaiter.GetResult();
                foreach (var info in futuresResponse?.Result ?? [])
                    connector.ProcessSecurity(info.TickerId, new FundingUpdater { FuturesData = info }.ApplyFunding);
            }
            catch (Exception exception)
            {
                State = -2;
                Builder.SetException(exception);
                return;
            }

            State = -2;
            Builder.SetResult();
        }
    }

    private partial struct PlaceOrderStateMachine
    {
        void IAsyncStateMachine.MoveNext()
        {
            try
            {
                if (State != 0)
                {
                    configuredAwaiter = Connector.PlaceOrderAsync(Request).ConfigureAwait(false).GetAwaiter();
                    if (!configuredAwaiter.IsCompleted)
                    {
                        State = 0;
                        Builder.AwaitUnsafeOnCompleted(ref configuredAwaiter, ref this);
                        return;
                    }
                }

                State = -2;
                Builder.SetResult(configuredAwaiter.GetResult());
            }
            catch (Exception exception)
            {
                State = -2;
                Builder.SetException(exception);
            }
        }
    }

    private partial struct AccountInfoStateMachine
    {
        void IAsyncStateMachine.MoveNext()
        {
            try
            {
                if (State != 0)
                {
                    configuredAwaiter = Connector.GetAccountInfoAsync().ConfigureAwait(false).GetAwaiter();
                    if (!configuredAwaiter.IsCompleted)
                    {
                        State = 0;
                        Builder.AwaitUnsafeOnCompleted(ref configuredAwaiter, ref this);
                        return;
                    }
                }

                State = -2;
                Builder.SetResult(configuredAwaiter.GetResult());
            }
            catch (Exception exception)
            {
                State = -2;
                Builder.SetException(exception);
            }
        }
    }

    private partial struct BalancesStateMachine
    {
        void IAsyncStateMachine.MoveNext()
        {
            try
            {
                if (State != 0)
                {
                    configuredAwaiter = Connector.GetMarketPricesAsync().ConfigureAwait(false).GetAwaiter();
                    if (!configuredAwaiter.IsCompleted)
                    {
                        State = 0;
                        Builder.AwaitUnsafeOnCompleted(ref configuredAwaiter, ref this);
                        return;
                    }
                }

                State = -2;
                Builder.SetResult(configuredAwaiter.GetResult());
            }
            catch (Exception exception)
            {
                State = -2;
                Builder.SetException(exception);
            }
        }
    }
}

/// <summary>The boards a market trades on, as the market list names them.</summary>
public static class WhitebitConstants
{
    public static class Boards
    {
        public const string Spot = "spot";
        public const string Futures = "futures";
    }
}
