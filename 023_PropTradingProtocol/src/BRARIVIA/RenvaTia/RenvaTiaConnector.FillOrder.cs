using System;

namespace BRARIVIA.RenvaTia
{
    public partial class RenvaTiaConnector
    {
        /// <summary>
        /// Copies the server's view of an order onto the platform's order: its server id, side and
        /// size from the signed quantity, what is left to fill, its price and its state.
        /// </summary>
        private static void FillOrder(PropTradingProtocol.OrderInfoMsg info, OBVENO.DataFeedsCore.Order order)
        {
            order.Id = info.OrgServerId.ToString();
            order.Direction = info.Quantity < 0 ? OBVENO.DataFeedsCore.OrderDirections.Sell : OBVENO.DataFeedsCore.OrderDirections.Buy;
            order.QuantityToFill = Math.Abs(info.Quantity);
            order.Unfilled = order.QuantityToFill - Math.Abs(info.FilledQuantity);

            if (info.Price != 0)
            {
                order.Price = (decimal)info.Price;
            }

            order.State = info.Status switch
            {
                PropTradingProtocol.OrderStatusEnum.Active => OBVENO.DataFeedsCore.OrderStates.Active,
                PropTradingProtocol.OrderStatusEnum.Rejected => OBVENO.DataFeedsCore.OrderStates.Failed,
                _ => OBVENO.DataFeedsCore.OrderStates.Done
            };
        }
    }
}
