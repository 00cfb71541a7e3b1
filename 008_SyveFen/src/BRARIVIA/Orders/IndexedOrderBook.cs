using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using MarketDataType = OBVENO.Types.MarketDataType;
using BRARIVIA.Core;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;

namespace BRARIVIA.Orders;

/// <summary>
/// Class defines order book based on price levels
/// </summary>
internal sealed class IndexedOrderBook
{
    #region OrderEntry
    /// <summary>
    /// A pair is used as a collection item of orders to maintain
    /// a correct order book state.
    /// </summary>
    private sealed class OrderEntry
    {
        /// <summary>
        /// Store the current bid value
        /// </summary>
        private OBVENOMarketDepthEventArgs _bid;
        /// <summary>
        /// A referenced order to be tracked
        /// </summary>
        private readonly Order _order;

        /// <summary>
        /// Create a new instance of <see cref="OrderEntry"/> object
        /// </summary>
        /// <param name="order">A order to be tracked</param>
        /// <remarks>
        /// Note, the order volume starts at -1 until the first bid is received.
        /// </remarks>
        public OrderEntry(Order order)
        {
            if (order == null)
                throw new ArgumentNullException(nameof(order));
            this._order = order;
            OrderVolume = -1M;
        }

        #region Properties
        /// <summary>
        /// Get an order linked to this entry
        /// </summary>
        public Order Order => this._order;

        /// <summary>
        /// Get the volume estimated ahead of the order
        /// </summary>
        public decimal OrderVolume { get; private set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Set new market depth event to be tracked
        /// </summary>
        /// <param name="bid">A new bid value</param>
        public void SetMarketBid(OBVENOMarketDepthEventArgs bid)
        {
            if (bid == null)
                throw new ArgumentNullException(nameof(bid));

            // Minus one marks an order that has not seen depth yet; it is replaced by the first
            // update whatever its volume.
            if (OrderVolume == -1M || OrderVolume > bid.Volume)
                // If it's the first bid or the bid volume dropped below the order volume then fit order volume to the bid
            {
                // First depth update, or level volume now smaller than the estimate: the queue
                // ahead cannot exceed what rests at the level, so the estimate is clamped to the
                // level volume.
                SetOrderVolume(bid.Volume);
            }
            else if (this._bid != null) // If the level volume decreased, reduce the order volume
            {
                // Only a shrinking level moves the order forward; growth is ignored because new
                // volume joins behind the order. Example: estimate 30, level 50 -> 42 gives delta
                // 8 and estimate 22.
                var delta = this._bid.Volume - bid.Volume;

                if (delta > 0)
                    SetOrderVolume(Math.Max(0, OrderVolume - delta));
            }

            // Kept so the next update can be compared with this one; only set after the comparison
            // above.
            this._bid = bid;
        }
        #endregion

        #region Private methods
        private void SetOrderVolume(decimal value)
        {
            OrderVolume = value;
        }
        #endregion
    }
    #endregion

    private readonly Dictionary<int, OBVENOMarketDepthEventArgs> _asks;
    private readonly Dictionary<int, OBVENOMarketDepthEventArgs> _bids;

    /// <summary>
    /// Contain all created orders for price levels
    /// </summary>
    private readonly SyncDictionary<decimal, SyncList<Order>> _orderByPriceBook =
        new SyncDictionary<decimal, SyncList<Order>>();

    private readonly SyncDictionary<Order, OrderEntry> _orderEntries = new SyncDictionary<Order, OrderEntry>();
    private decimal _priceStep = decimal.One;
    private int _sid = 1;

    public IndexedOrderBook(Dictionary<int, OBVENOMarketDepthEventArgs> bids, Dictionary<int, OBVENOMarketDepthEventArgs> asks)
    {
        if (bids == null)
            throw new ArgumentNullException(nameof(bids));

        if (asks == null)
            throw new ArgumentNullException(nameof(asks));

        this._bids = bids;
        this._asks = asks;
    }

    #region Properties
    public decimal PriceStep => this._priceStep;

    public void SetPriceStep(decimal value)
    {
        this._priceStep = value;
    }

    public int ScaleDecimals => this._sid;

    public void SetScaleDecimals(int value)
    {
        this._sid = value;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Clear the book and create new entries for each order provided
    /// </summary>
    /// <param name="orders">An collection of orders to be tracked</param>
    public void Update(IEnumerable<Order> orders)
    {
        lock (this._orderByPriceBook.SyncRoot)
        {
            // Only the price book is cleared; entries in _orderEntries survive, which is what lets
            // Update() rebuild levels without losing estimates.
            this._orderByPriceBook.Clear();

            foreach (var order in orders)
                AddOrderEntry(order);
        }
    }

    public void RemoveOrder(Order value)
    {
        lock (this._orderByPriceBook.SyncRoot)
        {
            // The key is recomputed from the order's current price; if the price changed since it
            // was added, the old level is not found and the order stays listed there.
            var priceLevelKey = GetLevelPriceKey(value);

            if (this._orderByPriceBook.TryGetValue(priceLevelKey, out var priceLevelOrders))
                priceLevelOrders.Remove(value);
        }

        // Outside the price-book lock, so a reader may briefly find the order at its level with no
        // entry; lookups use TryGetValue and skip it.
        this._orderEntries.Remove(value);
    }

    public void Update()
    {
        lock (this._orderByPriceBook.SyncRoot)
        {
            // The list is copied before the rebuild, because Update(orders) clears the collections
            // being enumerated. The lock is reentrant, so the nested Update takes it again safely.
            var orders = _orderByPriceBook.Values.SelectMany(p => p).ToList();
            Update(orders);
        }
    }

    /// <summary>
    /// Set the last bid value associated with an appropriate order
    /// </summary>
    /// <remarks>
    /// Note, just the order entry bid only is updated.
    /// </remarks>
    /// <param name="mdEvent">A market depth event contain the new bid value</param>
    public void SetMarketBid(OBVENOMarketDepthEventArgs mdEvent)
    {
        // Zero-volume updates are dropped, so a level that empties never brings the estimate down
        // to zero through this path.
        if (mdEvent.Volume == 0)
            return;

        // Depth prices are integer ticks; multiplying by the step gives the decimal key used in
        // the price book. This must match the key built by GetLevelPriceKey, or no orders are
        // found.
        var orders = GetLevelOrders((decimal)mdEvent.price * PriceStep);

        var targetDir = mdEvent.type == MarketDataType.Bid ? OrderDirections.Buy : OrderDirections.Sell;

        foreach (
            var order in orders.Where(item => item.Direction == targetDir)               )
        {
            if (_orderEntries.TryGetValue(order, out var entry)) // Update order entry associated with an order
                entry.SetMarketBid(mdEvent);
        }
    }

    /// <summary>
    /// Obtain a collection of orders in term of this book for specified price level
    /// </summary>
    /// <param name="priceLevelKey">A price level to take orders</param>
    public IEnumerable<Order> GetOrderByPriceLevel(decimal priceLevelKey)
    {
        lock (this._orderByPriceBook.SyncRoot)
        {
            if (this._orderByPriceBook.TryGetValue(priceLevelKey, out var orders))
                return orders.Cache;
        }

        return Enumerable.Empty<Order>();
    }

    /// <summary>
    /// Get a minimum order volume from collection of orders tracked by this book
    /// </summary>
    /// <param name="priceLevelKey">A price level</param>
    /// <param name="direction">A order direction</param>
    /// <returns>
    /// 0 when no tracked orders are found for the price level;
    /// -1 when a tracked order has not received a bid yet;
    /// otherwise the minimum order volume.
    /// </returns>
    public decimal GetMinOrderVolumeByPriceLevel(decimal priceLevelKey, OrderDirections direction)
    {
        var orders = GetLevelOrders(priceLevelKey);

        var minimum = decimal.Zero;

        foreach (var target in orders.Where(item => item.Direction == direction))
        {
            if (_orderEntries.TryGetValue(target, out var entry))
            {
                // The zero check lets the first entry seed the minimum. A -1 entry wins any
                // comparison, so one unseen order makes the result -1; an entry at 0 resets the
                // seed, so a later larger value can replace it.
                if (entry.OrderVolume <= minimum || minimum == decimal.Zero)
                    minimum = entry.OrderVolume;
            }
        }

        return minimum;
    }
    #endregion

    #region Private methods
    private void AddOrderEntry(Order value)
    {
        var priceLevelKey = GetLevelPriceKey(value);

        /*
         * Create new OrderEntry only if the order isn't being tracked.
         */
        if (!_orderEntries.TryGetValue(value, out _))
        {
            var entry = new OrderEntry(value);

            // The depth dictionaries are keyed by tick index, the inverse of the conversion in
            // SetMarketBid. Example: key 101.25 with step 0.25 gives tick 405.
            var lastBid = GetBidsByDirection(value.Direction)
                .TryGetValue((int)(priceLevelKey / PriceStep));

            if (lastBid != null)
                entry.SetMarketBid(lastBid);

            _orderEntries.Add(value, entry);
        }

        _orderByPriceBook.GetOrAdd(priceLevelKey).Add(value);
    }

    private decimal GetLevelPriceKey(Order value)
    {
        // Non-limit orders are placed at their trigger price.
        var price = value.Type == OrderTypes.Limit
            ? value.Price
            : value.TriggerPrice;

        // Buy and sell prices are rounded by side, so both sides line up with the tick grid of the
        // depth data.
        return price.Scale(PriceStep, ScaleDecimals, value.Direction == OrderDirections.Buy, true);
    }

    /// <summary>
    /// Obtain dictionary of bids from order side
    /// </summary>
    /// <param name="direction">Order side (Buy or Sell)</param>
    /// <returns></returns>
    private Dictionary<int, OBVENOMarketDepthEventArgs> GetBidsByDirection(OrderDirections direction)
    {
        // Buy orders rest in bids, sell orders in asks.
        return direction == OrderDirections.Buy ? this._bids : this._asks;
    }

    /// <summary>
    /// Obtain a collection of order in term of this book
    /// </summary>
    /// <param name="priceLevelKey">A price level to take a collection of orders</param>
    /// <returns><see cref="Order"/> enumeration</returns>
    private IEnumerable<Order> GetLevelOrders(decimal priceLevelKey)
    {
        lock (_orderByPriceBook.SyncRoot)
        {
            if (!_orderByPriceBook.TryGetValue(priceLevelKey, out var orders))
                return Enumerable.Empty<Order>();

            // The cached snapshot is returned so callers can enumerate it after the lock is
            // released.
            return orders.Cache;
        }
    }
    #endregion
}
