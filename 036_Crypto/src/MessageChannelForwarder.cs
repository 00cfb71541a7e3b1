/*
 * Queues outgoing messages and sends them to the adapter from a timer callback, adding a
 * TimeMessage heartbeat once a heartbeat interval has passed since the last one. Enqueue pulls the
 * next tick in to 100 ms. The callback empties the queue under the shared lock and sends outside
 * it, and a processing flag keeps at most one drain running. StartTimer must be called before
 * Enqueue, because rescheduling uses the timer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;
using StockSharp.Messages;

using System.Globalization;

internal sealed class MessageChannelForwarder : BaseLoggerSource {
    private readonly IMessageAdapter _adapter;
    private DateTime _lastHeartbeatTime;
    private System.Threading.Timer _timer;
    private bool _isProcessing;
    private readonly TimeSpan _checkPeriod = TimeSpan.FromMilliseconds(100);
    /// <summary>
    /// Paces each send; the retry-count and timeout accessors read and write its count and
    /// interval.
    /// </summary>
    private readonly ThrottleState _throttle = new ThrottleState();

    private readonly List<Message> _messageQueue = new List<Message>();
    private readonly SyncRoot _syncRoot = new SyncRoot();

    public MessageChannelForwarder(IMessageAdapter adapter) {
        if (adapter == null)
            throw new ArgumentNullException(EmbeddedTextResolver.GetString(-1261792241));
        this._adapter = adapter;
        this.LoggerName = EmbeddedTextResolver.GetString(-1261792236);
    }

    public TimeSpan GetHeartbeatInterval() {
        return this._adapter.HeartbeatInterval;
    }

    public int GetRetryCount() {
        return this._throttle.GetCount();
    }

    public void SetRetryCount(int value) {
        this._throttle.SetCount(value);
    }

    public TimeSpan GetTimeout() {
        return this._throttle.GetInterval();
    }

    public void SetTimeout(TimeSpan value) {
        this._throttle.SetInterval(value);
    }

    public void StartTimer() {
        lock (this._syncRoot) {
            if (this._timer != null) {
                throw new InvalidOperationException(EmbeddedTextResolver.GetString(-1261792157));
            }
            // The first tick comes one heartbeat interval after start and then repeats at that
            // period unless Enqueue pulls it in.
            this._timer = new System.Threading.Timer(this.OnTimer, null, this.GetHeartbeatInterval(), this.GetHeartbeatInterval());
        }
    }

    public void StopTimer() {
        lock (this._syncRoot) {
            if (this._timer == null) {
                throw new InvalidOperationException(EmbeddedTextResolver.GetString(-1261792132));
            }
            this._timer.Dispose();
            this._timer = null;
        }
    }

    public void Enqueue(Message message) {
        if (message == null) {
            throw new ArgumentNullException(EmbeddedTextResolver.GetString(-1261792171));
        }
        lock (this._syncRoot) {
            this._messageQueue.Add(message);
            this.Reschedule();
        }
    }

    private void Reschedule() {
        // The timer fires once after 100 ms and then goes back to the heartbeat period.
        this._timer.Change(this._checkPeriod, this.GetHeartbeatInterval());
    }

    private void OnTimer(object _) {
        Message[] messages;
        lock (this._syncRoot) {
            // An overlapping tick does not send concurrently; it retries 100 ms later while the
            // running drain finishes.
            if (this._isProcessing) {
                if (this._timer != null) {
                    this.Reschedule();
                }
                return;
            }
            this._isProcessing = true;
            messages = this._messageQueue.CopyAndClear().CastToArray();
        }
        CultureInfo previousCulture = Thread.CurrentThread.CurrentCulture;
        try {
            // Timer callbacks run on shared pool threads, so the invariant culture is set only for
            // the sends and restored in finally.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            if (messages.Length > 0) {
                this.SendMessages(messages);
            }
            DateTime currentTime = DateTime.Now;
            // _lastHeartbeatTime starts at DateTime.MinValue, so the first tick that gets this far
            // sends a heartbeat. With a 5 s interval and the last heartbeat 2 s ago, the tick
            // sends only queued messages, and the early return still runs finally.
            if ((currentTime - this._lastHeartbeatTime) < this.GetHeartbeatInterval()) {
                return;
            }
            this._lastHeartbeatTime = currentTime;
            this.SendHeartbeat();
        }
        catch (Exception e) {
            this.LogError(EmbeddedTextResolver.GetString(-1261792166), e, true);
        }
        finally {
            Thread.CurrentThread.CurrentCulture = previousCulture;
            lock (this._syncRoot) {
                // The flag is cleared even after an exception; otherwise every later tick would
                // only reschedule.
                this._isProcessing = false;
            }
        }
    }

    private void SendMessages(IEnumerable<Message> messages) {
        foreach (Message message in messages) {
            // A failing message is logged and skipped, so the rest of the batch is still sent.
            try {
                this._throttle.WaitForTurn();
                this.LogDebug(EmbeddedTextResolver.GetString(-1261790273), message);
                ((IMessageChannel)this._adapter).SendInMessage(message);
            }
            catch (Exception e) {
                this.LogError(new StringBuilder().Append(EmbeddedTextResolver.GetString(-1261790322)).Append(message).Append(EmbeddedTextResolver.GetString(-1261793128)).ToString(), e, true);
            }
        }
    }

    private void SendHeartbeat() {
        this.LogDebug(EmbeddedTextResolver.GetString(-1261790319));
        ((IMessageChannel)this._adapter).SendInMessage(new StockSharp.Messages.TimeMessage());
    }
}
