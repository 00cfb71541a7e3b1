/*
 * Wraps the Bybit account's rebate details and handles several connector callbacks for portfolios,
 * subscriptions, security search, wallets and tickers. BybitRebateInfo copies inviter, affiliate,
 * user, VIP level and creation time from the first API key record, then derives every rebate flag
 * from the affiliate id alone. PortfolioSubscribe fetches risk limits, then switches to the
 * connector thread before it writes the shared risk-limit map and processes positions. The
 * subscription and search handlers first await WaitConnectorQueueAsync before acting.
 */
namespace BRARIVIA.Bybit
{
    using OBVENO.DataFeedsCore;
    using OBVENO.DataFeedsCore.Rebate;

    using Messages;

    using Models;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using BRARIVIA.Attributes.Editors;
    using BRARIVIA.Core;
    using BRARIVIA.Localization;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Security.Cryptography;
    using System.Threading.Tasks;

    using Utils.Common;
    using Utils.Common.Collections;
    using Utils.Common.Logging;
    using Trade = OBVENO.DataFeedsCore.Trade;

    public partial class BybitConnector : AsyncConnector<string, string>, ILiquidationFeed, IRebateProvider
    {
        /// <summary>
        /// When no key record exists, every field keeps its default: zero ids, null VIP level and a
        /// default DateTime. As a result IsAffiliated is false and BrokerId and ReferrerId are
        /// null.
        /// </summary>
        public class BybitRebateInfo : IRebateInfo
        {
            private long inviterId;
            private long affiliateId;
            private long userId;
            private string vipLevel;
            private DateTime created;

            public long InviterId => inviterId;

            internal void SetInviterId(long value)
            {
                inviterId = value;
            }

            /// <summary>
            /// IfNewUser and RebateWorking both return exactly this equality, so all three change
            /// together. A zero affiliate id, which includes the no-key case, makes them false.
            /// </summary>
            public bool IsAffiliatedWithObveno => AffiliateId == 35L;
            public bool IsAffiliated => AffiliateId != 0L;

            public long AffiliateId => affiliateId;

            internal void SetAffiliateId(long value)
            {
                affiliateId = value;
            }

            public long UserId => userId;

            internal void SetUserId(long value)
            {
                userId = value;
            }

            public string VipLevel => vipLevel;

            internal void SetVipLevel(string value)
            {
                vipLevel = value;
            }

            public DateTime Created => created;

            internal void SetCreated(DateTime value)
            {
                created = value;
            }

            public BybitRebateInfo(BybitConnector connector, BybitApiKeyInfo[] keys)
            {
                // Only the first record counts. A null array and an empty array both reach the
                // warning.
                var key = keys?.FirstOrDefault();
                if (key == null)
                {
                    connector.LogWarn("No api key info");
                    return;
                }

                SetInviterId(key.InviterId);
                SetAffiliateId(key.AffiliateId);
                SetUserId(key.UserId);
                SetVipLevel(key.VipLevel);
                SetCreated(key.CreatedAt);
            }

            /// <summary>A user new to the platform's rebate: one whose account came through the platform's affiliate.</summary>
            public bool IfNewUser => IsAffiliatedWithObveno;

            public bool RebateWorking => IsAffiliatedWithObveno;

            /// <summary>
            /// For example, affiliate id 120 yields "120", while 0 yields null.
            /// </summary>
            public string BrokerId => IsAffiliated ? AffiliateId.ToString() : null;

            /// <summary>
            /// An inviter id of zero is reported as no referrer.
            /// </summary>
            public long? ReferrerId => InviterId != 0L ? InviterId : null;
        }

        private async void PortfolioSubscribe(string portfolio)
        {
            if (activeSymbols.Contains(portfolio))
                return;

            // The portfolio is added before the first await. A repeated call for the same
            // portfolio therefore returns at the guard, even while this request is still running.
            activeSymbols.Add(portfolio);

            try
            {
                var riskLimits = await GetRiskLimit(portfolio);

                // The risk-limit map and position processing are touched only after this switch,
                // so they are updated from the connector thread.
                await SwitchToConnectorThreadAsync();
                foreach (var riskLimit in riskLimits)
                    this.riskLimits.Add($"{riskLimit.Symbol}-{riskLimit.Id}", riskLimit);

                var baseCurrency = GetBaseCurrency(portfolio);
                ProcessPosition(
                    baseCurrency,
                    portfolio,
                    UpdatePosition);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. Because the method is async void, no
                // caller can observe the failure.
                this.LogError($"Resubscribe positions portfolio {portfolio}", ex);
            }
        }

        protected async Task OnSubscribeExecutionsAsync(SubscriptionType subscriptionType, Security security)
        {
            await WaitConnectorQueueAsync();

            // Combined flags are split and handled one at a time. An unsupported flag throws only
            // after the earlier flags have already been handled.
            foreach (var subscription in subscriptionType.GetFlags())
            {
                switch (subscription)
                {
                    case SubscriptionType.LastTrade:
                        SendSubscription(BybitWsSubscribe.Ticks(security.Code, false));
                        break;

                    case SubscriptionType.MarketDepth:
                        if (subscriptionCounter.Remove(security.Code, SubscriptionType.MarketDepth) != 0)
                        {
                            SendUnsubscribe(security.Code);
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException(
                            nameof(subscriptionType), subscription, $"{nameof(SubscriptionType)} not supported");
                }
            }
        }

        protected override async Task OnSearchSecuritiesAsync(SecurityFilter filter)
        {
            await WaitConnectorQueueAsync();

            var securities = Securities.Filter(filter).CastToArray();

            // An empty match is reported as a SecurityNotFound error, together with the empty
            // array.
            var error = securities.Length == 0
                ? new Exception(Strings.SecurityNotFound)
                : null;

            RaiseSearchSecuritiesResult(filter, error, securities);
        }

        /// <summary>
        /// The depths are changed in place, and the same list instance is returned.
        /// </summary>
        private static ICollection<MarketDepth> AssignSecurity(List<MarketDepth> depths, Security security)
        {
            foreach (var depth in depths)
                depth.Security = security;

            return depths;
        }

        private void SubscribePositions(Portfolio portfolio, BybitWalletInfo walletInfo)
        {
            // A missing wallet value becomes 0. BalancePower is set to 0 on every call.
            portfolio.Balance = walletInfo.WalletBalance ?? default;
            portfolio.BalanceAvailable = walletInfo.AvailableBalance ?? default;
            portfolio.BalancePower = 0;
        }

        private void TickersSubscribed(Security security, BybitInstrumentInfo instrumentInfo)
        {
            // LastTradePrice is filled only while it is still null, so an existing value is kept.
            // Mark price and funding rate are assigned on every call. NextFundingTime keeps its
            // old value when the instrument has none.
            security.LastTradePrice ??= instrumentInfo.LastPrice;
            security.MarkPrice = instrumentInfo.MarkPrice;
            security.FundingRate = instrumentInfo.FundingRate;
            security.NextFundingTime = instrumentInfo.NextFundingTime ?? security.NextFundingTime;
        }

        public async Task ChangeIsolatedMarginAsync(Position position, decimal margin)
        {
            try
            {
                // The boolean is true only for a positive volume; zero and negative volumes pass
                // false.
                await SetMarginMode(
                    position.Security.ConnectorId,
                    position.Volume > 0,
                    margin,
                    0);
            }
            catch (BybitRestApiException ex)
            {
                // Only Bybit REST errors are rewrapped as ExchangeException. Any other exception
                // propagates unchanged.
                throw new ExchangeException(ex);
            }
        }
    }
}
