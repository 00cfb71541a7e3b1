/*
 * Event data for the trades added and removed in one change, each held as a sequence of
 * notifications.
 */
using System;
using System.Collections.Generic;

internal sealed class TradesChangedEventArgs : EventArgs
{
	/// <summary>
	/// Null until set. The getters return the same sequence that was passed in.
	/// </summary>
	private IEnumerable<Notification> _addedTrades;
	private IEnumerable<Notification> _removedTrades;

	public IEnumerable<Notification> GetAddedTrades()
	{
		return _addedTrades;
	}

	public void SetAddedTrades(IEnumerable<Notification> trades)
	{
		_addedTrades = trades;
	}

	public IEnumerable<Notification> GetRemovedTrades()
	{
		return _removedTrades;
	}

	public void SetRemovedTrades(IEnumerable<Notification> trades)
	{
		_removedTrades = trades;
	}
}
