/*
 * Runs the request queue between incoming StockSharp messages and the terminal side. FixRequest
 * turns messages into Request entries in the _cmds list. The terminal polls GetCommand, which
 * hands out the head entry and sets its State to the handler registered for its command. The
 * terminal then calls MqlRequest: the first call on that entry gets the outgoing payload, and the
 * handler swaps State for a continuation that consumes the reply and pops the entry. Typed data
 * passed to MqlRequest is instead wrapped into Requests on _resps, which one worker thread started
 * by Start drains in order. Stop ends the worker with a null sentinel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using Ecng.Common;
using StockSharp.Algo.Server;
using StockSharp.Messages;
using static BRARIVIA.MT5.Common.Utils; 

namespace BRARIVIA.MT5
{
    partial class Commander
    {
        const string _mqlBoard = "MQL";

        /// <summary>
        /// Pending commands in FIFO order, guarded by locking the list itself. Null means not
        /// started, so PushReq drops requests and PeekReq/PopReq return null.
        /// </summary>
        volatile List<Request> _cmds;
        /// <summary>
        /// Work handed to the worker thread. Each item's State runs there with the item itself as
        /// its argument, and a null item ends the loop.
        /// </summary>
        volatile BlockingCollection<Request> _resps;
        volatile Thread _worker;
        AccountInfo _acc;
        /// <summary>
        /// Last minute (server seconds / 60) handled by CheckLastBars. It only proceeds for a later
        /// minute.
        /// </summary>
        long _lastCheckBars;

        bool IsStarted {
            // Adding zero is an atomic read of the flag.
            get => Interlocked.Add(ref _started, 0) != 0;
            set => Interlocked.Exchange(ref _started, value ? 1 : 0);
            
        }
        volatile int _started;

        public void Start()
        {
            // The list is installed only when _cmds is null, so a second Start only logs and
            // leaves the running worker untouched.
            if (Interlocked.CompareExchange(ref _cmds, new List<Request>(), null) != null) {
                System.Diagnostics.Trace.WriteLine("StockSharp.MT5 already started");
                return;
            }
            _resps = new BlockingCollection<Request>();
            _worker = ThreadingHelper.Thread(ProceedResps).Launch();
            IsStarted = true;
            Info("Commander started");
        }

        public void Stop()
        {
            IsStarted = false;
            // The null sentinel makes ProceedResps leave its loop so the Join below returns. Items
            // queued before the sentinel are still processed first, because the collection is
            // FIFO.
            _resps?.Add(null);
            Interlocked.Exchange(ref _worker, null)?.Join();
            _worker = null;
            _cmds = null;
            try { _resps?.Dispose(); } catch { }
            _resps = null;
            // Resetting _acc makes the next account push count as the first one, since GotAccount
            // checks for a null Name.
            _subscrs.Clear();
            _acc = default;
            Info("Commander stopped");
        }

        public Commands GetCommand()
        {
            var cmd = PeekReq();
            // An empty queue or an entry already InProcess yields Commands.None, and State is left
            // as it is.
            if (cmd == null || cmd.InProcess) return Commands.None;

            // Setting State to the registered handler starts the entry's exchange: the next
            // MqlRequest without a typed payload goes to this handler.
            cmd.State = _states[cmd.Command];
            Info($"NEW-CMD {cmd.Command}: MSG:{cmd.Message} ARG:{cmd.Out1}");
            return cmd.Command;
        }

        public object MqlRequest(object obj = null)
        {
            try {
                // Typed payloads are terminal-initiated data and bypass the head entry. GotAccount
                // and GotSymbols still pop a matching head entry themselves.
                switch(obj) { 
                    case Tuple<long, AccountInfo> accT: return GotAccount(accT);
                    case SymbolInfo[] secs: return GotSymbols(secs);

                    case Tuple<SymbolParam, PriceVolume[]> smd: return GotDepth(smd);
                    case Tuple<SymbolParam, TradeTick[]> strd: return GotTrades(strd);
                    case Level1Info[] l1s: return GotLevel1(l1s);

                    case MqlTransaction info: return MqlTransaction(info);
                }

                // Any other payload, including null, is the reply to the head entry. It goes to
                // whatever State currently holds, either the first-stage handler or its
                // continuation.
                return PeekReq().State(obj);
            }
            catch (Exception e) {
                // An exception from a handler is logged and turned into a null result.
                Error(e.ToString());
            }
            return null;
        }

        public void FixRequest(IMessageListenerSession fses, Message msg)
        {
            Info($"FIX-REQ (IsStarted={IsStarted}): {msg}");
            if (!IsStarted) return;

            switch (msg) {
                case SecurityLookupMessage secs:
                    // Symbols are queued before positions so _secs is filled by the time positions
                    // are fired; FirePose drops symbols it cannot find.
                    PushReq(new Request { Command = Commands.GetSymbols, Message = msg });
                    PushReq(new Request { Command = Commands.GetPositions, Message = msg });
                    return;

                case PortfolioLookupMessage portf:
                    // An unsubscribe needs no terminal round trip and is answered at once.
                    if (!portf.IsSubscribe) {
                        NewMessage?.Invoke(portf.CreateResult());
                        return;
                    }
                    PushReq(new Request { Command = Commands.GetAccount, Message = portf });
                    return;

                case MarketDataMessage md:
                    FixSubscription(md);
                    return;

                case OrderRegisterMessage _: case OrderCancelMessage _:
                    PushReq(new Request { Command = Commands.OrderCommand, Message = msg});
                    return;

                case OrderStatusMessage st:
                    if (!st.IsSubscribe) {
                        NewMessage?.Invoke(st.CreateResult());
                        return;
                    }
                    PushReq(new Request { Command = Commands.GetOrders, Message = st });
                    return;

                case TimeFrameLookupMessage tf:
                    // Each stored frame value is turned into a TimeSpan as minutes.
                    NewMessage?.Invoke(new TimeFrameInfoMessage
                        {
                            TimeFrames = Subscribed.Frames.Select(tf => TimeSpan.FromMinutes(tf)).ToArray(),
                            OriginalTransactionId = tf.TransactionId
                        }
                    );
                    NewMessage?.Invoke(tf.CreateResult());
                    return;
            }
        }

        void PushReq(Request req)
        {
            // Requests pushed before Start or after Stop are dropped, because _cmds is null then.
            if (_cmds is { } cmds)
                lock (cmds) cmds.Add(req);
        }

        Request PeekReq()
        {
            if (_cmds is { } cmds) {
                lock (cmds) {
                    if (cmds.Count == 0)
                        return null;
                    return cmds[0];
                }
            }

            return null;
        }

        Request PopReq(Commands cmd)
        {
            if (_cmds is { } cmds) {
                lock (cmds) {
                    if (cmds.Count == 0)
                        return null;

                    var req = cmds[0];
                    // Only the head entry is ever removed, and only when its command matches;
                    // otherwise the queue is unchanged and null is returned.
                    if (req.Command == cmd)
                        cmds.RemoveAt(0);
                    else 
                        req = null;

                    return req;
                }
            }

            return null;
        }
        void ProceedResps()
        {
            // _subscrs is cleared when the worker starts as well as in Stop.
            _subscrs.Clear();
            Debug("=> Commander.Parser");
            while (true)
            {
                try
                {
                    var resp = _resps.Take();
                    if (resp == null)
                        break;

                    // Each item is passed as its own State argument. An exception is logged and
                    // the loop keeps going.
                    resp.State(resp);
                }
                catch (Exception err) { Error($"{err}"); System.Diagnostics.Trace.WriteLine(err); }
            }
            Debug("<= Commander.Parser");
        }

        void UpdateServerTime(long srvSeconds)
        {
            // The local anchor is reset only when the reported second changes, so repeated reports
            // of the same second do not restart the sub-second interpolation.
            if (Interlocked.Exchange(ref _srvSeconds, srvSeconds) != srvSeconds)
                Interlocked.Exchange(ref _locTicks, System.Diagnostics.Stopwatch.GetTimestamp());
        }

        internal DateTime ServerTime {
            get {
                var ticks = Interlocked.Add(ref _locTicks, 0L);
                var ellapsed = (double)(System.Diagnostics.Stopwatch.GetTimestamp() - ticks) / System.Diagnostics.Stopwatch.Frequency;
                // Interpolates within the last reported second. For example, a report of 12:00:05
                // with 0.4 s elapsed gives 12:00:05.4, but 3 s elapsed is capped to 12:00:05.999,
                // so the result never runs into a second not yet reported.
                ellapsed = Math.Min(ellapsed, 0.999); // preventing overlapping
                var time = Interlocked.Add(ref _srvSeconds, 0L).FromUnix();
                // When the stored seconds give no convertible time, the _millenium fallback is
                // returned.
                if (time == null)
                    return _millenium;
                return time.Value.Add(TimeSpan.FromSeconds(ellapsed));
            }
        }

        DateTimeOffset GetDateTimeOffset(DateTime? time)
        {
            // The ticks are taken with a zero offset, and a null time becomes _millenium.
            return new DateTimeOffset((time ?? _millenium).Ticks, TimeSpan.Zero);
        }

        static readonly DateTime _millenium = new DateTime(2001, 1, 1);

        long _srvSeconds;
        long _locTicks;
    }
}
