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

        [Fact]
        public void A_linked_order_cancelled_part_filled_fills_the_group_order_by_its_traded_share()
        {
            var portfolio = new Portfolio();
            var position = new Position { Portfolio = portfolio, Security = new Security() };
            var tracker = new PositionTracker2(null, new IdGenerator(), position);
            // one account with ratio 2 trades twice the group's quantity
            var group = new Order { Portfolio = portfolio, Direction = OrderDirections.Buy, QuantityToFill = 5 };
            var linked = new Order { AccountID = "A", QuantityToFill = 10, Unfilled = 4, State = OrderStates.Done };
            tracker.LinkOrders(group, new[] { linked });

            Assert.Same(group, tracker.GetMatchingOrder(linked));
            var fill = tracker.ApplyTrade(new MyTrade { Order = linked, Price = 100, Volume = 6 });

            Assert.Equal((2m, 3m), (group.Unfilled, fill.Volume));
            Assert.Equal(3m, (decimal)position.Volume);
        }
    }
}
