/*
 * Subscribes to socket feeds, changes the account leverage and recomputes collateral data, and
 * supplies small helper classes whose methods act as selectors, filters and market depth builders.
 * SendSubscriptionRequests builds four requests from the current securities and portfolios and
 * sends them over the private socket. ChangeLeverageAsync checks the requested value and asks the
 * server to set it; only on success does it store the value and call UpdateCollateralAsync.
 * UpdateCollateralAsync processes positions first, then applies a tracker to collateral positions
 * and to marked portfolios. Each nested helper carries the state its methods read: a security, a
 * depth list, or a data type and time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Whitebit.RestMessages;
using BRARIVIA.Whitebit.WsMessages;

namespace BRARIVIA.Whitebit
{
    public partial class WhitebitConnector : AsyncConnector<string, string>
    {
        /// <summary>
        /// Callers cannot await this method. All requests are built after the thread switch and are
        /// then sent in list order over privateSocket.
        /// </summary>
        private async void SendSubscriptionRequests()
        {
            // Securities and Portfolios are read only after this await has completed.
            await SwitchToConnectorThreadAsync();
            var securityCodes = Securities
                .Select(security => security.Code)
                .ToArray();
            var requests = new List<WsRequest>();
            // Each request gets a fixed numeric id. They are sent in the order 10100, 10400,
            // 10200, 10300, not in ascending order.
            var securityRequest = new WsRequest(10100L) { Method = ResourceStrings.GetString(-1222492018), Parameters = securityCodes };
            requests.Add(securityRequest);
            var securityListRequest = new WsRequest(10400L);
            securityListRequest.Method = ResourceStrings.GetString(-1222492000);
            // Unlike the other requests, this one wraps the codes array as a single element, so
            // Parameters holds one item: the whole array.
            securityListRequest.Parameters = new object[] { securityCodes };
            requests.Add(securityListRequest);
            // Both portfolio requests share this array. An empty Portfolios collection still sends
            // them, with empty parameters.
            var depoNames = Portfolios
                .Select(portfolio => portfolio.DepoName)
                .ToArray();
            var portfolioRequest = new WsRequest(10200L) { Method = ResourceStrings.GetString(-1222491974), Parameters = depoNames };
            requests.Add(portfolioRequest);
            var portfolioListRequest = new WsRequest(10300L) { Method = ResourceStrings.GetString(-1222492066), Parameters = depoNames };
            requests.Add(portfolioListRequest);
            foreach (var request in requests) SendRequest(request, privateSocket);
        }

        async Task UpdateCollateralAsync(decimal amount)
        {
            // The tracker carries the new leverage into every ApplyRiskSettings call and into
            // every portfolio closure below.
            var tracker = new CollateralTracker { Connector = this, Leverage = amount };
            await SwitchToConnectorThreadAsync();
            // Both loops run only after ProcessPositionsAsync has completed.
            await ProcessPositionsAsync();
            foreach (var security in Securities)
            {
                if (((WhitebitInstrument)security.Parent).IsCollateral)
                {
                    // The code is the quote currency's portfolio code plus a fixed suffix.
                    // Collateral securities that share a quote currency produce the same code.
                    var code = BuildPortfolioCode(security.QuoteCurrency);
                    code += ResourceStrings.GetString(-1222491813);
                    this.ProcessPosition(code, security.Code, tracker.ApplyRiskSettings);
                }
            }
            foreach (var portfolio in Portfolios
                .Where(item => item.AccountID.Contains(ResourceStrings.GetString(-1222490602))))
            {
                // A new closure is made for each portfolio, binding that portfolio to the shared
                // tracker for the callback.
                var closure = new PortfolioClosure { tracker = tracker, portfolio = portfolio };
                // AccountID is passed as both the first and the second argument.
                this.ProcessPortfolio(portfolio.AccountID, portfolio.AccountID, closure.ApplyPortfolioMargins);
            }
        }

        async Task ChangeLeverageAsync(decimal? margin)
        {
            // A null margin throws NullReferenceException before any request is made.
            if (margin is not { } value) throw new NullReferenceException(ResourceStrings.GetString(-1222491534));
            // Only values listed in leverageOptions are accepted. Any other value throws before
            // the server is contacted.
            if (!leverageOptions.Contains(value))
            {
                throw new ArgumentOutOfRangeException($"{ResourceStrings.GetString(-1222491630)}{value}{ResourceStrings.GetString(-1222491614)}");
            }
            var response = await SetLeverageAsync(value);
            // A non-null Code marks a rejection. The error text goes into the exception, and
            // leverage stays unchanged.
            if (response.Code is not null)
            {
                var error = WhitebitExtensions.GetErrorString(response);
                throw new HttpRequestException($"{ResourceStrings.GetString(-1222491588)}{error}{ResourceStrings.GetString(-1222491074)}");
            }
            // The field and the collateral data change only after the server has accepted the
            // value.
            leverage = value;
            await UpdateCollateralAsync(value);
        }

        /// <summary>
        /// Holds static delegate slots plus one shared Instance whose methods can serve as their
        /// targets.
        /// </summary>
        [Serializable]
        private sealed class DelegateCache
        {
            public static Func<Security, string> SecurityCodeSelector;
            public static Func<Portfolio, string> PortfolioNameSelector;
            public static Predicate<WhitebitInstrument> InstrumentPredicate;
            public static Func<Portfolio, bool> PortfolioFilter;
            public static Func<bool, ISecurityPositionManager, bool> ManagerUpdateFilter;
            public static Func<Portfolio, bool> ActivePortfolioFilter;
            public static Func<Position, decimal> RiskMarginSelector;
            public static Func<Portfolio, bool> QuoteCurrencyPortfolioFilter;
            public static Func<Portfolio, bool> CollateralPortfolioFilter;
            public static Func<Position, decimal> PositionRiskSelector;
            public static Func<MarketDepth, decimal> DepthPriceSelector;
            public static Func<PositionInfo, string> PositionMarketSelector;
            public static Func<Portfolio, bool> AccountIdPortfolioFilter;
            public static Func<Position, decimal> MarginSelector;

            public static readonly DelegateCache Instance = new DelegateCache();

            internal string SecurityCode(Security security)
            {
                return security.Code;
            }

            internal string DepoName(Portfolio portfolio)
            {
                return portfolio.DepoName;
            }

            internal bool IsInstrumentNamed(WhitebitInstrument instrument)
            {
                return instrument.Name == ResourceStrings.GetString(-1222490619);
            }

            /// <summary>
            /// ContainsAccountMarker, IsAccountMarked, HasAccountMarker and IsAccountTagged all
            /// apply the same Contains test against the same resource string.
            /// </summary>
            internal bool ContainsAccountMarker(Portfolio portfolio)
            {
                return portfolio.AccountID.Contains(ResourceStrings.GetString(-1222490602));
            }

            internal bool UpdateManager(bool isNew, ISecurityPositionManager manager)
            {
                // Calls manager.Update with 0 and null for every other argument, and returns its
                // result.
                return manager.Update(0m, null, null, null, null, null, null);
            }

            internal bool IsAccountMarked(Portfolio portfolio)
            {
                return portfolio.AccountID.Contains(ResourceStrings.GetString(-1222490602));
            }

            /// <summary>
            /// Reads Risk directly, unlike GetRiskMarginValue. A null Margin yields 0.
            /// </summary>
            internal decimal GetPositionMargin(Position position)
            {
                return position.Risk.Margin ?? 0;
            }

            internal bool IsDepoAccountMatch(Portfolio portfolio)
            {
                // Requires both an exact DepoName match and the account marker in AccountID.
                return portfolio.DepoName == ResourceStrings.GetString(-1222490587)
                    && portfolio.AccountID.Contains(ResourceStrings.GetString(-1222490602));
            }

            internal bool HasAccountMarker(Portfolio portfolio)
            {
                return portfolio.AccountID.Contains(ResourceStrings.GetString(-1222490602));
            }

            internal decimal GetRiskMarginValue(Position position)
            {
                // Yields 0 when either Risk or Margin is null.
                return position.Risk?.Margin ?? 0;
            }

            internal string PositionMarket(PositionInfo info)
            {
                return info.Market;
            }

            internal bool IsAccountTagged(Portfolio portfolio)
            {
                return portfolio.AccountID.Contains(ResourceStrings.GetString(-1222490602));
            }

            internal decimal ReadPositionMargin(Position position)
            {
                return position.Risk.Margin ?? 0;
            }
        }

        /// <summary>
        /// Security must be set before either filter runs.
        /// </summary>
        private sealed class PortfolioFilterContext
        {
            public Security Security;

            internal bool MatchesQuoteCurrency(Portfolio portfolio)
            {
                return portfolio.DepoName == Security.QuoteCurrency;
            }

            internal bool MatchesQuoteAndNotTagged(Portfolio portfolio)
            {
                // Uses the same currency match as MatchesQuoteCurrency, but excludes portfolios
                // whose AccountID contains the marker used by DelegateCache.
                return portfolio.DepoName == Security.QuoteCurrency
                    && !portfolio.AccountID.Contains(ResourceStrings.GetString(-1222490602));
            }
        }

        private sealed class DepthSecurityAssigner
        {
            public List<MarketDepth> Depths;

            /// <summary>
            /// Sets Security on every depth in place and returns the same list, not a copy. An
            /// empty list is returned unchanged.
            /// </summary>
            internal ICollection<MarketDepth> AssignSecurity(Security security)
            {
                foreach (var depth in Depths)
                {
                    depth.Security = security;
                }
                return Depths;
            }
        }

        private sealed class DepthBuilder
        {
            public MarketDataType DataType;
            public DateTime Time;

            /// <summary>
            /// values must hold the price at index 0 and the volume at index 1. For example,
            /// {"100.5","2"} gives a depth whose Price is parsed from "100.5" and whose Volume is
            /// parsed from "2", plus the preset DataType and Time.
            /// </summary>
            internal MarketDepth BuildDepth(string[] values)
            {
                var depth = new MarketDepth();
                depth.Price = WhitebitExtensions.StrToDecimal(values[0]);
                depth.Type = DataType;
                depth.Volume = WhitebitExtensions.StrToDecimal(values[1]);
                depth.Time = Time;
                depth.IgnoreLimit = true;
                return depth;
            }
        }
    }
}
