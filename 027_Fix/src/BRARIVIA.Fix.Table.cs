/*
 * Collects order-book levels for one security at a time and publishes them as batches of changes.
 * RaiseMarketDataUpdate sets or removes a price level in a per-security DepthBook, which records
 * each change. For position 1 with non-zero price and volume it also raises the level-one event.
 * Disconnect takes the recorded changes for the current security and raises the depth event with
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

internal sealed class DepthFeed : IMarketDataFeed
{
	private readonly Dictionary<Security, DepthBook> _books = new();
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
		// Only the current security is forgotten, so updates for another security are accepted
		// again; books and any changes not yet taken stay in _books.
		_security = null;
	}

	public void Disconnect()
	{
		if (_security == null)
			return;

		// The indexer cannot miss here, because _security is only set right before a GetOrAdd for
		// that same security.
		var table = _books[_security];
		var marketDepths = table.TakeChanges();

		if (marketDepths.Count > 0)
			NewMarketDeph?.Invoke(_security, marketDepths);
	}

	public void RaiseMarketDataUpdate(Security security, DateTime time, int position, decimal price, decimal volume, MarketDataType marketDataType, bool? isFix, string error)
	{
		// Repeated updates for the same security are fine; a different security before the next
		// Connect throws.
		if (_security != null && _security != security)
			throw new Exception(BRARIVIA.Localization.Lang.AllSecuritiesMustBeTheSameInDepthManager);

		_security = security;

		var table = _books.GetOrAdd(security, key => new DepthBook());

		// Any non-null isFix, true or false, sets the level; null removes it.
		if (isFix != null)
		{
			var marketDepth = new MarketDepth
			{
				Security = security,
				Time = time,
				Price = price,
				Volume = volume,
				Type = marketDataType
			};
			table.SetLevel(price, marketDepth);
			if (position == 1)
				if (marketDepth.Price != 0 && marketDepth.Volume != 0)
					OnDepthHistoryData?.Invoke(security, marketDataType, time, marketDepth.Price, marketDepth.Volume);
		}
		else
			table.RemoveLevel(price);
	}

	private sealed class DepthBook
	{
		private readonly SortedDictionary<decimal, MarketDepth> _prices = new();
		private readonly List<MarketDepth> _marketDepths = new();

		public void SetLevel(decimal bestBid, MarketDepth marketDepth)
		{
			_prices[bestBid] = marketDepth;
			_marketDepths.Add(marketDepth);
		}

		public void RemoveLevel(decimal price)
		{
			var marketDepth = _prices.TryGetValue(price);

			if (marketDepth == null)
				return;

			// A removal is reported as the stored level with volume 0, e.g. removing price 10.5
			// puts 10.5 x 0 into the next batch.
			marketDepth.Volume = 0;

			_marketDepths.Add(marketDepth);
			_prices.Remove(price);
		}

		public IList<MarketDepth> TakeChanges()
		{
			// The list is copied before clearing, so the returned list is not emptied when the
			// next batch is taken.
			var result = _marketDepths.ToList();
			_marketDepths.Clear();
			return result;
		}
	}
}
