/*
 * Collects REST commands in a set and runs them in batches on a thread-pool timer. Enqueue adds a
 * command under the lock and starts the timer if there is none and no batch is running. Each tick
 * takes a snapshot of the set and empties it. It then runs each command through the REST client,
 * waiting on the throttle first, and sends successes to the response handlers and failures to the
 * error handlers. When a tick finds no commands and the stop conditions return true, the timer is
 * disposed until the next Enqueue. One lock guards the set, the timer and the executing flag, and
 * the handler delegates are swapped without locking.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BRARIVIA.Bittrex.Rest.Base;
using BRARIVIA.Bittrex.SystemMessages;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

internal sealed class CommandBatchPoller : BaseLoggerSource, IDisposable
{
	private readonly BittrexRestClient m_queryHandler;

	private Timer m_queryTimer;

	/// <summary>
	/// True while a tick is running a batch; it makes overlapping timer ticks return at once and
	/// stops a second timer being created.
	/// </summary>
	private bool m_queryExecuting;

	private readonly RequestThrottle m_throttle = new RequestThrottle();

	/// <summary>
	/// Volatile because the batch loop reads it outside the lock, so Dispose can stop a running
	/// batch before its next command.
	/// </summary>
	private volatile bool m_disposed;

	/// <summary>
	/// A set, so a command enqueued twice before a tick runs only once, as judged by CommandBase
	/// equality.
	/// </summary>
	private readonly HashSet<CommandBase> m_commands = new HashSet<CommandBase>();

	private readonly SyncRoot m_root = new SyncRoot();

	private Action<BaseResponse> m_onResponse;

	private Func<bool> m_onAccountInformationRequest;

	private TimeSpan m_queryInterval = TimeSpan.FromMilliseconds(250.0);

	private Action<string, CommandBase, BaseResponse> m_fnProcessError;

	public CommandBatchPoller(string query, string publicKey, string privateKey)
	{
		if (query.IsNullOrWhiteSpace())
		{
			throw new ArgumentNullException("query");
		}
		if (publicKey.IsNullOrWhiteSpace())
		{
			throw new ArgumentNullException("publicKey");
		}
		if (privateKey.IsNullOrWhiteSpace())
		{
			throw new ArgumentNullException("privateKey");
		}
		m_queryHandler = new BittrexRestClient(query, publicKey, privateKey)
		{
			ParentLoggerSource = this
		};
		base.LoggerName = "Rest";
	}

	public TimeSpan GetPollInterval()
	{
		return m_queryInterval;
	}

	/// <summary>
	/// The interval is read only when a timer is created, so a change takes effect after the
	/// current timer is disposed and a new one is started.
	/// </summary>
	public void SetPollInterval(TimeSpan value)
	{
		m_queryInterval = value;
	}

	/// <summary>
	/// Compare-and-swap loop: if another thread replaced the delegate between the read and the
	/// exchange, it retries with the newer value so no handler is lost.
	/// </summary>
	public void AddResponseHandler(Action<BaseResponse> handler)
	{
		Action<BaseResponse> previous = m_onResponse;
		Action<BaseResponse> comparand;
		do
		{
			comparand = previous;
			Action<BaseResponse> updated = (Action<BaseResponse>)Delegate.Combine(comparand, handler);
			previous = Interlocked.CompareExchange(ref m_onResponse, updated, comparand);
		}
		while (previous != comparand);
	}

	public void RemoveResponseHandler(Action<BaseResponse> handler)
	{
		Action<BaseResponse> previous = m_onResponse;
		Action<BaseResponse> comparand;
		do
		{
			comparand = previous;
			Action<BaseResponse> updated = (Action<BaseResponse>)Delegate.Remove(comparand, handler);
			previous = Interlocked.CompareExchange(ref m_onResponse, updated, comparand);
		}
		while (previous != comparand);
	}

	/// <summary>
	/// These conditions are checked only on a tick that finds no commands, and returning true
	/// disposes the timer.
	/// </summary>
	public void AddStopCondition(Func<bool> condition)
	{
		Func<bool> previous = m_onAccountInformationRequest;
		Func<bool> comparand;
		do
		{
			comparand = previous;
			Func<bool> updated = (Func<bool>)Delegate.Combine(comparand, condition);
			previous = Interlocked.CompareExchange(ref m_onAccountInformationRequest, updated, comparand);
		}
		while (previous != comparand);
	}

	public void RemoveStopCondition(Func<bool> condition)
	{
		Func<bool> previous = m_onAccountInformationRequest;
		Func<bool> comparand;
		do
		{
			comparand = previous;
			Func<bool> updated = (Func<bool>)Delegate.Remove(comparand, condition);
			previous = Interlocked.CompareExchange(ref m_onAccountInformationRequest, updated, comparand);
		}
		while (previous != comparand);
	}

	public void AddErrorHandler(Action<string, CommandBase, BaseResponse> handler)
	{
		Action<string, CommandBase, BaseResponse> previous = m_fnProcessError;
		Action<string, CommandBase, BaseResponse> comparand;
		do
		{
			comparand = previous;
			Action<string, CommandBase, BaseResponse> updated = (Action<string, CommandBase, BaseResponse>)Delegate.Combine(comparand, handler);
			previous = Interlocked.CompareExchange(ref m_fnProcessError, updated, comparand);
		}
		while (previous != comparand);
	}

	public void RemoveErrorHandler(Action<string, CommandBase, BaseResponse> handler)
	{
		Action<string, CommandBase, BaseResponse> previous = m_fnProcessError;
		Action<string, CommandBase, BaseResponse> comparand;
		do
		{
			comparand = previous;
			Action<string, CommandBase, BaseResponse> updated = (Action<string, CommandBase, BaseResponse>)Delegate.Remove(comparand, handler);
			previous = Interlocked.CompareExchange(ref m_fnProcessError, updated, comparand);
		}
		while (previous != comparand);
	}

	public void Enqueue(CommandBase cmd)
	{
		if (cmd == null)
		{
			throw new ArgumentNullException("cmd");
		}
		lock (m_root)
		{
			m_commands.Add(cmd);
			TriggerQueryTimer();
		}
	}

	private void TriggerQueryTimer()
	{
		// Must be called under m_root. It does nothing while a timer exists or a batch is running.
		if (!m_queryExecuting && m_queryTimer == null)
		{
			// Due time and period are both the interval, so with the default 250 ms the first tick
			// comes 250 ms after the first Enqueue.
			m_queryTimer = new Timer(TimerCallback, null, GetPollInterval(), GetPollInterval());
		}
	}

	private void TimerCallback(object state)
	{
		CommandBase[] commands;
		lock (m_root)
		{
			if (m_queryExecuting)
			{
				return;
			}
			m_queryExecuting = true;
			// The snapshot is taken under the lock, so Enqueue can add new commands while this
			// batch runs without changing it.
			commands = m_commands.CopyAndClear().CastToArray();
		}
		try
		{
			if (commands.Length == 0)
			{
				Func<bool> onAccountInformationRequest = m_onAccountInformationRequest;
				// A combined Func<bool> returns only the last delegate's result. With no
				// conditions registered, the timer keeps ticking.
				if (!(onAccountInformationRequest?.Invoke() ?? false))
				{
					return;
				}
				lock (m_root)
				{
					if (m_queryTimer == null)
					{
						return;
					}
					m_queryTimer.Dispose();
					m_queryTimer = null;
					return;
				}
			}
			// Runs the batch outside the lock, so Enqueue is not blocked by network calls.
			TimerCallback(commands);
		}
		catch (Exception ex)
		{
			this.LogError("Timer", ex, true);
		}
		finally
		{
			// The finally block also runs after the early returns above. It clears the flag and
			// restarts the timer if commands arrived while this tick was running.
			lock (m_root)
			{
				m_queryExecuting = false;
				if (m_commands.Count > 0)
				{
					TriggerQueryTimer();
				}
			}
		}
	}

	private void TimerCallback(IEnumerable<CommandBase> commands)
	{
		foreach (CommandBase command in commands)
		{
			if (m_disposed)
			{
				break;
			}
			CommandBase cmd = command;
			try
			{
				// Waits on the throttle before each request, so a large batch is spaced out rather
				// than sent at once.
				m_throttle.Throttle();
				BaseRestResponse res = m_queryHandler.Execute(cmd);
				if (res == null)
				{
					m_fnProcessError?.Invoke("No response.", cmd, null);
					continue;
				}
				if (!res.Success)
				{
					m_fnProcessError?.Invoke(res.Message, cmd, res);
					continue;
				}
				this.m_onResponse?.Invoke(res);
			}
			catch (Exception ex)
			{
				// Caught for each command, so one failing command does not abort the rest of the
				// batch.
				this.LogError($"Command processing error. Command: {cmd}", ex, true);
			}
		}
	}

	public void Dispose()
	{
		lock (m_root)
		{
			m_disposed = true;
			m_queryExecuting = false;
			m_queryTimer?.Dispose();
			m_commands.Clear();
		}
	}
}
