/*
 * Buffers trades and order-book updates per contract and releases them in batches, at most once
 * per period of event time. Trades and depth levels go into the contract's bucket, and
 * CheckLimitTime compares the entity's own timestamp with the last push. Once more than Period has
 * passed, PushPeriodHasEnded emits every bucket and empties it. Other entity types skip the buffer
 * and are pushed at once, and the flush type forces an emit before it is forwarded.
 */
using System;
using System.Collections.Generic;

using Utils.Common.Collections;

using BRARIVIA.Core.Models;

internal sealed class ContractThrottle
{
	/// <summary>
	/// Marker type that forces buffered data out before the marker itself is passed on.
	/// </summary>
	private const EntityTypes FlushEntityType = (EntityTypes)(-15);

	private readonly Action<IEntity> _pushAction;

	private readonly Dictionary<Contract, ContractBucket> _queues = new Dictionary<Contract, ContractBucket>();
	private DateTime _lastPushTime;

	public ContractThrottle(Action<IEntity> pPushAction, TimeSpan pPeriod)
	{
		if(pPushAction == null)
		{
			throw new ArgumentNullException(nameof(pPushAction));
		}

		if(pPeriod <= TimeSpan.Zero)
		{
			throw new ArgumentOutOfRangeException(nameof(pPeriod));
		}

		this._pushAction = pPushAction;
		this.Period = pPeriod;
	}

	public TimeSpan Period { get; }

	public void Process(IEntity pEntity)
	{
		if(pEntity == null)
		{
			throw new ArgumentNullException(nameof(pEntity));
		}

		switch(pEntity.EntityType)
		{
			case EntityTypes.Trade:
				Trade trade = (Trade)pEntity;
				this._queues.GetOrAdd(trade.Contract).Trades.Add(trade);

				// The trade is stored before the check, so any push it triggers includes it.
				var limitPeriod = EntityExtensions.GetEntityTime(trade);
				this.CheckLimitTime(limitPeriod);
				break;
			case EntityTypes.MarketDepth:
				MarketDepth marketDepth = (MarketDepth)pEntity;

				// Depth is keyed by price, so a newer update at the same price replaces the older
				// one and only the latest state of each level is emitted.
				if(marketDepth.IsAsk)
				{
					this._queues.GetOrAdd(marketDepth.Contract).GetAsks()[marketDepth.Price] = marketDepth;
				}
				else
				{
					this._queues.GetOrAdd(marketDepth.Contract).GetBids()[marketDepth.Price] = marketDepth;
				}

				limitPeriod = EntityExtensions.GetEntityTime(marketDepth);
				this.CheckLimitTime(limitPeriod);
				break;
			case FlushEntityType:
				// The snapshot is stamped with the last push time, which this path leaves
				// unchanged, so the next periodic check still measures from the previous push.
				this.PushPeriodHasEnded(this._lastPushTime);
				this._pushAction(pEntity);
				break;
			default:
				this._pushAction(pEntity);
				break;
		}
	}

	public void Reset()
	{
		// Buffered data is dropped without being pushed.
		this._queues.Clear();

		this._lastPushTime = default;
	}

	private void CheckLimitTime(DateTime pEventTime)
	{
		// The comparison is strict. With a 1 s period and a last push at 10 s, an event at 11 s
		// keeps waiting, while one at 11.5 s pushes and becomes the new reference.
		if(pEventTime - this._lastPushTime > this.Period)
		{
			this._lastPushTime = pEventTime;

			this.PushPeriodHasEnded(pEventTime);
		}
	}

	/// <summary>
	/// For each contract, asks and bids go out as one snapshot (asks first, then bids) stamped with
	/// the reference time, followed by the trades in arrival order.
	/// </summary>
	private void PushPeriodHasEnded(DateTime pReferenceTime)
	{
		foreach(var pair in this._queues)
		{
			var contract = pair.Key;
			var queue = pair.Value;

			if(queue.GetAsks().Count > 0 || queue.GetBids().Count > 0)
			{
				MarketDepth[] depths = new MarketDepth[queue.GetAsks().Count + queue.GetBids().Count];
				queue.GetAsks().Values.CopyTo(depths, 0);
				queue.GetBids().Values.CopyTo(depths, queue.GetAsks().Count);

				this._pushAction(new MarketDepthSnapshot(contract, pReferenceTime, depths));
			}

			foreach(var trade in queue.Trades)
			{
				this._pushAction(trade);
			}

			if(queue.Trades.Count > 0 || queue.GetAsks().Count > 0 || queue.GetBids().Count > 0)
			{
				queue.Clear2();
			}
		}
	}

	private sealed class ContractBucket
	{
		private readonly List<Trade> _trades = new List<Trade>();
		private readonly Dictionary<decimal, MarketDepth> _askDepths = new Dictionary<decimal, MarketDepth>();
		private readonly Dictionary<decimal, MarketDepth> _bidDepths = new Dictionary<decimal, MarketDepth>();

		public List<Trade> Trades
		{
			get { return this._trades; }
		}

		public Dictionary<decimal, MarketDepth> GetAsks()
		{
			return this._askDepths;
		}

		public Dictionary<decimal, MarketDepth> GetBids()
		{
			return this._bidDepths;
		}

		public void Clear2()
		{
			this.Trades.Clear();
			this.GetAsks().Clear();
			this.GetBids().Clear();
		}
	}
}
