using System;
using OBVENO.DataFeedsCore;
using Xunit;

namespace Program.Tests.Platform
{
    // The trading core's per-account tracker (033's PositionTracker): it records own trades once,
    // charges their commission (estimated per unit when the exchange gave none) to the account and
    // the position, and starts the commission afresh each day.
    public class PositionTrackerTests
    {
        [Fact]
        public void Trades_are_charged_once_to_the_account_and_position_and_the_commission_restarts_each_day()
        {
            var portfolio = new Portfolio();
            var tracker = new PositionTracker(portfolio);
            var security = new Security();
            var day = new DateTime(2026, 3, 2, 10, 0, 0);
            var first = new MyTrade { Id = "1", Security = security, Time = day, Volume = 10 };

            // The trade has no commission of its own, so it is estimated per unit: 10 × 0.5 = 5,
            // charged as -5.
            Assert.Equal(PositionTracker.OperationResult.Added, tracker.AddTrade(first, 0.5m));
            // The same trade Id again changes nothing; the commission stays -5.
            Assert.Equal(PositionTracker.OperationResult.None, tracker.AddTrade(first, 0.5m));
            Assert.Equal(-5m, portfolio.Commission);

            var position = new Position { Security = security };
            Assert.Equal(PositionTracker.OperationResult.Added, tracker.AddPosition(position));
            // Adding the same position again reports Modified, not Added.
            Assert.Equal(PositionTracker.OperationResult.Modified, tracker.AddPosition(position));

            // The next day restarts the commission: the account shows -3, not -8. The trade's own
            // -3 replaces the 4 × 0.5 estimate.
            tracker.AddTrade(new MyTrade { Id = "2", Security = security, Time = day.AddDays(1), Volume = 4, Commission = -3 }, 0.5m);
            Assert.Equal((-3m, -3m), (portfolio.Commission, (decimal)position.Commission));
        }

        [Fact]
        public void A_trade_that_comes_before_its_position_is_charged_to_the_position_when_it_comes()
        {
            var portfolio = new Portfolio();
            var tracker = new PositionTracker(portfolio);
            var security = new Security();
            var position = new Position { Security = security };

            tracker.AddTrade(new MyTrade { Id = "1", Security = security, Time = new DateTime(2026, 3, 2, 10, 0, 0), Volume = 2, Commission = -4 }, 0.5m);
            // The earlier trade's -4 is charged to the position when the position is added.
            tracker.AddPosition(position);

            Assert.Equal((-4m, -4m), (portfolio.Commission, (decimal)position.Commission));
        }
    }
}
