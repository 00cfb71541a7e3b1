/*
 * Turns incremental per-security quote updates into batches of depth changes. ApplyUpdate marks
 * each security it touches and queues the resulting entries in that security's PriceLevelBook,
 * including zero-volume entries for removed or side-flipped levels. EnumerateSnapshots then drains
 * the queue of every marked security. The marks stay until ClearTouchedKeys is called, so callers
 * clear them after enumerating.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVENO.DataFeedsCore;

using Utils.Common.Collections;

internal sealed class DepthBook
{
	private readonly Dictionary<int, PriceLevelBook> _items = new();

	private readonly HashSet<int> _used = new();

	public void ClearTouchedKeys() => _used.Clear();

	public IEnumerable<Tuple<int, ICollection<MarketDepth>>> EnumerateSnapshots()
	{
		foreach (var secid in _used)
		{
			var values = _items[secid];

			yield return new Tuple<int, ICollection<MarketDepth>>(secid, values.TakeOrders());
		}
	}

	public void ApplyUpdate(
		int secid,
		DateTime time,
		decimal price,
		int buy,
		int sell)
	{
		_used.Add(secid);

		var levels = _items.GetOrAdd(secid, _ => new PriceLevelBook());

		// A -1 on either side deletes the level. Its last entry is queued again with zero volume
		// and then dropped. A price with no stored level is ignored, but its security stays
		// marked.
		if (buy == -1 || sell == -1)
		{
			var temp = levels.GetLevel(price);

			if (temp == null)
				return;

			levels.AddOrder(new MarketDepth
			{
				Time = temp.Time,
				Price = temp.Price,
				Volume = 0m,
				Type = temp.Type
			});
			levels.RemoveLevel(price);
			return;
		}

		var type = MarketDataType.Unknown;

		if (buy > 0)
			type = MarketDataType.Bid;

		// When both sides are positive, Ask wins; when neither is, the throw below fires.
		if (sell > 0)
			type = MarketDataType.Ask;

		if (type == MarketDataType.Unknown)
			throw new Exception("type matches to unknown, that is not possible!");

		var previous = levels.GetLevel(price);

		// When a price switches sides, a zero-volume entry for the old side is queued first.
		if (previous != null && previous.Type != type)
		{
			levels.AddOrder(new MarketDepth
			{
				Time = previous.Time,
				Price = previous.Price,
				Volume = 0m,
				Type = previous.Type
			});
		}

		var depth = new MarketDepth
		{
			Time = time,
			Price = price,
			Volume = type == MarketDataType.Bid ? buy : sell,
			Type = type
		};
		levels.AddOrder(depth);
		levels.SetLevel(price, depth);
	}

	public void ClearAll()
	{
		_items.Clear();
		_used.Clear();
	}

	private sealed class PriceLevelBook
	{
		private readonly SortedDictionary<decimal, MarketDepth> _items = new();

		private readonly List<MarketDepth> _removed = new();

		public MarketDepth GetLevel(decimal price) => _items.TryGetValue(price);

		public void SetLevel(
			decimal price,
			MarketDepth value) => _items[price] = value;

		public void RemoveLevel(
			decimal price) => _items.Remove(price);

		public void AddOrder(
			MarketDepth item) => _removed.Add(item);

		public IList<MarketDepth> TakeOrders()
		{
			// Copies the queue and then clears it, so each queued change is handed out only once.
			var result = _removed.ToList();

			_removed.Clear();

			return result;
		}
	}
}
