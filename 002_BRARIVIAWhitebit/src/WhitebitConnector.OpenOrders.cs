/*
 * Loads the open orders for every security over REST and feeds each one into the same order-update
 * path the stream uses, as a new order. It also defines the settings object the connector reads
 * its keys and addresses from. A private helper pairs a portfolio with a collateral tracker so
 * that leverage, blocked margin and available balance can be written onto a portfolio from the
 * connector's positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Whitebit.RestMessages;
using BRARIVIA.Whitebit.RestMessages.Queries;
using BRARIVIA.Whitebit.WsMessages.Enums;

namespace BRARIVIA.Whitebit
{
    public partial class WhitebitConnector : AsyncConnector<string, string>
    {
        /// <summary>
        /// Holds a portfolio and its collateral tracker together; positions are matched against the
        /// stored portfolio's account, not against the target passed in.
        /// </summary>
        private sealed class PortfolioClosure
        {
            public Portfolio portfolio;
            public CollateralTracker tracker;

            internal void ApplyPortfolioMargins(Portfolio target)
            {
                target.Leverage = tracker.Leverage;
                // Positions are filtered by account ID through MatchesAccount, so positions of
                // other accounts never count toward this portfolio's margin.
                List<Position> positions = tracker.Connector.Positions.Where(MatchesAccount).ToList();
                if (positions.Count != 0)
                {
                    // Blocked margin is the sum of each matching position's margin. For example,
                    // margins of 40 and 60 with a Balance of 500 give BlockedMargin 100 and
                    // BalanceAvailable 400.
                    target.BlockedMargin = positions.Sum(position => DelegateCache.Instance.GetPositionMargin(position));
                    target.BalanceAvailable = target.Balance - target.BlockedMargin;
                    return;
                }
                // With no matching positions nothing is blocked, so the whole balance is
                // available.
                target.BlockedMargin = decimal.Zero;
                target.BalanceAvailable = target.Balance;
            }

            internal bool MatchesAccount(Position position)
            {
                return position.Portfolio.AccountID == portfolio.AccountID;
            }
        }

        /// <summary>
        /// Connection values the connector uses; WhitebitConnectorSettings.OnApplySettings
        /// overwrites every property here from the user's settings.
        /// </summary>
        public class WhitebitApiSettings
        {
            public string Key { get; set; } = ResourceStrings.GetString(-1222491686);
            public string Secret { get; set; } = ResourceStrings.GetString(-1222488575);
            public string PortfolioName { get; set; } = string.Empty;
            public string RestUrl { get; set; } = RestUrls.BaseRestAddress;
            public string WsUrl { get; set; } = "wss://api.whitebit.com/ws";
        }

        private async Task FetchOrdersAsync()
        {
            try
            {
                List<Task<WhitebitOrder[]>> orderTasks = new List<Task<WhitebitOrder[]>>();
                List<WhitebitOrder> whitebitOrders = new List<WhitebitOrder>();
                foreach (Security security in base.Securities)
                {
                    OrderRequest request = new OrderRequest
                    {
                        Market = security.Code
                    };
                    // The 10 ms pause only spaces out when each request starts; the requests
                    // themselves still run at the same time and are awaited together below.
                    await Task.Delay(10);
                    orderTasks.Add(GetOrdersAsync(request));
                }
                // If any market's request fails, awaiting WhenAll throws, the catch wraps the
                // error, and no order from any market is processed.
                await Task.WhenAll(orderTasks);
                foreach (Task<WhitebitOrder[]> task in orderTasks)
                {
                    whitebitOrders.AddRange(task.Result);
                }
                foreach (WhitebitOrder whitebitOrder in whitebitOrders)
                {
                    // Each order is turned into the stream's order shape and passed as New.
                    // ToWsOrder throws on an unknown type or side, and that error is wrapped by
                    // the catch as well.
                    ProcessOrderUpdate(WsOrderState.New, whitebitOrder.ToWsOrder());
                }
            }
            catch (Exception ex)
            {
                throw new HttpRequestException(ResourceStrings.GetString(-1222491145) + ex.Message, ex);
            }
        }
    }
}
