/*
 * Opens public Phemex websockets and applies account, order and position pushes to the connector's
 * portfolios. Once a socket connects, the pending connect task is completed and, if the socket
 * needs a reset, its recorded subscriptions are sent again. Hedged-contract pushes are applied in
 * order: account balances scaled per currency, then orders with their trades, then positions. Each
 * position recomputes open PnL for the matching portfolios and raises a change for its security.
 * Contract-account pushes update an existing portfolio using Resolution scaling, and limit orders
 * are cancelled through a REST request.
 */
#nullable enable

namespace BRARIVIA.Phemex
{
	using System;
	using System.Linq;
	using System.Threading.Tasks;

	using OBVENO.DataFeedsCore;

	using BRARIVIA.Okx;
	using BRARIVIA.Phemex.WsMessages;
	using BRARIVIA.Phemex.WsMessages.Pushes;

	using Utils.Common.Logging;
	using Utils.Common.Network;

	public partial class PhemexConnector : AsyncConnector<string, string>
	{
        private async Task CreateWsConnection()
        {
            // The new socket is appended and read back as the last element, and every handler is
            // attached before connecting so the Connected event reaches OnWebSocketConnected.
            this._publicSockets.Add(new PhemexPublicWebsocket(this, 100));
            var webSocket = this._publicSockets[this._publicSockets.Count - 1];

            webSocket.Connected += this.OnWebSocketConnected;
            webSocket.Message += this.OnPrivateWebSocketMessage;
            webSocket.Disconnected += this.PriceSocketOnStateChanged;
            webSocket.Error += this.PriceSocketOnErrorReceived;

            await this.ConnectWebsocketAsync(webSocket);
        }

        /// <summary>
        /// Returns void as an event handler, so the event does not wait for the resubscription
        /// loop, and an exception thrown here is not passed back to the code that raised the event.
        /// </summary>
        private async void OnWebSocketConnected(ObvenoWebSocket ws)
        {
            this.LogSocketInfo(ws, "Connected: " + ws.Url);

            // TryRemove lets the waiting connect task complete only once; a socket with no pending
            // entry simply skips this step.
            if (this._socketConnections.TryRemove(ws, out TaskCompletionSource<ObvenoWebSocket>? connectTcs))
            {
                connectTcs.SetResult(ws);
            }

            // Only sockets flagged NeedReset replay their subscriptions, and each entry is resent
            // with its own recorded type, unsubscribes included.
            if (ws is PhemexPublicWebsocket { NeedReset: true } phemexPublicWs)
            {
                var subscriptions = phemexPublicWs.GetCurrentSubscriptions();
                foreach (var sub in subscriptions)
                {
                    switch (sub.Type)
                    {
                        case OperationType.PublicUnsubscribe:
                        case OperationType.PublicSubscribe:
                        {
                            var message = new WsRequest();
                            message.Method = sub.Type;
                            message.Parameters = new object[] { sub.SecurityId };
                            // The wait before each send paces the replay, so requests go out one
                            // at a time rather than all at once.
                            await phemexPublicWs.WaitWsRequestAsync();
                            this.SendRequest(message, phemexPublicWs);
                            break;
                        }
                        case OperationType.DepthSubscribe:
                        case OperationType.DepthUnSubscribe:
                        {
                            var message = new WsRequest();
                            message.Method = sub.Type;
                            // Depth requests carry an extra true after the security id; plain
                            // public requests send the id alone.
                            message.Parameters = new object[] { sub.SecurityId, true };

                            await phemexPublicWs.WaitWsRequestAsync();
                            this.SendRequest(message, phemexPublicWs);
                            break;
                        }
                        default:
                            throw new ArgumentOutOfRangeException(sub.Type, $"Unknown type {sub.Type}");
                    }
                }
            }
        }

        private async Task CancelLimitOrder(Order order)
        {
            await this.CancelRestRequest(order.Security.Instrument, order.Id, order.Security.Exchange);
        }

        private async void ProcessPortfolioPush(WsHedgedContractPush push)
        {
            // Moves onto the connector thread before any portfolio, order or position state is
            // touched.
            await this.SwitchToConnectorThreadAsync();

            foreach (var info in push.AccountsP)
            {
                if (!_currencyScales.TryGetValue(info.Currency, out _))
                {
                    this.LogWarn($"Unknown currency {info.Currency}");
                    continue;
                }
                else
                {
                    // A currency missing from _currencyScales skips only its account; later
                    // accounts, orders and positions in this push are still processed.
                    var id = this.GetPortfolioId(info.Currency, false);
                    this.ProcessPortfolio(id, id, port =>
                    {
                        // Example: if the currency's scale were 0.00000001, a balance of 150000000
                        // with 50000000 used gives Balance 1.5, BalanceAvailable 1.0 and
                        // BlockedMargin 0.5.
                        port.Balance = info.AccountBalanceEv * this._currencyScales[info.Currency];
                        port.BalanceAvailable = (info.AccountBalanceEv - info.TotalUsedBalanceEv) * this._currencyScales[info.Currency];
                        port.BalancePower = port.BalanceAvailable ?? port.Balance;
                        port.Leverage = 1;
                        port.BlockedMargin = info.TotalUsedBalanceEv * this._currencyScales[info.Currency];
                        port.DepoName = info.Currency;
                        port.Currency = this.ParseCurrency(info.Currency);
                    });
                }
            }

            foreach (var orderPush in push.OrdersP)
            {
                this.ProcessHedgedOrder(orderPush);

                // The comparison is with the exact string "0", so any other text, such as "0.0",
                // still sends the order on to ProcessHedgedTrade.
                if (orderPush.ExecQty != "0")
                {
                    this.ProcessHedgedTrade(orderPush);
                }
            }

            foreach (var positionPush in push.PositionsP)
            {
                this.ProcessPosition(positionPush);
            }
        }

        private void ProcessPosition(PositionP position)
        {
            // A position may belong to either of two portfolios for its currency, picked by the
            // flag passed to GetPortfolioId; absent ones are null and skipped.
            var portfolios = new Portfolio?[] {
                Portfolios?.FirstOrDefault(p => p.AccountID == this.GetPortfolioId(position.Currency, false)),
                Portfolios?.FirstOrDefault(p => p.AccountID == this.GetPortfolioId(position.Currency, true))
            };

            // An unknown currency returns before any portfolio is touched, which also skips the
            // security change below.
            if (!_currencyScales.TryGetValue(position.Currency, out _))
            {
                this.LogWarn($"Unknown currency {position.Currency}");
                return;
            }

            foreach (var portfolio in portfolios)
            {
                if (portfolio == null)
                {
                    continue;
                }

                this.ProcessPortfolio(portfolio.Name, portfolio.Name, port =>
                {
                    // Sums UnrealizedPnL over the positions already held for this portfolio.
                    // DefaultIfEmpty makes the total 0 when there are none. The pushed position
                    // itself is not written here.
                    port.OpenPnL = Positions.Where(x => x.Portfolio == portfolio)
                        .Select(x => x.UnrealizedPnL)
                        .DefaultIfEmpty()
                        .Sum();
                });
            }

            // The lookup key joins Business and Symbol with a dot; if no security matches, the
            // method returns without raising a change.
            var instrument = $"{position.Business}.{position.Symbol}";
            var sec = this.Securities.AsParallel().FirstOrDefault(s =>
                s.Instrument == instrument);
            if (sec == null)
            {
                return;
            }

            this.RaiseSecurityChanged(sec);
        }

        private void ProcessContractPush(ContractAccount contractPush)
        {
            // Uses only the portfolio chosen with the false flag, and skips the push when that
            // portfolio does not exist yet.
            var portfolioId = GetPortfolioId(contractPush.Currency, false);

            var portfolio = Portfolios?.FirstOrDefault(p => p.AccountID == portfolioId);

            if (portfolio is null)
                return;

            ProcessPortfolio(portfolio.Name, portfolio.Name, port =>
            {
                // A single Resolution factor scales every currency here, so unlike the hedged push
                // there is no per-currency scale and no check for unknown currencies.
                port.Balance = contractPush.AccountBalanceEv * Resolution;
                port.BalanceAvailable = (contractPush.AccountBalanceEv - contractPush.TotalUsedBalanceEv) * Resolution;
                port.BalancePower = port.BalanceAvailable ?? port.Balance;
                port.Leverage = 1;
                port.BlockedMargin = contractPush.TotalUsedBalanceEv * Resolution;
                port.DepoName = contractPush.Currency;
                port.Currency = ParseCurrency(contractPush.Currency);
            });
        }
    }
}
