using System;
using System.Collections.Generic;
using BRARIVIA.Core.Models;
using Xunit;

namespace Program.Tests.ChartPanels
{
    // The replay's quote maker (033's MarketDepthGenerator): trades make bid and ask quotes for a
    // contract until real depth for it arrives, and every entity is handed on.
    public class MarketDepthGeneratorTests
    {
        [Fact]
        public void A_depth_snapshot_is_handed_on_and_stops_quotes_made_from_trades()
        {
            var contract = new Contract { Id = 1, TickSize = 0.5m };
            var time = new DateTime(2026, 1, 5, 10, 0, 0);
            var snapshot = new MarketDepthSnapshot(contract, time, new[]
            {
                new MarketDepth { Contract = contract, Type = MarketDataTypes.Bid, Time = time, Price = 100, Volume = 3 },
            });
            var trade = new Trade { Contract = contract, Time = time, Direction = TradeDirections.Buy, Price = 100, Volume = 1 };
            var handed = new List<IEntity>();
            var generator = new MarketDepthGenerator(handed.Add);

            generator.ProcessEntity(snapshot);
            generator.ProcessEntity(trade);

            Assert.Equal(new IEntity[] { snapshot, trade }, handed);
        }
    }
}
