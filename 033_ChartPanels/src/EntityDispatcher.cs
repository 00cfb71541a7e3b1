/*
 * Runs queued entities and actions on one background thread. Enqueue calls add items to the normal
 * queue; Run empties the priority queue, then waits up to 15 ms for one normal item, so the
 * priority queue is checked again between normal items. Start stores the callback and launches the
 * thread; Stop clears the callback and cancels. When the loop ends the thread empties both queues
 * and clears thr, which allows Start to be called again.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;

using OBVENO.DataFeedsCore;

using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

using BRARIVIA.Core.Models;
using System.Diagnostics.CodeAnalysis;

sealed class EntityDispatcher : BaseLoggerSource, IMessageQueue<IEntity>
{
	[AllowNull]
	[MaybeNull]
	CancellationTokenSource cts;
	[AllowNull]
	Thread thr;
	[AllowNull]
	[MaybeNull]
	Action<IEntity> del;
	[AllowNull]
	[MaybeNull]
	Action? interestCalcDel;
	readonly BlockingCollection<(IEntity item, Action action)> bc = new();
	readonly BlockingCollection<(IEntity item, Action action)> priorityBc = new();
	TimeSpan timeOut = TimeSpan.Zero;

	public EntityDispatcher()
	{
		LoggingLevel = LoggingLevel.Trace;
		LoggerName = "BRARIVIA.MsgSync";
	}

	public TimeSpan HeartbeatTimeout { get => timeOut; set => timeOut = value; }

	public event Action? Heartbeat
	{
		add { for (Action? prev = interestCalcDel, observed; ; prev = observed) if ((observed = Interlocked.CompareExchange(ref interestCalcDel, prev + value, prev)) == prev) break; }
		remove { for (Action? prev = interestCalcDel, observed; ; prev = observed) if ((observed = Interlocked.CompareExchange(ref interestCalcDel, prev - value, prev)) == prev) break; }
	}

	public void EnqueueEntity(IEntity request)
	{
		if (request is null) throw new ArgumentNullException(nameof(request));
		// An entity item carries a null action; ProcessItem skips whichever part is null.
		bc.Add((request, null));
	}

	public void Enqueue(IDataFeedConnector connector, IEntity request)
	{
		if (connector is null) throw new ArgumentNullException(nameof(connector));
		if (request is null) throw new ArgumentNullException(nameof(request));
		bc.Add((request, null));
	}

	public void Enqueue(IDataFeedConnector connector, Action action)
	{
		if (connector is null) throw new ArgumentNullException(nameof(connector));
		if (action is null) throw new ArgumentNullException(nameof(action));
		// An action item carries a null entity.
		bc.Add((null!, action));
	}

	public void Start(IDataFeedConnector connector, Action<IEntity> f)
	{
		if (connector is null) throw new ArgumentNullException(nameof(connector));
		if (f is null) throw new ArgumentNullException(nameof(f));
		// Only one run at a time: thr stays set until Run exits, so calling Start before then
		// throws.
		if (thr is not null) throw new InvalidOperationException();
		del = f;
		thr = new(Run) { IsBackground = true, Name = "BRARIVIA MessageQueuer" };
		cts = new();
		thr.Start();
		this.LogInfo("Message sync thread started");
	}

	public void Stop(IDataFeedConnector connector)
	{
		if (connector is null) throw new ArgumentNullException(nameof(connector));
		if (thr is null) throw new InvalidOperationException();
		// With del cleared, items taken before the loop sees cancellation are dropped with a
		// warning.
		del = null;
		cts?.Cancel();
	}

	void Run()
	{
		var ct = cts.Token;
		// The bounded wait lets the loop recheck the priority queue and cancellation at least
		// every 15 ms.
		int to = (int)TimeSpan.FromMilliseconds(15).TotalMilliseconds;
		while (!ct.IsCancellationRequested)
		{
			// An exception from a callback or action is logged, and the loop goes on with the next
			// item.
			try
			{
				// check priority mailbox
				while (priorityBc.TryTake(out var item))
				{
					this.LogDebug("take", item);
					ProcessItem(item);
				}

				// check normal
				try
				{
					if (bc.TryTake(out var item, to, ct))
					{
						this.LogDebug("take", item);
						ProcessItem(item);
					}
				}
				catch (OperationCanceledException)
				{
					break;
				}
			}
			catch (Exception e) { this.LogError("SyncThr", e, true); }
		}
		// Queues are cleared after the loop, so anything still pending at stop is discarded. thr is
		// cleared last, so a new Start cannot begin before this run has let go of cts and the queues.
		cts = null;
		priorityBc.Clear();
		bc.Clear();
		thr = null;
		this.LogInfo("Queuer stopped");
	}

	void ProcessItem((IEntity request, Action action) item)
	{
		if (del is null)
		{
			this.LogWarn("No callback attached to queue!");
			return;
		}
		// The entity goes to the callback before the action runs.
		if (item.request is not null) del(item.request);
		if (item.action is not null) item.action();
	}
}
