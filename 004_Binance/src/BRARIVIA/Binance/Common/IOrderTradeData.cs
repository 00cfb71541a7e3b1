using System;

// ReSharper disable once CheckNamespace
namespace BRARIVIA.Binance.Common
{
    /// <summary>
    /// An order or trade report of the user data stream, spot or futures.
    /// </summary>
    internal interface IOrderTradeData
    {
        string Symbol { get; }

        string NewClientOrderId { get; }

        string OriginalClientOrderId { get; }

        OrderSides Side { get; }

        OrderTypes Type { get; }

        TimeInForce? TimeInForce { get; }

        decimal Quantity { get; }

        decimal Price { get; }

        decimal? StopPrice { get; }

        ExecutionTypes ExecutionType { get; }

        OrderStatuses OrderStatus { get; }

        long OrderId { get; }

        decimal QuantityOfLastFilledTrade { get; }

        decimal PriceOfLastFilledTrade { get; }

        decimal Commission { get; }

        string CommissionAsset { get; }

        DateTime TimeStamp { get; }

        long TradeId { get; }

        bool IsBuyerMaker { get; }
    }
}
