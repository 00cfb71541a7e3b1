/*
 * Sends REST requests and turns their JSON replies into typed objects. It also shuts down a
 * dropped connection and reports it, and applies balance, blocked-balance and order push data to
 * portfolios and orders. The balance updaters and the disconnect routine first move onto the
 * connector thread with SwitchToConnectorThreadAsync, and only then touch shared state such as
 * portfolios, the positions list and the order-book builder. UpdateFromResponse maps the
 * exchange's order side, type, state and amounts onto the connector's order model.
 */
namespace BRARIVIA.Whitebit;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

using RestMessages;
using WsMessages.Pushes;

using static WhitebitExtensions;
using WsOrderState = WsMessages.Enums.WsOrderState;
using WsOrderType = WsMessages.Enums.WsOrderType;
using WsOrderSide = WsMessages.Enums.WsOrderSide;

/// <summary>
/// Whitebit exchange connection provider.
/// </summary>
public partial class WhitebitConnector : AsyncConnector<string, string>
{
    private async Task<T?> RequestAsync<T>(HttpMethod method, string url, string? body = null, bool isSigned = true)
    {
        // Signed requests are built by CreateSignedRequest, which also receives the body. The JSON
        // content is attached afterwards in both the signed and the unsigned case.
        var request = isSigned ? CreateSignedRequest(method, url, body) : new HttpRequestMessage(method, url);

        if (body != null)
        {
            request.Content = new StringContent(body, Encoding.UTF8, "application/json");
        }

        // The URL is read before the try block so that both catch clauses can include it in their
        // messages.
        string requestUrl = request.RequestUri.ToString();
        this.LogDebug("Sending {Method} request to {Url}", method.ToString(), requestUrl);

        try
        {
            var stopwatch = Stopwatch.StartNew();
            var response = await httpClient.SendAsync(request).ConfigureAwait(false);
            stopwatch.Stop();

            string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            this.LogDebug("{Method} {Url} response: {Response} ({Elapsed} ms)", method.ToString(), requestUrl, content,
                stopwatch.ElapsedMilliseconds);

            // The HTTP status code is not checked here, so whatever body comes back is
            // deserialized into T, error replies included.
            var result = JsonConvert.DeserializeObject<T>(content);
            this.LogDebug("Deserialized response: {@Response}", result);

            return result;
        }
        catch (HttpRequestException ex)
        {
            // Transport failures are rewrapped with only the original message. Every other
            // failure, including JSON parse errors, also gets the method and URL.
            throw new Exception("Request error: " + ex.Message, ex);
        }
        catch (Exception ex)
        {
            throw new Exception($"Request failed. Method: {method}, url: {requestUrl}, error: {ex.Message}", ex);
        }
    }

    private async void ScheduleReconnectAsync(bool connectionFailed)
    {
        // An Offline status means teardown has already started, so repeated calls return here and
        // do nothing.
        if (connectionStatus == WhitebitConnectionStatus.Offline)
        {
            return;
        }

        // This is computed before the status is overwritten. For example, status Working with
        // connectionFailed false still yields true.
        bool reconnecting = connectionStatus == WhitebitConnectionStatus.Working || connectionFailed;
        // The status is set before the await, so calls that arrive during the thread switch stop
        // at the guard above.
        connectionStatus = WhitebitConnectionStatus.Offline;

        await SwitchToConnectorThreadAsync();
        
        // A stored exception is raised once and then cleared, so a later disconnect does not
        // report it again.
        if (lastException != null)
        {
            connectionStatus = WhitebitConnectionStatus.Offline;
            RaiseError(lastException);
            lastException = null;
        }

        CloseSockets();

        // Books are cleared so that, after any reconnect, they are rebuilt from new data rather
        // than stale levels.
        domBuilder.Clear();

        OnDisconnected(reconnecting);
    }

    private async Task UpdatePortfolioBalancesAsync(Dictionary<string, decimal> balancesDict)
    {
        await SwitchToConnectorThreadAsync();

        foreach (var (currency, amount) in balancesDict)
        {
            // Each balance is placed in a futures portfolio whose id is the currency's portfolio
            // code plus an underscore and the futures board constant. That id is used both as the
            // portfolio id and as its name argument.
            string portfolioId = BuildPortfolioCode(currency) + "_" + WhitebitConstants.Boards.Futures;

            ProcessPortfolio(
                portfolioId,
                portfolioId,
                portfolio =>
                {
                    portfolio.Balance = amount;

                    Position[] posForId(Portfolio target)
                    {
                        return Positions.Where(p => p.Portfolio.AccountID == target.AccountID).ToArray();
                    }

                    // Blocked margin is the sum of Risk.Margin over positions with the same
                    // AccountID, with a missing Risk counting as 0. Example: balance 100 and
                    // margins 10 and 5 give blocked 15 and available 85.
                    if (posForId(portfolio) is { Length: >0 } positions)
                    {
                        portfolio.BlockedMargin = positions.Sum(p => p.Risk?.Margin ?? 0);
                        portfolio.BalanceAvailable = portfolio.Balance - portfolio.BlockedMargin;
                    }
                    else
                    {
                        portfolio.BlockedMargin = 0.0m;
                        portfolio.BalanceAvailable = portfolio.Balance;
                    }
                });
        }
    }

    void UpdateFromResponse(ref Order destOrder, WsOrder srcOrder, Security security, WsOrderState state)
    {
        destOrder.Id = $"{srcOrder.Id}";
        // Mtime is in seconds and is converted with SecondsToUnix.
        destOrder.Time = WhitebitExtensions.SecondsToUnix(srcOrder.Mtime);
        destOrder.Direction = srcOrder.Side switch
        {
            WsOrderSide.Sell => OrderDirections.Sell,
            WsOrderSide.Buy => OrderDirections.Buy,
            _ => throw new ArgumentOutOfRangeException($"Unsupported order side {srcOrder.Side}")
        };
        // Any side, type or state not listed throws ArgumentOutOfRangeException, and fields
        // assigned before that point stay written into destOrder.
        destOrder.Type = srcOrder.Type switch
        {
            WsOrderType.Limit or WsOrderType.ConditionalLimit or WsOrderType.MarginMarket =>
                OrderTypes.Limit,
            WsOrderType.Market or WsOrderType.MarginTriggerStopMarket or WsOrderType.BuyMarket =>
                OrderTypes.Market,
            WsOrderType.StopLimit or WsOrderType.MarginStopLimit =>
                OrderTypes.StopLimit,
            WsOrderType.StopMarket or WsOrderType.ConditionalMarket or WsOrderType.MarginStop => OrderTypes.Stop,
            _ => throw new ArgumentOutOfRangeException($"Unsupported order type {srcOrder.Type}")
        };
        // Only limit and stop-limit orders carry a price; market and stop orders get 0.
        destOrder.Price = destOrder.Type switch
        {
            OrderTypes.Limit or OrderTypes.StopLimit => WhitebitExtensions.StrToDecimal(srcOrder.Price),
            _ => 0.0m
        };

        destOrder.TriggerPrice = WhitebitExtensions.StrToDecimal(srcOrder.ActivationPrice);
        // For buy stop orders outside the spot board, Amount and Left are passed to
        // OnConvertCurrency from quote to base currency, using the trigger price.
        if (destOrder.Type == OrderTypes.Stop && destOrder.Direction == OrderDirections.Buy &&
            security.Exchange != WhitebitConstants.Boards.Spot)
        {
            destOrder.QuantityToFill = OnConvertCurrency(security, security.QuoteCurrency,
                security.BaseCurrency, WhitebitExtensions.StrToDecimal(srcOrder.Amount), destOrder.TriggerPrice);

            destOrder.Unfilled = OnConvertCurrency(security, security.QuoteCurrency,
                security.BaseCurrency, WhitebitExtensions.StrToDecimal(srcOrder.Left), destOrder.TriggerPrice);
        }
        else
        {
            destOrder.QuantityToFill = WhitebitExtensions.StrToDecimal(srcOrder.Amount);
            destOrder.Unfilled = WhitebitExtensions.StrToDecimal(srcOrder.Left);
        }

        // Pending and Executed both count as active, and only Finished becomes Filled.
        destOrder.State = state switch
        {
            WsOrderState.Pending or WsOrderState.Executed => OrderStates.Active,
            WsOrderState.Finished => OrderStates.Filled,
            _ => throw new ArgumentOutOfRangeException($"Unsupported order state {state}")
        };
    }

    /// <summary>
    /// Updates portfolios from the received balances.
    /// </summary>
    private async Task UpdateBlockedBalanceAsync(Dictionary<string, BalanceInfo> balancesDict)
    {
        await SwitchToConnectorThreadAsync();

        foreach (var (symbol, info) in balancesDict)
        {
            // Each symbol's entry is handed to ProcessBalance in dictionary order, on the
            // connector thread.
            ProcessBalance(symbol, info);
        }
    }
}
