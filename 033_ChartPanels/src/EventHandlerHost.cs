/*
 * Holds a multicast callback taking a sender and an integer period, lets callers add and remove
 * handlers without locks, and invokes them all through Raise. Add and remove retry a
 * compare-exchange until no other thread has replaced the delegate in between, so concurrent
 * subscriptions are not lost.
 */
using System;
using System.Threading;

public sealed class EventHandlerHost
{
	#region Public

	public static int InstanceCount = 0;

	public int InstanceId;

	public EventHandlerHost()
	{
		InstanceCount++;
		InstanceId = InstanceCount;
	}

	public void AddHandler(Action<object, int> value)
	{
		Action<object, int> original;
		Action<object, int> current = _handler;
		do
		{
			original = current;
			Action<object, int> newHandler =
				(Action<object, int>)Delegate.Combine(original, value);
			current = Interlocked.CompareExchange(ref _handler, newHandler, original);
		}
		while (current != original);
	}

	public void RemoveHandler(Action<object, int> value)
	{
		Action<object, int> original;
		Action<object, int> current = _handler;
		do
		{
			original = current;
			Action<object, int> newHandler =
				(Action<object, int>)Delegate.Remove(original, value);
			current = Interlocked.CompareExchange(ref _handler, newHandler, original);
		}
		while (current != original);
	}

	#endregion

	#region Private

	private Action<object, int> _handler;

	public void Raise(object sender, int period)
	{
		// Reads the field once, so a concurrent remove cannot set it to null between the check and
		// the call.
		var handler = _handler;
		if (handler == null)
			return;

		handler(sender, period);
	}

	#endregion
}
