/*
 * Event data naming an instrument feed and flagging the update as first or last. All values are
 * set once in the constructor and are only read afterwards.
 */
using System;

sealed class InstrumentEventArgs : EventArgs
{
	readonly InstrumentFeed _instrument;
	readonly bool _firstUpdate;
	readonly bool _lastUpdate;

	public InstrumentEventArgs(InstrumentFeed instrument, bool firstUpdate, bool lastUpdate)
	{
		_instrument = instrument;
		_firstUpdate = firstUpdate;
		_lastUpdate = lastUpdate;
	}

	public InstrumentFeed Instrument => _instrument;

	public bool IsFirstUpdate()
	{
		return _firstUpdate;
	}

	public bool IsLastUpdate()
	{
		return _lastUpdate;
	}
}
