using System;
using System.Collections.Generic;
using System.Windows.Threading;
using SyveFen.TradingModule;
using SyveFen.TradingModule.Columns;
using OBVENO.DataFeedsCore;
using OBVENO.Types;

namespace BRARIVIA.Controls.SmartDom
{
    /// <summary>
    /// IDomControl object that controlled by a Smart Dom container.
    /// </summary>
    public interface IDomControl
    {
        /// <summary>
        /// Selected portfolio
        /// </summary>
        Portfolio SelectedPortfolio { get; set; }
        /// <summary>
        /// Selected security
        /// </summary>
        Security Security { get; set; }
        /// <summary>
        /// Current position for selected security and portfolio
        /// </summary>
        Position CurrentPosition { get; set; }

        /// <summary>
        /// Best Bid row
        /// </summary>
        OBVENOMarketDepthEventArgs BestBid { get; set; }
        /// <summary>
        /// Best Ask row
        /// </summary>
        OBVENOMarketDepthEventArgs BestAsk { get; set; }

        /// <summary>
        /// Instrument's Tick size
        /// </summary>
        decimal TickSize { get; }

        /// <summary>
        /// Instrument's Tick cost
        /// </summary>
        decimal TickCost { get; }

        /// <summary>
        /// Cumulative bids volume
        /// </summary>
        decimal CumulativeBids { get; set; }

        /// <summary>
        /// Cumulative asks volume
        /// </summary>
        decimal CumulativeAsks { get; set; }

        /// <summary>
        /// Maximum bid volume
        /// </summary>
        decimal MaxBidVolume { get; set; }

        /// <summary>
        /// Maximum ask volume
        /// </summary>
        decimal MaxAskVolume { get; set; }

        /// <summary>
        /// High of day price
        /// </summary>
        decimal HighOfDay { get; set; }

        /// <summary>
        /// Low of day price
        /// </summary>
        decimal LowOfDay { get; set; }

        /// <summary>
        /// Format string applied by GetVolumeString.
        /// </summary>
        string VolumeFormat { get; set; }

        /// <summary>
        /// Last trade
        /// </summary>
        Tick LastTrade { get; set; }

        /// <summary>
        /// Vertical DPI scaling; RowHeight includes it and ActualRowHeight does not.
        /// </summary>
        double DpiY { get; }

        /// <summary>
        /// Get orders by concrete price
        /// </summary>
        /// <param name="price">Price.</param>
        IEnumerable<Order> GetOrdersBytPrice(decimal price);

        /// <summary>
        /// Get OCO orders by concrete price
        /// </summary>
        /// <param name="price">Price.</param>
        IEnumerable<Order> GetOcoOrdersByPrice(decimal price);

        /// <summary>
        /// Get volume in a direction before concrete price
        /// </summary>
        /// <param name="price">Price.</param>
        /// <param name="direction">Direction.</param>
        decimal GetVolumeBefore(decimal price, OrderDirections direction);

        /// <summary>
        /// Height of row in DOM (with Dpi)
        /// </summary>
        int RowHeight { get; set; }
        
        /// <summary>
        /// Height of row in DOM (without Dpi)
        /// </summary>
        int ActualRowHeight { get; }

        /// <summary>
        /// We should use simple Orders mode
        /// </summary>
        bool SimpleOrderEntry { get; set; }

        /// <summary>
        /// UI Dispatcher
        /// </summary>
        Dispatcher Dispatcher { get; }

        /// <summary>
        /// Cancel list of orders
        /// </summary>
        /// <param name="orders">orders for canceling.</param>
        void CancelOrders(List<Order> orders);

        /// <summary>
        /// Cancel all orders
        /// </summary>
        void CancelAll();

        /// <summary>
        /// Cancel all Bids
        /// </summary>
        void CancelBids();

        /// <summary>
        /// Cancel all Asks
        /// </summary>
        void CancelAsks();

        /// <summary>
        /// Place new order
        /// </summary>
        /// <param name="direction">Direction</param>
        /// <param name="type">Type</param>
        /// <param name="price">Price</param>
        void OpenNewOrder(OrderDirections direction, OrderTypes type, decimal price);

        /// <summary>
        /// Modify orders
        /// </summary>
        /// <param name="orders">orders for modifing.</param>
        void ModifyOrders(List<Order> orders, decimal price);

        /// <summary>
        /// Get string representation of price
        /// </summary>
        /// <param name="price">price</param>
        string GetPriceString(decimal price);

        /// <summary>
        /// Get string representation of calue
        /// </summary>
        /// <param name="value">value</param>
        string GetVolumeString(decimal value);

        /// <summary>
        /// Get nearest position
        /// </summary>
        /// <param name="price">price that should be shrinked.</param>
        decimal ShrinkPrice(decimal price);

        /// <summary>
        /// Get y position by price
        /// </summary>
        /// <param name="price">price</param>
        int? GetYByPrice(decimal price);

        /// <summary>
        /// Call to center price
        /// </summary>
        void CenterPrice();

        /// <summary>
        /// Call to clear all current trades
        /// </summary>
        void CallClearAllCurrentTrades();

        /// <summary>
        /// Returns candle with concrete histogram interval.
        /// </summary>
        /// <param name="interval">Requested an interval.</param>
        /// <returns>Candle.</returns>
        Candle GetHistogram(HistogramInterval interval);

        /// <summary>
        /// Get row by price
        /// </summary>
        /// <param name="price">price for look up.</param>
        /// <param name="isAsk">price of ask row.</param>
        OBVENOMarketDepthEventArgs GetRowByPrice(decimal price, bool isAsk);

        /// <summary>
        /// Get unavailable row by price
        /// </summary>
        /// <param name="price">price for look up.</param>
        /// <param name="isAsk">price of ask row.</param>
        OBVENOMarketDepthEventArgs GetUnvailableRowByPrice(decimal price, bool isAsk);

        /// <summary>
        ///     Opens the note settings.
        /// </summary>
        /// <param name="note">Note.</param>
        /// <param name="column">Notes column.</param>
        void OpenNoteSettings(RowNote note, NotesColumn column);

        /// <summary>
        ///     Adds the columns
        /// </summary>
        /// <param name="columns">The columns.</param>
        void AddColumns(IEnumerable<IColumn> columns);

        /// <summary>
        ///     Removes all columns.
        /// </summary>
        void ClearColumns();

        /// <summary>
        ///     Moves the column.
        /// </summary>
        /// <param name="newIndex">The new index.</param>
        /// <param name="oldIndex">The old index.</param>
        void MoveColumn(int newIndex, int oldIndex);

        /// <summary>
        ///     Removes the column.
        /// </summary>
        /// <param name="column">The column.</param>
        void RemoveColumn(IColumn column);

        /// <summary>
        ///     Inserts the column.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="column">The column.</param>
        void InsertColumn(int index, IColumn column);
    }
}
