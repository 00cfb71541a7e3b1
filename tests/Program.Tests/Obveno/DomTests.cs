/*
 * Tests DomManager's book and the ScaleDomManager wrapped around it. Each test feeds price levels
 * through CalculateDepth, and once through SetBestBidAsk, then reads best prices, cumulative
 * volumes, the bid and ask rows, or the last list raised by OnNewDepthData. The scaled manager
 * reflects every CalculateDepth on the DomManager it wraps, grouping prices into multiples of a
 * step.
 */
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Core;
using OBVENO.Types;
using Xunit;

namespace Program.Tests.Obveno
{
    public class DomTests
    {
        /// <summary>
        /// Scales as the DOM panel does: bids down, asks up, to a multiple of the step.
        /// </summary>
        private sealed class StepScaler : IPriceScaler
        {
            /// <summary>
            /// The step becomes the ScaleValue that both Scale overloads pass to
            /// PriceExtensions.Scale. ScaleToLower is fixed to true, and the two overloads differ
            /// only in the direction they pass and in the last argument.
            /// </summary>
            public StepScaler(int step) => ScaleValue = step;
            public int ScaleValue { get; }
            public bool ScaleToLower => true;
            public int Scale(int value, bool toLower) => PriceExtensions.Scale(value, ScaleValue, toLower, true);
            public decimal Scale(int value) => PriceExtensions.Scale(value, ScaleValue, ScaleToLower, false);
        }

        private static OBVENOMarketDepthEventArgs Level(MarketDataType type, int price, decimal volume) =>
            new OBVENOMarketDepthEventArgs { type = type, price = price, Volume = volume };

        /// <summary>
        /// Turns a row or an update into (price, volume) pairs in the order it yields them, so one
        /// assertion can compare a whole row.
        /// </summary>
        private static (int, decimal)[] Levels(IEnumerable<OBVENOMarketDepthEventArgs> row) =>
            row.Select(l => (l.price, l.Volume)).ToArray();

        [Fact]
        public void Market_depth_builds_the_book_and_its_scaled_levels()
        {
            var dom = new DomManager(true);
            var scaled = new ScaleDomManager(dom, new StepScaler(5));
            List<OBVENOMarketDepthEventArgs> scaledUpdate = null;
            scaled.OnNewDepthData += update => scaledUpdate = update;

            dom.CalculateDepth(new List<OBVENOMarketDepthEventArgs>
            {
                Level(MarketDataType.Bid, 101, 2), Level(MarketDataType.Bid, 102, 3), Level(MarketDataType.Bid, 96, 4),
                Level(MarketDataType.Ask, 103, 1), Level(MarketDataType.Ask, 104, 5), Level(MarketDataType.Ask, 108, 2),
            });

            // 102 is the highest bid and 103 the lowest ask. The bids total 2+3+4 = 9 and the asks
            // 1+5+2 = 8.
            Assert.Equal(102, dom.BestBidPrice);
            Assert.Equal(103, dom.BestAskPrice);
            Assert.Equal((9m, 8m), (dom.CumBidsVolume, dom.CumAsksVolume));
            Assert.Equal(new[] { (102, 3m), (101, 2m), (96, 4m) }, Levels(dom.GetBidRow));
            Assert.Equal(new[] { (103, 1m), (104, 5m), (108, 2m) }, Levels(dom.GetAskRow));

            // With step 5, bids 101 and 102 merge into 100 (2+3 = 5) and 96 goes to 95. Asks 103
            // and 104 merge into 105 (1+5 = 6) and 108 goes to 110. The rows are sorted here, so
            // only their contents are checked.
            Assert.Equal(new[] { (95, 4m), (100, 5m) }, Levels(scaled.GetBidRow).OrderBy(l => l.Item1));
            Assert.Equal(new[] { (105, 6m), (110, 2m) }, Levels(scaled.GetAskRow).OrderBy(l => l.Item1));
            // The handler keeps only the last list raised, and that list holds one entry per
            // scaled level.
            Assert.Equal(4, scaledUpdate.Count);
        }

        [Fact]
        public void An_update_replaces_its_level_and_a_zero_volume_removes_it()
        {
            var dom = new DomManager(true);
            dom.CalculateDepth(new List<OBVENOMarketDepthEventArgs>
            {
                Level(MarketDataType.Bid, 100, 5), Level(MarketDataType.Bid, 99, 1), Level(MarketDataType.Ask, 101, 1),
            });
            // The handler is subscribed after the first snapshot, so only the second call's update
            // is captured.
            List<OBVENOMarketDepthEventArgs> update = null;
            dom.OnNewDepthData += u => update = u;

            dom.CalculateDepth(new List<OBVENOMarketDepthEventArgs> { Level(MarketDataType.Bid, 100, 3), Level(MarketDataType.Bid, 99, 0) });

            Assert.Equal(new[] { (100, 3m) }, Levels(dom.GetBidRow));
            Assert.Equal(3m, dom.CumBidsVolume);
            // The new volume at 100 comes as a 0 for the old level followed by the new 3. Then 99
            // goes with volume 0.
            Assert.Equal(new[] { (100, 0m), (100, 3m), (99, 0m) }, Levels(update));
        }

        [Fact]
        public void A_best_price_packet_wins_over_the_book_unless_the_book_may_update_it()
        {
            var packetFirst = new DomManager(false);
            var bookMayUpdate = new DomManager(true);
            foreach (var dom in new[] { packetFirst, bookMayUpdate })
            {
                dom.SetBestBidAsk(Level(MarketDataType.Bid, 99, 1));
                dom.CalculateDepth(new List<OBVENOMarketDepthEventArgs> { Level(MarketDataType.Bid, 100, 2) });
            }

            Assert.Equal(99, packetFirst.BestBidPrice);
            Assert.Equal(100, bookMayUpdate.BestBidPrice);
        }

        [Fact]
        public void A_scaled_level_goes_only_when_all_its_prices_are_gone()
        {
            var dom = new DomManager(true);
            var scaled = new ScaleDomManager(dom, new StepScaler(5));
            dom.CalculateDepth(new List<OBVENOMarketDepthEventArgs> { Level(MarketDataType.Bid, 101, 2), Level(MarketDataType.Bid, 102, 3) });
            List<OBVENOMarketDepthEventArgs> update = null;
            scaled.OnNewDepthData += u => update = u;

            dom.CalculateDepth(new List<OBVENOMarketDepthEventArgs> { Level(MarketDataType.Bid, 102, 0) });
            // Both prices map to 100. Removing 102 leaves 101's volume of 2, so the scaled level
            // stays, now with 2.
            Assert.Equal(new[] { (100, 2m) }, Levels(update));

            dom.CalculateDepth(new List<OBVENOMarketDepthEventArgs> { Level(MarketDataType.Bid, 101, 0) });
            // Once 101 also goes, the scaled level is reported with volume 0 and leaves the row.
            Assert.Equal(new[] { (100, 0m) }, Levels(update));
            Assert.Empty(scaled.GetBidRow);
        }
    }
}
