/*
 * Queues REST commands and sends them in batches from a thread-pool timer, one by one through a
 * rate limiter and a BitmexRestClient. Enqueue adds a command to a set under _syncRoot and starts
 * the timer if none is running. Each tick takes the pending commands out, sends them, and reports
 * each result to the response or error handlers. When a tick finds nothing pending, the ready
 * checks decide whether the timer is torn down; the next Enqueue then starts a new one. Dispose
 * stops further sends and drops queued commands.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Bitmex.Rest.Models;
using BRARIVIA.Bitmex.SystemMessages;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

internal sealed class CommandBatcher : BaseLoggerSource, IDisposable
{
	private readonly BitmexRestClient _executer;
	private readonly RateLimiter _throttle = new RateLimiter();
	/// <summary>
	/// Being a set, a command already pending (by the set's equality) is sent once per batch;
	/// HashSet iteration order is not insertion order, so commands within a batch need not go out
	/// in the order they were enqueued.
	/// </summary>
	private readonly HashSet<BaseCommand> _commands = new HashSet<BaseCommand>();
	private readonly SyncRoot _syncRoot = new SyncRoot();

	private System.Threading.Timer _timer;
	/// <summary>
	/// True while a tick is inside its batch; it guards against overlapping timer callbacks, since
	/// a slow batch can outlast the interval and the timer fires again on another thread.
	/// </summary>
	private bool _continueRequest;
	/// <summary>
	/// Read only when a timer is created, so SetFlushInterval affects the next timer, not one
	/// already running.
	/// </summary>
	private TimeSpan _checkInterval = TimeSpan.FromMilliseconds(250.0);
	/// <summary>
	/// Volatile because ProcessCommands reads it outside the lock to stop mid-batch after Dispose.
	/// </summary>
	private volatile bool _isDisposed;
	private Action<BaseResponse> ResponseAttached;
	private Func<bool> ContinueAttached;
	private Action<string, BaseCommand, BaseResponse> CommandFailed;

	public CommandBatcher(string url, string apiKey, string apiSecret)
	{
		if (url.IsNullOrWhiteSpace()) throw new ArgumentNullException(nameof(url));
		if (apiKey.IsNullOrWhiteSpace()) throw new ArgumentNullException(nameof(apiKey));
		if (apiSecret.IsNullOrWhiteSpace()) throw new ArgumentNullException(nameof(apiSecret));

		this._executer = new BitmexRestClient(url, apiKey, apiSecret);
		this._executer.ParentLoggerSource = this;
		LoggerName = nameof(CommandBatcher);
	}

	#region Properties
	public TimeSpan GetFlushInterval()
	{
		return _checkInterval;
	}

	public void SetFlushInterval(TimeSpan checkInterval)
	{
		_checkInterval = checkInterval;
	}
	#endregion

	/// <summary>
	/// Lock-free add: builds the combined delegate and stores it only if the field still holds the
	/// value read; if another thread changed it meanwhile, the loop retries from the newer value so
	/// no handler is lost. The other add and remove methods use the same loop.
	/// </summary>
	public void AddResponseHandler(Action<BaseResponse> callback)
	{
		Action<BaseResponse> original;
		Action<BaseResponse> current = ResponseAttached;
		do
		{
			original = current;
			Action<BaseResponse> updated = (Action<BaseResponse>)Delegate.Combine(original, callback);
			current = System.Threading.Interlocked.CompareExchange(ref ResponseAttached, updated, original);
		}
		while ((object)current != original);
	}

	public void RemoveResponseHandler(Action<BaseResponse> callback)
	{
		Action<BaseResponse> original;
		Action<BaseResponse> current = ResponseAttached;
		do
		{
			original = current;
			Action<BaseResponse> updated = (Action<BaseResponse>)Delegate.Remove(original, callback);
			current = System.Threading.Interlocked.CompareExchange(ref ResponseAttached, updated, original);
		}
		while ((object)current != original);
	}

	public void AddReadyCheck(Func<bool> callback)
	{
		Func<bool> original;
		Func<bool> current = ContinueAttached;
		do
		{
			original = current;
			Func<bool> updated = (Func<bool>)Delegate.Combine(original, callback);
			current = System.Threading.Interlocked.CompareExchange(ref ContinueAttached, updated, original);
		}
		while ((object)current != original);
	}

	public void RemoveReadyCheck(Func<bool> callback)
	{
		Func<bool> original;
		Func<bool> current = ContinueAttached;
		do
		{
			original = current;
			Func<bool> updated = (Func<bool>)Delegate.Remove(original, callback);
			current = System.Threading.Interlocked.CompareExchange(ref ContinueAttached, updated, original);
		}
		while ((object)current != original);
	}

	public void AddErrorHandler(Action<string, BaseCommand, BaseResponse> callback)
	{
		Action<string, BaseCommand, BaseResponse> original;
		Action<string, BaseCommand, BaseResponse> current = CommandFailed;
		do
		{
			original = current;
			Action<string, BaseCommand, BaseResponse> updated = (Action<string, BaseCommand, BaseResponse>)Delegate.Combine(original, callback);
			current = System.Threading.Interlocked.CompareExchange(ref CommandFailed, updated, original);
		}
		while ((object)current != original);
	}

	public void RemoveErrorHandler(Action<string, BaseCommand, BaseResponse> callback)
	{
		Action<string, BaseCommand, BaseResponse> original;
		Action<string, BaseCommand, BaseResponse> current = CommandFailed;
		do
		{
			original = current;
			Action<string, BaseCommand, BaseResponse> updated = (Action<string, BaseCommand, BaseResponse>)Delegate.Remove(original, callback);
			current = System.Threading.Interlocked.CompareExchange(ref CommandFailed, updated, original);
		}
		while ((object)current != original);
	}

	/// <summary>
	/// Creates the command with its parameterless constructor; a null configuration leaves it at
	/// its defaults.
	/// </summary>
	public void Enqueue<TCommand>(Action<TCommand> configuration)
		where TCommand : BaseCommand, new()
	{
		TCommand val = new TCommand();
		configuration?.Invoke(val);

		Enqueue(val);
	}

	public void Enqueue(BaseCommand command)
	{
		if (command == null) throw new ArgumentNullException(nameof(command));

		lock (_syncRoot)
		{
			_commands.Add(command);
			EnsureRunning();
		}
	}

	/// <summary>
	/// Called under _syncRoot. The first delay and the period both equal the flush interval, so a
	/// new command waits up to one interval (250 ms by default) before it is sent.
	/// </summary>
	private void EnsureRunning()
	{
		if (_continueRequest || _timer != null)
			return;

		//Таймер запускает процесс обработки запросов в отдельном потоке
		_timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnWork), null, GetFlushInterval(), GetFlushInterval());
	}

	private void OnWork(object state)
	{
		BaseCommand[] commands;

		lock (_syncRoot)
		{
			if (_continueRequest) return;
			_continueRequest = true;
			commands = _commands.CopyAndClear().CastToArray();
		}

		try
		{
			if (commands.Length == 0)
			{
				// With several checks registered, only the last one's result counts; true lets the
				// idle timer be disposed, while false or no checks keep it ticking.
				if (!(this.ContinueAttached?.Invoke() ?? false)) return;
				lock (_syncRoot)
				{
					// Dispose or another tick may already have cleared the timer, or a command may
					// have been enqueued since the snapshot and still needs the timer.
					if (_timer == null || _commands.Count > 0) return;
					_timer.Dispose();
					_timer = null;
				}
				return;
			}

			ProcessCommands(commands);
		}
		catch (Exception err)
		{
			LoggerHelper.LogError(this, "While process commands", err, true);
		}
		finally
		{
			// Cleared even after an exception or early return so that later ticks can run.
			lock (_syncRoot)
			{
				_continueRequest = false;
			}
		}
	}

	private void ProcessCommands(IEnumerable<BaseCommand> commands)
	{
		BaseRestResponse response;
		foreach (var command in commands)
		{
			if (_isDisposed)
				break;

			try
			{
				// Every send first passes through the shared limiter; a failure in one command is
				// logged and the loop moves on to the next.
				_throttle.Throttle();
				response = _executer.Send(command);

				if (response == null)
				{
					// A null response goes to the error handlers with no response object and is
					// not passed to the response handlers.
					this.CommandFailed?.Invoke("Response is null", command, null);
					continue;
				}

				this.ResponseAttached?.Invoke(response);
			}
			catch (Exception ex)
			{
				LoggerHelper.LogError(this, $"Failed request ({command})", ex, true);
			}
		}
	}

	public void Dispose()
	{
		lock (_syncRoot)
		{
			_isDisposed = true;
			_continueRequest = false;
			_timer?.Dispose();
			_commands.Clear();
		}
	}
}
