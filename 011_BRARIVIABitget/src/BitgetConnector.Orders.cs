/*
 * Builds Bitget order requests from a connector Order, sends them and checks the reply, for both
 * placing and cancelling orders. SendNewOrderAsync picks a trigger-order or plain-order payload by
 * order type, serializes it to JSON, switches to the connector thread, then posts it through
 * PlaceTriggerOrderAsync or PlaceOrderAsync depending on IsStopOrder. CancelStopOrderAsync builds
 * a matching cancel payload and sends it. It then either passes the one stop order to ProcessOrder
 * or reloads every order through RefreshAllOrders. Both methods throw HttpRequestException when
 * the reply does not signal success.
 */
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;
using BRARIVIA.Bitget.Common;
using BRARIVIA.Bitget.RestMessages;

namespace BRARIVIA.Bitget
{
    public partial class BitgetConnector : AsyncConnector<string, string>
    {
        /// <inheritdoc />
        public override async Task SendNewOrderAsync(Order order,
            CancellationToken ct)
        {
            var side = order.Direction == OrderDirections.Buy ? "buy" : "sell";
            var postOnly = false;

            // PostOnly from BitgetOrderFlags replaces the TimeInForce mapping with "post_only" in
            // both payloads, so an unsupported TimeInForce no longer throws when it is set.
            if (order.ExtendedOptions is BitgetOrderFlags flags)
            {
                postOnly = flags.PostOnly;
            }

            object orderRequest;

            // Stop becomes a trigger order that executes at market, and StopLimit one that
            // executes at order.Price. Size uses QuantityToFill unless it is zero, then Unfilled:
            // QuantityToFill 0 and Unfilled 3 sends "3". Invariant culture keeps a dot separator,
            // so 0.5 is "0.5" in any locale.
            if (order.Type is OrderTypes.Stop or OrderTypes.StopLimit)
            {
                orderRequest = new BitgetPlaceTriggerOrder
                {
                    Side = side,
                    TriggerPrice = order.TriggerPrice.ToString(CultureInfo.InvariantCulture),
                    ClientOid = order.ExtId.ToString(),
                    Symbol = order.Security.Code,
                    Size = order.QuantityToFill == 0 ? order.Unfilled.ToString(CultureInfo.InvariantCulture) : order.QuantityToFill.ToString(CultureInfo.InvariantCulture),
                    MarginCoin = order.Portfolio.DepoName,
                    TimeInForceValue = postOnly ? "post_only" : order.TimeInForce switch
                    {
                        TimeInForce.Day or TimeInForce.GTC => "gtc",
                        TimeInForce.PutOrCancel => "fok",
                        TimeInForce.IoC => "ioc",
                        _ => throw new ArgumentOutOfRangeException($"Unsupported TimeInForce {order.TimeInForce}")
                    },
                    OrderType = order.Type == OrderTypes.Stop ? "market" : "limit",
                    ExecutePrice = order.Type == OrderTypes.StopLimit ? order.Price.ToString(CultureInfo.InvariantCulture) : null
                };
            }
            else
            {

                // Only Limit and Market are accepted here, and any other type throws before
                // anything is sent. Market sends a null price.
                orderRequest = new BitgetPlaceOrder
                {
                    Side = side,
                    Price = order.Type == OrderTypes.Market ? null : order.Price.ToString(CultureInfo.InvariantCulture),
                    Symbol = order.Security.Code,
                    Size = order.QuantityToFill == 0 ? order.Unfilled.ToString(CultureInfo.InvariantCulture) : order.QuantityToFill.ToString(CultureInfo.InvariantCulture),
                    OrderType = order.Type switch
                    {
                        OrderTypes.Limit => "limit",
                        OrderTypes.Market => "market",
                        _ => throw new ArgumentOutOfRangeException(),
                    },
                    ClientOid = order.ExtId.ToString(),
                    MarginCoin = order.Portfolio.DepoName,
                    TimeInForceValue = postOnly ? "post_only" : order.TimeInForce switch
                    {
                        TimeInForce.Day or TimeInForce.GTC => "gtc",
                        TimeInForce.PutOrCancel => "fok",
                        TimeInForce.IoC => "ioc",
                        _ => throw new ArgumentOutOfRangeException($"Unsupported TimeInForce {order.TimeInForce}")
                    }
                };
            }

            var body = JsonConvert.SerializeObject(orderRequest);

            await SwitchToConnectorThreadAsync();

            var isStopOrder = order.IsStopOrder();

            // The endpoint follows IsStopOrder rather than the Type check that chose the payload
            // above.
            var response = isStopOrder
                ? await PlaceTriggerOrderAsync(body)
                : await PlaceOrderAsync(body);

            // Only the exact text "success" counts as accepted, and anything else throws with the
            // order attached.
            if (response.Msg != "success")
            {
                throw new HttpRequestException($"Order execution error: {response.Msg} - {order}");
            }

            // On demo accounts, an accepted stop order is looked up by its client id. The callback
            // copies the exchange OrderId onto it only when ProcessOrder passes true as its first
            // argument.
            if (isStopOrder && ApiSettings.DemoAccount)
            {
                ProcessOrder(order.Portfolio.AccountID, order.Security.Instrument, GetExtensedOrderId(response.Data.ClientOid), (isNew, o) =>
                {
                    if (isNew)
                    {
                        o.Id = response.Data.OrderId.ToString();
                    }
                });
            }
        }

        internal async Task CancelStopOrderAsync(Order order)
        {
            var isStopOrder = order.IsStopOrder();
            object request;

            if (isStopOrder)
            {
                request = new BitgetCancelTriggerOrder
                {
                    Symbol = order.Security.Code,
                    MarginCoin = order.Portfolio.DepoName,
                    OrderId = order.Id,
                    PlanType = "normal_plan"
                };
            }
            else
            {
                // A plain cancel reuses BitgetPlaceOrder and fills only symbol, margin coin and
                // Id.
                request = new BitgetPlaceOrder
                {
                    Symbol = order.Security.Code,
                    MarginCoin = order.Portfolio.DepoName,
                    Id = order.Id
                };
            }

            // Unlike SendNewOrderAsync, the request goes out before the switch to the connector
            // thread.
            var response = await SendCancelRequestAsync(JsonConvert.SerializeObject(request), isStopOrder);

            await SwitchToConnectorThreadAsync();

            // This throws only when both Msg is not "success" and Code is not "00000", so either
            // one alone counts as success.
            if (response.Msg != "success" && response.Code != "00000")
            {
                throw new HttpRequestException($"Order cancellation error: {response.Msg} - {order}");
            }

            if (isStopOrder)
            {
                // A stop order is passed by ExtId to ProcessOrder with an empty callback and
                // returns early. Other orders fall through to a full RefreshAllOrders.
                ProcessOrder(order.Portfolio.AccountID, order.Security.Instrument, order.ExtId, (_, _) => { });
                return;
            }

            await RefreshAllOrders();
        }
    }
}
