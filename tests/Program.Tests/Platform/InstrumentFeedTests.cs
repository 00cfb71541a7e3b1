using BRARIVIA.Core;
using BRARIVIA.Core.Models;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.Platform
{
    // The platform opens each loaded contract as an InstrumentFeed (CachedInstrumentsProvider) with the exchange
    // converted from the contract's own; the feed takes its symbol and security kinds from the contract's type.
    public class InstrumentFeedTests
    {
        [Fact]
        public void AUsFuturesContractOpensAsAFuturesFeed()
        {
            var exchange = new BRARIVIA.Core.Models.Exchange { Code = "CME" };
            var contract = new Contract
            {
                Id = 7, Code = "ESZ4", TickSize = 0.25m, TickCost = 12.5m,
                Instrument = new Instrument { Code = "ES", Type = InstrumentTypes.UsFutures, Exchange = exchange },
            };

            var feed = new InstrumentFeed(contract, exchange.ConvertToInstrumentExchange());

            Assert.Equal((OBVENO.Types.SymbolType.USFutures, SecType.FORTS, 7), (feed.Type, feed.SecurityType, feed.InstrumentId));
        }
    }
}
