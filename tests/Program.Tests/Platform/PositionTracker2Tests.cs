using OBVENO.DataFeedsCore;
using Utils.Common;
using Xunit;

namespace Program.Tests.Platform
{
    // The trading core's group-position tracker (033's PositionTracker2): an order of an account
    // group is split into linked orders of its accounts; only when every linked order is done and
    // its fills add up does the group order get one combined fill, which moves the group position.
    public class PositionTracker2Tests
    {
        [Fact]
        public void Linked_orders_fill_the_group_order_once_all_are_done()
        {
            var portfolio = new Portfolio();
            var security = new Security();
            var position = new Position { Portfolio = portfolio, Security = security };
            var tracker = new PositionTracker2(null, new IdGenerator(), position);
            var group = new Order { Portfolio = portfolio, Security = security, Direction = OrderDirections.Buy, QuantityToFill = 10 };
            var first = new Order { AccountID = "A", QuantityToFill = 6, Unfilled = 0, State = OrderStates.Done };
            var second = new Order { AccountID = "B", QuantityToFill = 4, Unfilled = 0, State = OrderStates.Done };
            tracker.LinkOrders(group, new[] { first, second });

            Assert.Null(tracker.ApplyTrade(new MyTrade { Order = first, Price = 100, Volume = 6 }));
            Assert.Null(tracker.ApplyTrade(new MyTrade { Order = new Order(), Price = 100, Volume = 1 }));
            var fill = tracker.ApplyTrade(new MyTrade { Order = second, Price = 105, Volume = 4 });

            Assert.Same(group, fill.Order);
            Assert.Equal((10m, 102m), (fill.Volume, fill.Price));
            Assert.Equal((10m, 102m), ((decimal)position.Volume, (decimal)position.AveragePrice));
            Assert.Equal(new[] { first, second }, tracker.GetLinkedOrders(group));
        }
    }
}
