/*
 * Wraps another depth manager and republishes its order book grouped into buckets keyed by a price
 * from IPriceScaler. For each scaled price, each side keeps the raw rows that fell into it plus
 * one aggregate row whose Volume and OrdersCount are their sums. Raw depth updates go through
 * GetRowAndFill, which patches the buckets and emits copies of every touched aggregate. Best bid
 * and ask updates are stored raw and re-emitted with a scaled price. Scale rebuilds everything
 * from the wrapped manager's full rows, first emitting zero-volume copies of the old buckets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common;
using Utils.Common.Collections;

namespace OBVENO.Types
{
	public class ScaleDomManager : IDomManager
	{
		/// <summary>
		/// Maps scaled price to a pair: raw price to its last raw row, and the aggregate row. _bids
		/// has the same shape.
		/// </summary>
		private readonly Dictionary<int, (Dictionary<int, OBVENOMarketDepthEventArgs> Prices, OBVENOMarketDepthEventArgs Scaled)> _asks =
			new Dictionary<int, (Dictionary<int, OBVENOMarketDepthEventArgs> Prices, OBVENOMarketDepthEventArgs Scaled)>();
		private readonly Dictionary<int, (Dictionary<int, OBVENOMarketDepthEventArgs> Prices, OBVENOMarketDepthEventArgs Scaled)> _bids =
			new Dictionary<int, (Dictionary<int, OBVENOMarketDepthEventArgs> Prices, OBVENOMarketDepthEventArgs Scaled)>();
		/// <summary>
		/// Holds the scaled prices touched by the current GetRowAndFill call. It is cleared at the
		/// start of each call and is used only under the lock.
		/// </summary>
		private readonly HashSet<int> _scaledToUpdate = new HashSet<int>();
		
		private readonly IDomManager _domManager;
		private readonly IPriceScaler _priceScaler;
		
		private OBVENOMarketDepthEventArgs _bid;
		private OBVENOMarketDepthEventArgs _ask;

		public ScaleDomManager(IDomManager domManager, IPriceScaler priceScaler)
		{
			if (domManager == null) throw new ArgumentNullException(nameof(domManager));
			if (priceScaler == null) throw new ArgumentNullException(nameof(priceScaler));

			_domManager = domManager;
			_priceScaler = priceScaler;
			// Handlers are attached before the first Scale builds the buckets from the wrapped
			// manager's current rows.
			_domManager.OnNewDepthData += RawNewDepthData;
			_domManager.BestBidAskUpdate += RawBestBidAskUpdate;

			Scale();
		}
		
		public SyncRoot Sync => _domManager.Sync;
		public decimal CumAsksVolume => _domManager.CumAsksVolume;
		public decimal CumBidsVolume => _domManager.CumBidsVolume;
		public OBVENOMarketDepthEventArgs BestAsk => _domManager.BestAsk;
		public OBVENOMarketDepthEventArgs BestBid => _domManager.BestBid;
		public List<OBVENOMarketDepthEventArgs> GetBidRow => GetRow(MarketDataType.Bid);
		public List<OBVENOMarketDepthEventArgs> GetAskRow => GetRow(MarketDataType.Ask);

		public event Action<OBVENOMarketDepthEventArgs> BestBidAskUpdate;

		public event Action<List<OBVENOMarketDepthEventArgs>> OnNewDepthData;

		/// <summary>
		/// Under the lock, clears both sides, refills them from the full raw rows and rescales the
		/// last stored best bid and ask. Events are raised only after the lock is released.
		/// </summary>
		public void Scale()
		{
			var changed = new List<OBVENOMarketDepthEventArgs>();

			OBVENOMarketDepthEventArgs bid = null;
			OBVENOMarketDepthEventArgs ask = null;

			lock (Sync)
			{
				GetRowFromScaled(_bids, changed);
				GetRowFromScaled(_asks, changed);

				// These run after the clears, so a scaled price that still has volume appears
				// twice in changed: first zeroed, then with its new total.
				GetRowAndFill(_domManager.GetBidRow, changed);
				GetRowAndFill(_domManager.GetAskRow, changed);

				if (_bid != null)
					bid = ScaleRow(_bid);
				
				if (_ask != null)
					ask = ScaleRow(_ask);
			}

			if (bid != null)
				BestBidAskUpdate?.Invoke(bid);
			
			if (ask != null)
				BestBidAskUpdate?.Invoke(ask);
			
			OnNewDepthData?.Invoke(changed);
		}

		private void RawNewDepthData(List<OBVENOMarketDepthEventArgs> rows)
		{
			var newData = new List<OBVENOMarketDepthEventArgs>();
			
			GetRowAndFill(rows, newData);
			
			OnNewDepthData?.Invoke(newData);
		}
		
		/// <summary>
		/// Keeps the raw row so a later Scale can rescale it, then emits a new row with only the
		/// price scaled.
		/// </summary>
		private void RawBestBidAskUpdate(OBVENOMarketDepthEventArgs row)
		{
			StoreRow(row);
			
			var newRow = ScaleRow(row);
			
			BestBidAskUpdate?.Invoke(newRow);
		}

		private void StoreRow(OBVENOMarketDepthEventArgs row)
		{
			lock (Sync)
			{
				switch (row.type)
				{
					case MarketDataType.Bid:
						_bid = row;
						break;
					case MarketDataType.Ask:
						_ask = row;
						break;
					default:
						throw new ArgumentOutOfRangeException(nameof(row.type), row.type, null);
				}
			}
		}

		/// <summary>
		/// Builds a new row and leaves the raw one untouched. The scaler is told whether the row is
		/// a bid.
		/// </summary>
		private OBVENOMarketDepthEventArgs ScaleRow(OBVENOMarketDepthEventArgs row)
		{
			return new OBVENOMarketDepthEventArgs
			{
				time = row.time,
				type = row.type,
				price = _priceScaler.Scale(row.price, row.type == MarketDataType.Bid),
				Volume = row.Volume,
				OrdersCount = row.OrdersCount
			};
		}

		/// <summary>
		/// For each row, subtracts the earlier contribution of the same raw price from its
		/// aggregate. It then adds the new one if Volume &gt; 0, or drops that raw price otherwise.
		/// For example, suppose raw bids 100 (vol 5) and 101 (vol 3) both scale to 100, giving a
		/// total of 8. A row for 101 with Volume 0 then subtracts 3 and removes 101, and the
		/// aggregate with 5 is appended to target.
		/// </summary>
		private void GetRowAndFill(List<OBVENOMarketDepthEventArgs> rows, List<OBVENOMarketDepthEventArgs> target)
		{
			OBVENOMarketDepthEventArgs first = default;
			bool asks = default;
			
			Dictionary<int, (Dictionary<int, OBVENOMarketDepthEventArgs> Prices, OBVENOMarketDepthEventArgs Scaled)> storage;
			lock (Sync)
			{
				_scaledToUpdate.Clear();
				
				foreach (var depth in rows)
				{
					first = depth;
					// True for bid rows. It picks _bids and is passed to the scaler as the bid
					// flag.
					asks = first.type == MarketDataType.Bid;
					
					storage = asks ? _bids : _asks;
					
					var scaledPrice = _priceScaler.Scale(first.price, asks);
					
					// A new bucket's aggregate starts with zero Volume and OrdersCount.
					if (!storage.TryGetValue(scaledPrice, out var data))
					{
						var scaled = new OBVENOMarketDepthEventArgs
						{
							type = first.type,
							time = first.time,
							price = scaledPrice
						};
						
						data = (new Dictionary<int, OBVENOMarketDepthEventArgs>(), scaled);
						
						storage.Add(scaledPrice, data);
					}
					
					var (row, scaled1) = data;
					
					var store = row.TryGetValue(first.price);

					if (store != null)  
					{
						scaled1.Volume -= store.Volume;
						scaled1.OrdersCount -= store.OrdersCount;
					}

					if (first.Volume > 0)
					{
						row[first.price] = first;
						// The aggregate's time moves only when a row adds volume.
						scaled1.time = first.time;
						scaled1.Volume += first.Volume;
						scaled1.OrdersCount += first.OrdersCount;
					}
					else
						row.Remove(first.price);
					
					// запоним, что бы не отправить цену которая всё равно уже обновилась новыми данными
					
					_scaledToUpdate.Add(scaledPrice);
				}
				
				// Both sides are checked for each touched price, and the null checks cover a price
				// present on only one side. A bucket whose total reached 0 is removed and its
				// zeroed copy emitted, so listeners can clear that level.
				foreach (var scaledToUpdate in _scaledToUpdate)
				{
					var bid = _bids.TryGetValue(scaledToUpdate).Scaled;
					var ask = _asks.TryGetValue(scaledToUpdate).Scaled;
					
					if (bid != null && bid.Volume == 0)
					{
						_bids.Remove(scaledToUpdate);
						
						target.Add(bid.GetCopy());
					}
					
					if (ask != null && ask.Volume == 0)
					{
						_asks.Remove(scaledToUpdate);
						
						target.Add(ask.GetCopy());
					}
					
					if (bid != null && bid.Volume > 0)
						target.Add(bid.GetCopy());
					
					if (ask != null && ask.Volume > 0)
						target.Add(ask.GetCopy());
				}
			}
		}

		/// <summary>
		/// Empties one side and appends a zeroed copy of each aggregate, so listeners remove those
		/// levels.
		/// </summary>
		private void GetRowFromScaled(Dictionary<int, (Dictionary<int, OBVENOMarketDepthEventArgs> Prices, OBVENOMarketDepthEventArgs Scaled)> storage, List<OBVENOMarketDepthEventArgs> target)
		{
			foreach (var (_, scaled) in storage.Values)
			{
				var copy = scaled.GetCopy();

				copy.Volume = 0;
				copy.OrdersCount = 0;

				target.Add(copy);
			}

			storage.Clear();
		}

		private List<OBVENOMarketDepthEventArgs> GetRow(MarketDataType type)
		{
			// Returns copies, so callers cannot alter the stored aggregates.
			lock (Sync)
				return (type == MarketDataType.Bid ? _bids : _asks).Values.Where(i => i.Scaled.type == type).Select(i => i.Scaled.GetCopy()).ToList();
		}
	}
}
