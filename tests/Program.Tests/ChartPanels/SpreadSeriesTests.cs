/*
 * Checks that a spread formula naming one class code twice has both occurrences replaced. A
 * DispatchProxy answers the security provider's GetAllSecurities with two registered, initialized
 * forex feeds, and the history source is built over it. The spread is then made from a formula
 * that names EURUSD twice, and its lower-cased formula must hold no "usd" once loading is done.
 */
using System.Reflection;
using BRARIVIA.Core;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.Models;
using BRARIVIA.Platform.Spreads;
using Utils.Common;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // A spread (033's SpreadSeries): each class code its formula names is swapped for the key of
    // the registered feed of that class before the formula is parsed.
    public class SpreadSeriesTests
    {
        /// <summary>
        /// Answers GetAllSecurities with the feeds in All and every other call with null.
        /// </summary>
        public class Feeds : DispatchProxy
        {
            public InstrumentFeed[] All;

            protected override object Invoke(MethodInfo targetMethod, object[] args) =>
                targetMethod.Name == nameof(ISecurityProvider.GetAllSecurities) ? All : null;
        }

        /// <summary>
        /// Builds a feed whose contract and instrument share the given code, flagged both
        /// registered and initialized before it is returned.
        /// </summary>
        private static InstrumentFeed Feed(long id, string code)
        {
            var exchange = new Exchange { Code = "FX", TimeZone = "UTC" };
            var contract = new Contract { Id = id, Code = code, TickSize = 0.0001m, LotSize = 1, Instrument = new Instrument { Code = code, Type = InstrumentTypes.Forex, Exchange = exchange } };
            var feed = new InstrumentFeed(contract, exchange.ConvertToInstrumentExchange());
            feed.SetRegistered(true);
            feed.SetInitialized(true);
            return feed;
        }

        [Fact]
        public void A_class_code_named_twice_in_the_formula_is_swapped_both_times()
        {
            var feeds = DispatchProxy.Create<ISecurityProvider, Feeds>();
            ((Feeds)(object)feeds).All = new[] { Feed(1, "EURUSD"), Feed(2, "GBPUSD") };
            // Only the security provider proxy is given feeds; the cached history provider and id
            // generator proxies answer null to every call.
            var source = new HistoryMarketDataSource(feeds, DispatchProxy.Create<ICachedHistoryMarketDataProvider, Feeds>(), DispatchProxy.Create<IIdGenerator, Feeds>());
            var spread = new SpreadSeries(new SpreadSettings { Formula = "(EURUSD-GBPUSD)/EURUSD" }, null, source);

            spread.WaitForLoaded();

            // The check is on lower-case "usd", so it fails if either EURUSD occurrence or GBPUSD
            // is left in place.
            Assert.DoesNotContain("usd", spread.GetLowerFormula());
        }
    }
}
