/*
 * Handles messages from the private Phemex WebSocket connection: each frame is logged, checked for
 * pong replies, deserialized through a custom converter into a typed message, and then routed by
 * type. Responses complete a pending login or log errors. Pushes update orders, accounts,
 * positions, trades and depth, and they move onto the connector thread before touching shared
 * state. Contract pushes are applied in a fixed order: accounts, then orders with their fills,
 * then positions. Position events recompute a portfolio's open PnL from the positions that share
 * that portfolio.
 */
namespace BRARIVIA.Phemex;

using OBVENO.DataFeedsCore;

using Common;

using Newtonsoft.Json;

using BRARIVIA.Phemex.WsMessages;
using BRARIVIA.Phemex.WsMessages.Pushes;

using System.Security.Authentication;

using Utils.Common.Logging;
using Utils.Common.Network;

public partial class PhemexConnector
{
    private async void OnPrivateWebSocketMessage(ObvenoWebSocket connection, string message)
    {
        LogSocketMessage(connection, "OnWebSocketMessage: receive message: {0}.", message);

        // This is a plain substring test done before parsing, so any frame whose text contains
        // "pong" anywhere is dropped here and never deserialized.
        if (message.Contains("pong"))
        {
            this.LogDebug("OnWebSocketMessage: receive pong message.");
            return;
        }

        IConvertibleData? convertibleMessage;
        try
        {
            // The converter picks the concrete message type. Parse failures and null results are
            // logged and the frame is skipped, so a single bad frame does not stop the connection.
            convertibleMessage = JsonConvert.DeserializeObject<IConvertibleData>(message, _jsonConverter);
            if (convertibleMessage is null)
            {
                LogSocketWarn(connection, "OnWebSocketMessage: the message is null");
                return;
            }
        }
        catch (Exception exception)
        {
            LogSocketError(connection, "OnWebSocketMessage: error parse string into message.", exception);
            return;
        }

        try
        {
            switch (convertibleMessage)
            {
                // Index tick and market pushes are accepted but ignored on this connection.
                case WsIndexTickPush:
                case WsMarketPush:
                    break;
                // The response with id 9999 is the reply to the ping. Only an error in it is
                // logged.
                case WsResponse<string> pongResponse when (int)pongResponse.Id == 9999:
                    if (pongResponse.Error != null)
                    {
                        LogSocketError(connection, $"OnWebSocketMessage: error pong response. Details: {pongResponse.Error.Message}", null);
                    }
                    break;
                // Any other string response is unexpected. The exception is caught by the general
                // handler at the end, which logs it.
                case WsResponse<string> response:
                    throw new ArgumentOutOfRangeException($"OnWebSocketMessage: unprocessed pong push response. Details: {response.Id}");
                case WsResponse<SubscriptionResult> subscribeResponse:
                    switch (subscribeResponse.Id)
                    {
                        // Id 1000 is the login reply. If it carries an error, the error is logged
                        // and an AuthenticationException is thrown, which the general handler
                        // below catches and logs.
                        case 1000 when subscribeResponse.Error is not null: {
                                LogSocketError(connection, $"OnWebSocketMessage: authentication error. Details: {subscribeResponse.Error.Message}", null);
                                throw new AuthenticationException($"Authentication failed. Details: {subscribeResponse.Error.Message}");
                        }
                        case 1000: {
                            // TryRemove means each connection's awaiter is completed at most once,
                            // even if a second login reply arrives.
                            if (_loginAwaiters is not null)
                                if (_loginAwaiters.TryRemove(connection, out var tcs))
                                {
                                    tcs.SetResult(connection);
                                }

                            break;
                        }
                        // Other subscription replies are only checked for an error, which is
                        // logged. Successful ones need no action.
                        default:
                            if (subscribeResponse.Error is not null)
                                LogSocketError(connection, $"OnWebSocketMessage: error subscribe response. Details: {subscribeResponse.Error.Message}", null);
                            break;
                    }

                    break;
                case WsMarket24Push market24:
                    await HandleMarket24PushMessage(market24);
                    break;
                case WsMarket24HedgedPush market24Hedged:
                    await HandleMarket24HedgedPushMessage(market24Hedged);
                    break;
                case WsPushBase push: {
                    // Spot pushes go straight to ProcessSpotPush. Other pushes are contract, hedged
                    // contract, trade or depth pushes, tested in that order.
                    var data = push as WsSpotPush;
                    if (data == null)
                    {
                        if (push is WsContractPush contractPush)
                        {
                            HandleContractPush(contractPush);
                            break;
                        }

                        // Pushes other than hedged contract pushes need a symbol for their price
                        // decimals. A push with an empty symbol is dropped.
                        if (push is not WsHedgedContractPush hedgedContractPush)
                        {
                            var symbol = push.Symbol;
                            if (string.IsNullOrEmpty(symbol))
                                break;

                            var decimals = GetSecurityDecimals(symbol);
                            await this.SwitchToConnectorThreadAsync();

                            if (push is WsTickPush tickPush)
                            {
                                // When Trades is null the trades are read from TradesP instead.
                                // Each entry is a raw array passed to ProcessTrade together with
                                // the symbol's decimals.
                                if (tickPush.Trades != null)
                                {
                                    foreach (object[] trade in tickPush.Trades)
                                        ProcessTrade(symbol, decimals, trade);
                                }
                                else
                                {
                                    foreach (object[] trade in tickPush.TradesP)
                                        ProcessTrade(symbol, decimals, trade);
                                }

                                break;
                            }

                            // A push that is neither tick nor depth has no handler and ends up in
                            // the general catch below.
                            if (push is not WsDepthPush depthPush)
                                throw new ArgumentOutOfRangeException($"{nameof(OnPrivateWebSocketMessage)}: {message}");

                            ProcessDepth(symbol, decimals, depthPush);
                            break;
                        }

                        // A non-empty result lists orders that UpdateOrders could not match to a
                        // known message. The connection is then torn down, and the return skips
                        // the position and account updates below.
                        var proceedOrderIds = UpdateOrders(hedgedContractPush);
                        if (proceedOrderIds.Count != 0)
                        {
                            // The status is set to Disconnecting before OnDisconnect is called.
                            _connectionStatus = PhemexConnectionStatus.Disconnecting;
                            OnDisconnect(false);

                            this.LogError($"Order(s) ({string.Join(", ", proceedOrderIds)}) was proceed with an unknown message. " +
                                          $"Please collect telemetry logs and send them to the support team.");
                            return;
                        }

                        // Positions are replaced only from snapshot pushes. Incremental pushes
                        // still update accounts.
                        if (hedgedContractPush.Type == WS_CONST.PUSH_ACTION_SNAPSHOT)
                        {
                            await UpdatePositionsP(hedgedContractPush.PositionsP);
                        }

                        UpdateAccounts(hedgedContractPush);
                        break;
                    }

                    await this.SwitchToConnectorThreadAsync();
                    ProcessSpotPush(data);
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException($"{nameof(OnPrivateWebSocketMessage)}: {message}");
            }
        }
        catch (NotSupportedException exception)
        {
            this.LogError(exception.Message);
            OnDisconnect(false);
        }
        catch (Exception exception)
        {
            this.LogError($"OnWebSocketMessage: error process message. Details: {exception.Message}");
        }
    }

    private async void HandlePositionEvent(Position position)
    {
        var portfolio = position.Portfolio;
        await this.SwitchToConnectorThreadAsync();

        // OpenPnL is the portfolio's own value plus the unrealized PnL of every position in that
        // portfolio. For example, a base of 10 with positions at 5 and -2 gives 13.
        ProcessPortfolio(portfolio.AccountID, portfolio.AccountID, p =>
        {
            var portfolioValue = Positions.Where(x => x.Portfolio == portfolio).Sum(x => x.UnrealizedPnL);
            p.OpenPnL       = portfolio.OpenPnL + portfolioValue;
            p.BlockedMargin = portfolio.BlockedMargin;
        });
    }

    private async void HandleContractPush(WsContractPush push)
    {
        // The switch to the connector thread comes first, so every portfolio, order and position
        // update below runs there.
        await this.SwitchToConnectorThreadAsync();

        foreach (var account in push.Accounts)
        {
            // An account with an unknown currency is skipped; the rest of the push is still
            // processed.
            if (!_currencyScales.TryGetValue(account.Currency, out var exch))
            {
                this.LogWarn($"Can't get exchange for currency {account.Currency}.");
                continue;
            }

            // The portfolio id is derived from the account currency, and each value is converted
            // to USD with that currency's scale.
            var name = GetPortfolioId(account.Currency, false);

            ProcessPortfolio(name, name, portfolio => {
                portfolio.Balance      = exch.RvToUsdAmount(portfolio, account.BalanceRv);
                // Realised PnL, transaction fees and funding fees are passed together into one
                // ClosedPnL conversion.
                portfolio.ClosedPnL    = exch.RvToUsdAmount(portfolio, account.CumRealisedPnlRv, account.CumTransactFeeRv, account.CumFundingFeeRv);
                portfolio.BlockedMargin= exch.RvToUsdAmount(portfolio, account.LockedTradingBalanceRv, account.LockedWithdrawalBalanceRv);
                portfolio.Commission   = exch.RvToUsdAmount(portfolio, account.CumTransactFeeRv);
            });
        }

        foreach (var order in push.Orders)
        {
            // Every order is updated, but a trade is recorded only when the order reports a
            // non-zero executed quantity.
            UpdateOrder(order);

            if (order.ExecQty != decimal.Zero)
                ProcessContractTrade(order);
        }

        foreach (var position in push.Positions)
        {
           ProcessContractPosition(position);
        }
    }
}
