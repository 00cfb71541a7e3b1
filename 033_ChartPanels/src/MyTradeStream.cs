/*
 * Adapts a connector's own-trade feed to a mutable-enumerable collection. New trades from the
 * connector raise Added one at a time, and any portfolio change on the session raises Cleared.
 * Enumeration reads the connector's current trade list directly. Changed and Removed are never
 * raised here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

internal sealed class MyTradeStream : IMutableEnumerable<MyTrade>, IEnumerable<MyTrade>, IEnumerable, IDisposable
{
	private readonly IDataFeedConnector connector;

	private readonly IDataFeedSession session;

	private bool disposed;

	public event Action<MyTrade> Added;

	public event Action<MyTrade> Changed;

	public event Action<MyTrade> Removed;

	public event Action Cleared;

	public MyTradeStream(IDataFeedConnector d, IDataFeedSession s)
	{
		if (d == null)
		{
			throw new ArgumentNullException("source");
		}
		if (s == null)
		{
			throw new ArgumentNullException("lookups");
		}
		connector = d;
		session = s;
		// Both subscriptions stay active until Dispose removes them.
		d.NewMyTrades += OnNewMyTrades;
		s.SubscribePortfolios(OnPortfolioChanged);
	}

	private void OnNewMyTrades(IEnumerable<MyTrade> d)
	{
		foreach (MyTrade item in d)
		{
			this.Added?.Invoke(item);
		}
	}

	private void OnPortfolioChanged(Portfolio d)
	{
		this.Cleared?.Invoke();
	}

	public IEnumerator<MyTrade> GetEnumerator()
	{
		return connector.MyTrades.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public void Dispose()
	{
		// A second Dispose call throws instead of being ignored.
		if (disposed)
		{
			throw new ObjectDisposedException("MyTradesSource");
		}
		disposed = true;
		connector.NewMyTrades -= OnNewMyTrades;
		session.UnsubscribePortfolios(OnPortfolioChanged);
	}
}
