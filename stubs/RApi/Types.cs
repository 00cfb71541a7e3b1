// Stand-in for the R API (com.omnesys.rapi), which wraps a native library: only the members the Rithmic connector calls.
using System;

namespace com.omnesys.rapi;

/// <summary>The market data streams a subscription asks for; combined with bitwise OR.</summary>
[Flags]
public enum SubscriptionFlags
{
	Prints = 1,
	Quotes = 2,
	Best = 4
}

/// <summary>Whether a callback carries the snapshot taken on subscribing (Image) or a live update.</summary>
public enum CallbackType
{
	Image,
	Update
}

/// <summary>A value that the engine may leave unset: Use tells whether Value counts.</summary>
public struct Ignorable<T>
{
	public Ignorable(T value)
	{
		Value = value;
		Use = true;
	}

	public T Value { get; }

	public bool Use { get; }

	public bool Ignore => !Use;
}
