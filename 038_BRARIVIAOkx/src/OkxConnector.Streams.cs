/*
 * Connects this connector to OKX over websockets and REST. It opens sockets, reacts to socket
 * errors, subscribes instruments to market-data channels, submits orders, and copies OKX order
 * data onto the platform's Order and position objects. ConnectWsAsync stores a
 * TaskCompletionSource in _socketTasks under the client, and its await ends only when something
 * completes that source. SendOrder passes OrderStreamProcessing to SendPrivateRequest as the
 * callback that fills the Order from the exchange reply.
 */
using System.Globalization;
using OBVENO.DataFeedsCore;
using BRARIVIA.Okx.RestMessages;
using BRARIVIA.Okx.WsMessages;
using BRARIVIA.Okx.WsMessages.Pushes;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;
using SubscriptionType = OBVENO.DataFeedsCore.SubscriptionType;

namespace BRARIVIA.Okx;

public partial class OkxConnector : AsyncConnector<string, string>
{
    public async Task<ObvenoWebSocket> ConnectWsAsync(ObvenoWebSocket client, string path)
    {
        // The limiter wait runs before the credential checks, so a call that then throws has
        // already waited on it.
        await _connectionLimiter.WaitAsync(1);

        if (string.IsNullOrWhiteSpace(ApiSettings.Key))
            throw new ArgumentNullException("Empty API Key");

        if (string.IsNullOrWhiteSpace(ApiSettings.Secret))
            throw new ArgumentNullException("Empty Secret Key");

        var connectTcs = new TaskCompletionSource<ObvenoWebSocket>();

        try
        {
            LogWarn(client, "Connecting to " + path);

            // The source is registered before StartClient so that a connect event raised straight
            // away can find it.
            _socketTasks.TryAdd(client, connectTcs);

            client.StartClient(path);

            return await connectTcs.Task;
        }
        catch (Exception e)
        {
            LogError(client, "WebSocket connect failed", e);
            // Faulting the source makes the await below rethrow the error to the caller instead of
            // returning a socket.
            connectTcs.SetException(e);
        }

        return await connectTcs.Task;
    }

    public override async void OnError(ObvenoWebSocket client, Exception exception)
    {
        if (exception is TaskCanceledException)
            return; // TaskCanceled ignored

        LoggerHelper.LogError(this, "WebSocket error: " + exception.Message, exception.InnerException ?? exception, true);

        // Public sockets are stopped with true and leave at once, so they never reach the
        // reconnect logic below.
        if (client is OkxPublicWebsocket publicWebsocket)
        {
            await publicWebsocket.Stop(true);
            return;
        }

        // Only IOException or HttpRequestException as the inner exception triggers
        // HandleDisconnect(true); any other error is just logged.
        if (exception.Message.Contains("Op [ping] failed"))
            await client.StopAsync(); // Don't reconnect if fails
        else
            switch (exception.InnerException)
            {
                // Reconnect if requires
                case IOException:
                case HttpRequestException:
                    HandleDisconnect(true);
                    break;
            }
    }

    protected bool PositionStreamProcessing(OkxOrder okxOrder, ISecurityPositionManager p)
    {
        // Only the fifth argument, the order's Pnl parsed as decimal, is supplied; every other
        // argument is null, and Update's result is returned.
        return p.Update(null, null, null, okxOrder.Pnl.StrToDecimal(), null, null, null);
    }

    protected void OrderStreamProcessing(string reqId, OkxOrder okxOrder, Order o)
    {
        o.Id = okxOrder.OrdId;
        // CTime is read as Unix milliseconds; if it fails to parse, GetValueOrDefault gives 0,
        // which is the Unix epoch.
        o.Time = okxOrder.CTime.ToInt64(NumberStyles.Integer, null).GetValueOrDefault().FromUnixTimestampMs();
        o.Direction = okxOrder.Side switch
        {
            "buy" => OrderDirections.Buy,
            "sell" => OrderDirections.Sell,
            _ => throw new ArgumentOutOfRangeException(okxOrder.Side)
        };
        // Post-only, fok and ioc orders all map to Limit, and any other OrdType throws.
        o.Type = okxOrder.OrdType switch
        {
            "market" => OrderTypes.Market,
            "limit" or "post_only" or "fok" or "ioc" => OrderTypes.Limit,
            _ => throw new ArgumentOutOfRangeException("Unsupported order type: " + okxOrder.OrdType)
        };

        // Market orders always get price 0, whatever Px holds.
        o.Price = o.Type == OrderTypes.Market ? 0m : okxOrder.Px.StrToDecimal();
        o.QuantityToFill = okxOrder.Sz.StrToDecimal();
        o.State = okxOrder.State switch
        {
            "live" or "partially_filled" => OrderStates.Active,
            "filled" or "canceled" => OrderStates.Done,
            _ => throw new ArgumentOutOfRangeException($"Order state {okxOrder.State} is wrong")
        };

        // For example, Sz "5" with AccFillSz "2" gives Unfilled 3.
        o.Unfilled = o.QuantityToFill - okxOrder.AccFillSz.StrToDecimal();

        o.Parent = okxOrder;

        // A canceled post-only order with UserExtId 0 is reported through RaiseOrder with a cancel
        // message.
        if (okxOrder.OrdType == "post_only" && okxOrder.State == "canceled" && o.UserExtId == 0)
            RaiseOrder(o, "Order " + okxOrder.OrdId + " was canceled", false);
    }

    protected async void OnSubscribe(Security security, SubscriptionType type, bool on)
    {
        await SwitchToConnectorThreadAsync();

        // Each flag in the combined type gets its own request and send, so MarketDepth|Trades
        // produces two messages.
        foreach (var subscriptionType in type.GetFlags())
        {
            var request = new WsSubscriptionRequest
            {
                Operation = on ? "subscribe" : "unsubscribe",
                Args = new List<IWsRequest>
                {
                    new WsInstrumentSubscription
                    {
                        Channel = subscriptionType switch
                        {
                            SubscriptionType.None => throw new ArgumentOutOfRangeException(nameof(type), subscriptionType,
                                "Should be checked by .GetFlags()"),
                            SubscriptionType.MarketDepth => "books5",
                            SubscriptionType.Trades => "trades",
                            SubscriptionType.MarkPrice => "mark-price",
                            _ => throw new ArgumentOutOfRangeException(nameof(subscriptionType), subscriptionType, null)
                        },
                        InstId = security.Code
                    }
                }
            };

            // For depth on the OKX exchange, a tickers channel is added to the same request.
            if (subscriptionType == SubscriptionType.MarketDepth && security.Exchange == "OKX")
            {
                request.Args.Add(new WsInstrumentSubscription
                {
                    Channel = "tickers",
                    InstId = security.Code,
                });
            }

            // Live, non-demo crypto subscriptions also add index-tickers.
            if (!ApiSettings.DemoAccount && security.Type == SecType.Crypto)
            {
                request.Args.Add(new WsInstrumentSubscription
                {
                    Channel = "index-tickers",
                    InstId = security.Code,
                });
            }

            await OpenSubscensions(request.Args);

            // The request goes to the last socket in _websockets, after OpenSubscensions has
            // handled the channel list.
            var publicWebsocket = _websockets[_websockets.Count - 1];

            await publicWebsocket.WaitWsRequestAsync(false);

            SendMessage(request, publicWebsocket);
        }
    }

    public async Task SendOrder(Order order)
    {
        await SwitchToConnectorThreadAsync();

        var req = OrderReq.Create(order);

        // If OrderReq.Create returns null, nothing is sent and nothing is logged.
        if (req == null)
            return;

        var reqResult = await SendPrivateRequest<OkxOrder, OrderReqResponse>("trade/order", HttpMethod.Post, req, OrderStreamProcessing, allowCreate: true, order);

        // Success means sCode "0" with an empty sMsg; a null result also counts as success.
        var isSuccess = reqResult is { sCode: "0", sMsg: "" } or null;

        this.LogInfo(isSuccess
            ? $"Order submitted successfully {reqResult}"
            : $"Sending order {order.Security.Code} failure {reqResult?.sCode}/{reqResult?.sMsg}");
    }
}
