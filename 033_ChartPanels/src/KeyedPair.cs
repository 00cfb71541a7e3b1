/*
 * Immutable pair of a key and an instrument whose equality and hash depend on both values,
 * compared with their default equality comparers, so it can serve as a dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class KeyedPair<TKey, TInstrument>
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TKey key;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly TInstrument instrument;

	[DebuggerHidden]
	public KeyedPair(TKey key, TInstrument instrument)
	{
		this.key = key;
		this.instrument = instrument;
	}

	public TKey GetKey()
	{
		return key;
	}

	public TInstrument Instrument
	{
		get
		{
			return instrument;
		}
	}

	[DebuggerHidden]
	public override bool Equals(object? obj)
	{
		KeyedPair<TKey, TInstrument>? other = obj as KeyedPair<TKey, TInstrument>;
		// other is null when obj is not a KeyedPair with the same type arguments, and that case
		// returns false.
		if (object.ReferenceEquals(this, other))
		{
			return true;
		}
		if (other != null && EqualityComparer<TKey>.Default.Equals(key, other.key))
		{
			return EqualityComparer<TInstrument>.Default.Equals(instrument, other.instrument);
		}
		return false;
	}

	[DebuggerHidden]
	public override int GetHashCode()
	{
		// Combines both hashes with fixed multipliers. The default comparer gives 0 for a null key
		// or instrument, so nulls hash without throwing.
		return (((-1090907329 + EqualityComparer<TKey>.Default.GetHashCode(key!)) * -1521134295) + EqualityComparer<TInstrument>.Default.GetHashCode(instrument!));
	}

	[DebuggerHidden]
	public override string ToString()
	{
		IFormatProvider? provider = null;
		string format = "(Id: {0}, Instrument: {1})";
		return string.Format(provider, format, key?.ToString(), instrument?.ToString());
	}
}
