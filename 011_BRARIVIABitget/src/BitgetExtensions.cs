/*
 * Converts REST reply objects into the websocket message shapes, so orders, positions and margin
 * balances read over REST come out in the same form as websocket data. Each method only builds a
 * new object from its input. Decimals become strings through the invariant culture, so the decimal
 * separator is a dot whatever the thread culture. String timestamps with no parsed value become 0.
 */
using System;
using System.Globalization;
using System.Linq;
using BRARIVIA.Bitget.Common;
using Utils.Common;

namespace BRARIVIA.Bitget
{
    public static class BitgetExtensions
    {
        /// <summary>
        /// Builds a websocket order from a single-order REST reply: FilledQty becomes FillSz and
        /// FilledAmount becomes AccFillSize, while Size and OrderFee are not assigned here.
        /// </summary>
        public static WsMessages.BitgetOrder ToWsOrder(this RestMessages.OrderDetails restOrder)
        {
            return new WsMessages.BitgetOrder()
            {
                Time = restOrder.CTime,
                InstId = restOrder.Symbol,
                OrderId = restOrder.OrderId,
                ClientId = restOrder.ClientOid,
                OrdType = restOrder.OrderType,
                FillSz = (restOrder.FilledQty).ToString(CultureInfo.InvariantCulture),
                AvgPx = (restOrder.PriceAvg).ToString(CultureInfo.InvariantCulture),
                FillFee = (restOrder.Fee).ToString(CultureInfo.InvariantCulture),
                OrderPrice = (restOrder.Price ?? 0).ToString(CultureInfo.InvariantCulture),
                Status = restOrder.State,
                Side = restOrder.Side,
                Force = restOrder.TimeInForce,
                PosSide = restOrder.PosSide,
                MarginCoin = restOrder.MarginCoin,
                AccFillSize = restOrder.FilledAmount.ToString(CultureInfo.InvariantCulture)
            };
        }

        /// <summary>
        /// Parses with any number style under the invariant culture; when ToDecimal yields no value
        /// the result is 0, so a caller cannot tell a missing value from a real zero.
        /// </summary>
        public static decimal StrToDecimal(this string strNum)
        {
            return strNum.ToDecimal(NumberStyles.Any, CultureInfo.InvariantCulture).GetValueOrDefault();
        }

        public static WsMessages.BitgetPosition ToWsPosition(this RestMessages.SymbolPosition position)
        {
            return new WsMessages.BitgetPosition
            {
                Total = position.Total,
                InstId = position.Symbol,
                InstName = position.Symbol.Split('_').First(),
                RealizedPnl = position.AchievedProfits,
                Available = position.Available,
                AverageOpenPrice = position.AverageOpenPrice,
                Time = position.Ctime,
                HoldMode = position.HoldMode,
                HoldSide = position.HoldSide,
                KeepMarginRate = position.KeepMarginRate,
                Locked = position.Locked,
                Margin = position.Margin,
                MarginCoin = position.MarginCoin,
                UnRealizedPnl = position.UnrealizedPL,
                Leverage = position.Leverage
            };
        }

        /// <summary>
        /// Both ToMarginBlock overloads fill the same five MarginBlock fields, and
        /// MaxOpenPosAvailable comes from FixedMaxAvailable rather than the cross-margin figure.
        /// </summary>
        public static WsMessages.MarginBlock ToMarginBlock(this RestMessages.AccountInstrument wallet)
        {
            return new WsMessages.MarginBlock()
            {
                Available = (wallet.Available).ToString(CultureInfo.InvariantCulture),
                Locked = (wallet.Locked).ToString(CultureInfo.InvariantCulture),
                MarginCoin = wallet.MarginCoin,
                Equity = (wallet.Equity).ToString(CultureInfo.InvariantCulture),
                MaxOpenPosAvailable = wallet.FixedMaxAvailable.ToString(CultureInfo.InvariantCulture)
            };
        }

        public static WsMessages.MarginBlock ToMarginBlock(this RestMessages.PortfilioInfo wallet)
        {
            return new WsMessages.MarginBlock
            {
                Available = wallet.Available.ToString(CultureInfo.InvariantCulture),
                Locked = wallet.Locked.ToString(CultureInfo.InvariantCulture),
                MarginCoin = wallet.MarginCoin,
                Equity = wallet.Equity.ToString(CultureInfo.InvariantCulture),
                MaxOpenPosAvailable = wallet.FixedMaxAvailable.ToString(CultureInfo.InvariantCulture)
            };
        }
        
        /// <summary>
        /// Builds a websocket order from one entry of the order-list REST reply; unlike the
        /// single-order mapping it sets Size, UpdTime and OrderFee, but no fill size or average
        /// price.
        /// </summary>
        public static WsMessages.BitgetOrder ToWsOrder(this RestMessages.BitgetOrdersResponse.BitgetOrder order)
        {
            return new WsMessages.BitgetOrder()
            {
                InstId = order.Symbol,
                Time = order.CTime.ToInt64(NumberStyles.Integer, null).GetValueOrDefault(),
                ClientId = order.ClientId,
                OrdType = order.OrderType,
                MarginCoin = order.MarginCoin,
                Size = order.Size.ToString(CultureInfo.InvariantCulture),
                PosSide = order.PosSide,
                Side = order.Side,
                Status = order.State,
                OrderId = order.OrderId,
                OrderPrice = order.Price.ToString(CultureInfo.InvariantCulture),
                Force = order.TimeInForce,
                OrderFee = new[] { new WsMessages.Orderfee { FeeCurrency = order.MarginCoin, Fee = order.Fee.ToString(CultureInfo.InvariantCulture) } },
                UpdTime = order.UTime.ToInt64(NumberStyles.Integer, null).GetValueOrDefault()
            };
        }
    }
}
