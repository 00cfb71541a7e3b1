/*
 * Turns each batch of full order-book snapshots for one security into incremental changes.
 * RaiseMarketDataUpdate passes every level to SnapshotDepthBook.ApplyLevel, which records new,
 * changed or side-switched levels and marks every price seen in the batch. Disconnect closes the
 * batch: GetChanges also zeroes and drops levels missing from the snapshot. Disconnect then raises
 * level-one events for a changed best bid and ask, raises the depth event, and calls Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

internal sealed class SnapshotDepthFeed : IMarketDataFeed
{
	private readonly Dictionary<Security, SnapshotDepthBook> _books = new();
	private Security _security;

	private event Action<Security, ICollection<MarketDepth>> NewMarketDeph;
	private event Action<Security, MarketDataType, DateTime, decimal, decimal> OnDepthHistoryData;

	public void SubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler)
	{
		NewMarketDeph += handler;
	}

	public void UnsubscribeMarketDepth(Action<Security, ICollection<MarketDepth>> handler)
	{
		NewMarketDeph -= handler;
	}

	public void SubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler)
	{
		OnDepthHistoryData += handler;
	}

	public void UnsubscribeLevelOne(Action<Security, MarketDataType, DateTime, decimal, decimal> handler)
	{
		OnDepthHistoryData -= handler;
	}

	public void Connect()
	{
		_security = null;
	}

	public void Disconnect()
	{
		if (_security == null)
			return;

		var table = _books[_security];
		// GetChanges has to run before BestBid and BestAsk are read, since it sets them to null
		// when they equal the last reported best.
		var marketDepths = table.GetChanges();

		if (table.BestBid() != null)
			NotifyMarketDepth(table.BestBid());

		if (table.BestAsk() != null)
			NotifyMarketDepth(table.BestAsk());

		if (marketDepths.Count > 0)
			NewMarketDeph?.Invoke(_security, marketDepths);

		// Reset clears the same list that was just passed to the handlers, so a handler that keeps
		// it must copy it during the call.
		table.Reset();
	}

	private void NotifyMarketDepth(MarketDepth? marketDepth)
	{
		if (OnDepthHistoryData == null)
			return;

		OnDepthHistoryData(_security, marketDepth.Type, marketDepth.Time, marketDepth.Price, marketDepth.Volume);
	}

	public void RaiseMarketDataUpdate(Security security, DateTime time, int position, decimal price, decimal volume, MarketDataType marketDataType, bool? isFix, string error)
	{
		if (_security != null && _security != security)
			throw new Exception(BRARIVIA.Localization.Lang.AllSecuritiesMustBeTheSameInDepthManager);

		_security = security;

		var table = _books.GetOrAdd(security, key => new SnapshotDepthBook());

		var marketDepth = new MarketDepth
		{
			Security = security,
			Time = time,
			Price = price,
			Volume = volume,
			Type = marketDataType
		};

		table.ApplyLevel(price, marketDepth);
	}

	private sealed class SnapshotDepthBook
	{
		private readonly List<MarketDepth> _accumulateMarketDepths = new();
		/// <summary>
		/// Prices seen in the current batch, changed or not; every path through ApplyLevel adds
		/// one.
		/// </summary>
		private readonly HashSet<decimal> _deletePricesForClear = new();
		private MarketDepth? _bestBid;
		private MarketDepth? _bestAsk;
		private MarketDepth? _oldBestBid;
		private MarketDepth? _oldBestAsk;
		private readonly SortedDictionary<decimal, MarketDepth> _prices = new();

		public MarketDepth? BestBid()
		{
			return _bestBid;
		}

		public MarketDepth? BestAsk()
		{
			return _bestAsk;
		}

		public void ApplyLevel(decimal price, MarketDepth marketDepth)
		{
			var oldMarket = _prices.TryGetValue(price);

			// Unchanged levels (same type and volume) are not reported but are still marked as
			// seen, so GetChanges keeps them.
			if (oldMarket != null)
			{
				// A price that moved to the other side is reported twice: first the old level with
				// volume 0, then the new one.
				if (oldMarket.Type != marketDepth.Type)
				{
					oldMarket.Volume = 0;

					_accumulateMarketDepths.Add(oldMarket);

					AddMarketDepth(marketDepth);
				}
				else if (oldMarket.Volume != marketDepth.Volume)
				{
					AddMarketDepth(marketDepth);
				}
				else
					_deletePricesForClear.Add(price);
			}
			else
				AddMarketDepth(marketDepth);

			// Best prices come only from levels in the current batch, because Reset clears them:
			// e.g. bids 10.4 and 10.5 in one batch give best bid 10.5.
			switch (marketDepth.Type)
			{
				case MarketDataType.Bid:
					if (_bestBid == null || marketDepth.Price > _bestBid.Price)
						SetBestBid(marketDepth);
					break;
				case MarketDataType.Ask:
					if (_bestAsk == null || marketDepth.Price < _bestAsk.Price)
						SetBestAsk(marketDepth);
					break;
			}
		}

		private void SetBestBid(MarketDepth? marketDepth)
		{
			_bestBid = marketDepth;
		}

		private void SetBestAsk(MarketDepth? marketDepth)
		{
			_bestAsk = marketDepth;
		}

		public IList<MarketDepth> GetChanges()
		{
			// _oldBestAsk and _oldBestBid hold the last best reported, so the comparison is
			// against that one. Example: ask 10.5 x 3 reported; a next batch with 10.5 x 3
			// reports no ask.
			if (_oldBestAsk != null)
			{
				if (_bestAsk != null && _bestAsk.Price == _oldBestAsk.Price && _bestAsk.Volume == _oldBestAsk.Volume)
					SetBestAsk(null);
				else if (_bestAsk != null)
					_oldBestAsk = _bestAsk;
			}
			else
				_oldBestAsk = _bestAsk;

			if (_oldBestBid != null)
			{
				if (_bestBid != null && _bestBid.Price == _oldBestBid.Price && _bestBid.Volume == _oldBestBid.Volume)
					SetBestBid(null);
				else if (_bestBid != null)
					_oldBestBid = _bestBid;
			}
			else
				_oldBestBid = _bestBid;

			// No ApplyLevel since the last Reset means nothing was marked, so an empty batch
			// leaves the book as it is instead of clearing it.
			if (_deletePricesForClear.Count == 0)
				return _accumulateMarketDepths;

			// A stored price missing from this batch's snapshot is treated as gone: e.g. book 10,
			// 11, 12 and batch 10, 12 report 11 x 0 and remove 11. ToArray is needed because the
			// loop removes from _prices.
			var marketDepths = _prices.Where(Predicate).Select(_ => _.Value).ToArray();

			foreach (var marketDepth in marketDepths)
			{
				marketDepth.Volume = 0;
				_prices.Remove(marketDepth.Price);
				_accumulateMarketDepths.Add(marketDepth);
			}
			return _accumulateMarketDepths;
		}

		public void Reset()
		{
			_accumulateMarketDepths.Clear();
			_deletePricesForClear.Clear();

			SetBestBid(null);
			SetBestAsk(null);
		}

		private void AddMarketDepth(MarketDepth marketDepth)
		{
			_prices[marketDepth.Price] = marketDepth;
			_accumulateMarketDepths.Add(marketDepth);
			_deletePricesForClear.Add(marketDepth.Price);
		}

		/// <summary>
		/// True for prices not seen in the current batch.
		/// </summary>
		private bool Predicate(KeyValuePair<decimal, MarketDepth> keyValuePair)
		{
			return !_deletePricesForClear.Contains(keyValuePair.Key);
		}
	}
}
