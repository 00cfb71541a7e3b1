using System;
using System.Collections.Generic;
using System.Threading;
using Utils.Common;

/// <summary>
/// Rate limit window.
/// </summary>
internal sealed class RateLimiter
{
	/// <summary>
	/// The maximum available outgoing packets per rate limit window.
	/// </summary>
	private readonly int maxPackets;

	/// <summary>
	/// The duration of a rate limit window.
	/// </summary>
	private readonly TimeSpan window;

	/// <summary>
	/// Timestamps of packets sent within the rate limit window, rounded to seconds (ticks).
	/// </summary>
	private readonly Queue<DateTime> usedPackets = new Queue<DateTime>();

	/// <summary>
	/// Initializes a new instance of the <see cref="RateLimiter"/> class.
	/// </summary>
	public RateLimiter()
	{
		// The limit is fixed here: at most 6 packets in any one-second window.
		this.maxPackets = 6;
		this.window = TimeSpan.FromSeconds(1);
	}

	/// <summary>
	/// Gets the maximum available outgoing packets per rate limit window.
	/// </summary>
	/// <returns>The maximum available outgoing packets per rate limit window.</returns>
	private int GetMaxPackets() => this.maxPackets;

	/// <summary>
	/// Gets the duration of a rate limit window.
	/// </summary>
	/// <returns>The duration of a rate limit window.</returns>
	private TimeSpan GetWindow() => this.window;

	/// <summary>
	/// Ensures the maximum allowed packets per rate limit window has not been exceeded.
	/// </summary>
	/// <remarks>
	/// This method enforces the outgoing packet rate limit window.
	/// </remarks>
	public void Throttle()
	{
		//
		// Calculate the current rate limit window packet count. If the packet count meets or exceeds the
		// maximum packets per second, then wait, thus forcing the application new packets to have a timestamp of a
		// different rate limit window.
		//

		DateTime rolloverTime = DateTime.Now.RoundToTicks(TimeSpan.TicksPerSecond);
		// The packet is counted before the limit check, so the packet that breaks the limit is
		// itself included in the count.
		this.usedPackets.Enqueue(rolloverTime);
		if (this.usedPackets.Count <= this.GetMaxPackets())
		{
			return;
		}

		DateTime expirationTime;
		// Entries stamped earlier than the current second are dropped, which leaves only the
		// packets of this second. The loop relies on the queue never being empty at this point:
		// the entry just added has the current stamp and is never removed.
		while ((expirationTime = this.usedPackets.Peek()) < rolloverTime)
		{
			_ = this.usedPackets.Dequeue();
		}

		// Still too many packets
		if (this.usedPackets.Count >= this.GetMaxPackets())
		{
			// Sleeping a full window pushes the caller's next packet into a later second. The
			// entry for this call stays stamped with the old second, so a later call discards it.
			Thread.Sleep(this.GetWindow());
		}
	}
}
