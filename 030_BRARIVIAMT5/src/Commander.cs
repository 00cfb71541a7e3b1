/*
 * Holds the command table and the market-data and account side of the commander. The constructor
 * binds each command to its first-stage handler, which GetCommand puts into the head request's
 * State. Two-stage handlers return the payload for the terminal and leave a continuation that pops
 * the request, often queuing a parser on the worker thread. The data handlers wrap typed data into
 * a Request on _resps right away. _secs, filled by GotSymbols, resolves symbols
 * case-insensitively. _subscrs records per-symbol subscribers that decide which incoming data is
 * forwarded. Account pushes also drive the once-per-minute last-bar polling.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ecng.Common;
using Ecng.Serialization;
using StockSharp.Algo;
using StockSharp.Algo.Server;
using StockSharp.Messages;
using StockSharp.Logging;
using StockSharp.Localization;
using BRARIVIA.MT5.Common;

namespace BRARIVIA.MT5
{
    using static BRARIVIA.MT5.Common.Utils;

    partial class Commander: ICommander
    {
        public event Action<Message> NewMessage;

        /// <summary>
        /// First-stage handler per command, written only in the constructor and read by GetCommand.
        /// </summary>
        readonly Dictionary<Commands, Func<object, object>> _states = new Dictionary<Commands, Func<object, object>>();

        /// <summary>
        /// Symbols from GotSymbols, keyed by terminal name with case-insensitive matching, so a
        /// StockSharp code that differs only in case finds the same entry.
        /// </summary>
        readonly IDictionary<string, SymbolInfo> _secs = new ConcurrentDictionary<string, SymbolInfo>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Per-symbol subscription state shared by the subscribe handlers, the data handlers and
        /// CheckLastBars.
        /// </summary>
        readonly IDictionary<string, Subscribed> _subscrs = new ConcurrentDictionary<string, Subscribed>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Filling mode for DEAL and MODIFY requests; pending orders always use RETURN.
        /// </summary>
        public OrderFilling FillingMode { get; set; } = OrderFilling.RETURN;

        public Commander()
        {
            _states.Add( Commands.GetAccount, GotAccount);
            _states.Add( Commands.GetSymbols, GotSymbols);

            _states.Add( Commands.GetHistoryBars, CmdGetHistoryBars);
            _states.Add( Commands.GetLastBars, CmdGetLastBars);

            _states.Add( Commands.SubscribeDepth, CmdSubscribeDepth);
            _states.Add( Commands.SubscribeTrades, CmdSubscribeTrades);
            _states.Add( Commands.SubscribeLevel1, CmdSubscribeLevel1);

            _states.Add(Commands.OrderCommand, OrderCommand);
            _states.Add(Commands.GetOrders, GotOrders);

            _states.Add(Commands.GetPositions, GotPositions);
        }

        object GotAccount(object data)
        {
            // A GetAccount request at the head is consumed if present. Otherwise an unrequested
            // account push gets a fresh request with no message.
            var cmd = PopReq(Commands.GetAccount) ?? new Request { Command = Commands.GetAccount };
            // The body runs on the worker thread, in order with other queued work, and reads the
            // captured data rather than its argument.
            cmd.State = arg => {
                var msg = (PortfolioLookupMessage)cmd.Message;
                var accT = (Tuple<long, AccountInfo>)data;
                var srvTime = accT.Item1;
                var acc = accT.Item2;
                // A null Name marks the first account since construction or Stop.
                var isFirst = _acc.Name == null;
                _acc = acc;
                if (isFirst)
                    System.Diagnostics.Trace.WriteLine(acc);
                UpdateServerTime(srvTime);
                var name = acc.FullName;

                // Only a lookup request gets the portfolio and its result message, while every
                // push updates the money position.
                if (msg != null) {
                    NewMessage?.Invoke(new PortfolioMessage {
                        BoardCode = _mqlBoard,
                        PortfolioName = name,
                        Currency = acc.Currency.ToCurrency(),
                        OriginalTransactionId = msg.TransactionId
                    });
                    NewMessage?.Invoke(msg.CreateResult());
                }

                NewMessage?.Invoke(new PositionChangeMessage {
                    SecurityId = SecurityId.Money,
                    BoardCode = _mqlBoard,
                    PortfolioName = name,
                    ServerTime = ServerTime
                }
                    .Add(PositionChangeTypes.Leverage, (decimal)acc.Liverage)
                    .Add(PositionChangeTypes.BeginValue, (decimal)acc.Balance)
                    .Add(PositionChangeTypes.CurrentValue, (decimal)acc.Equity)
                    .Add(PositionChangeTypes.State, acc.TradeAllowed ? PortfolioStates.Active : PortfolioStates.Blocked)
                );
                // Account pushes double as the clock for last-bar polling.
                CheckLastBars(srvTime);
                return null;
            };
            _resps.Add(cmd);
            return null;
        }

        object GotSymbols(object data)
        {
            Debug("-======= GotSymbols =======-");
            // As with GotAccount, an unrequested symbol list still refreshes _secs but sends no
            // SecurityMessages.
            var cmd = PopReq(Commands.GetSymbols) ?? new Request { Command = Commands.GetSymbols };
            cmd.State = arg => {
                var lookup = (SecurityLookupMessage)cmd.Message;
                var syms = (SymbolInfo[])data;
                Debug($"-======= SECs:{syms.Length} =======-");
                foreach (var s in syms) {
                    try {
                        var name = s.Name;
                        // A later entry with the same name replaces an earlier one.
                        _secs[name] = s;
                        if (lookup == null) continue;

                        var m = new SecurityMessage {
                            SecurityId = s.SecIDandIsin,
                            Currency = s.BaseCurrency.ToCurrency(),
                            Decimals = s.Digits,
                            IssueDate = s.StartTime,
                            ExpiryDate = s.ExpirationTime,

                            PriceStep = (decimal)s.PriceStep,
                            VolumeStep = (decimal)s.VolumeStep,
                            SecurityType = s.SecurityType,
                            OriginalTransactionId = lookup.TransactionId,

                            UnderlyingSecurityCode = s.Basis,
                            Multiplier = (decimal)s.ContractSize,
                        };
                        if (s.SecurityType == SecurityTypes.Option) {
                            // Any right other than call is mapped to Put.
                            m.OptionType = s.OptionRight == ENUM_SYMBOL_OPTION_RIGHT.SYMBOL_OPTION_RIGHT_CALL? OptionTypes.Call: OptionTypes.Put;
                            m.Strike = (decimal)s.OptionStrike;
                        }
                         NewMessage?.Invoke(m);
                    }
                    catch (Exception err) {
                        Utils.Error(err);
                    }
                }

                if (lookup != null)
                    NewMessage?.Invoke(lookup.CreateResult());

                return null;
            };
            _resps.Add(cmd);
            return null;
        }

        private object CmdGetHistoryBars(object data)
        {
            var cmd = PeekReq();
            var msg = (MarketDataMessage)cmd.Message;
            // In stage two, the reply pops the request and is stored in In1. Stage three, the
            // parser below, runs on the worker thread and ignores its argument.
            cmd.State = arg => {
                cmd = PopReq(Commands.GetHistoryBars);
                cmd.State = e => {
                    var histT = (Tuple<HistoryBarsCommand, MqlRates[]>)cmd.In1;
                    var h = histT.Item1;
                    var rates = histT.Item2;
                    Debug($"RATES [{rates.Length}]: CMD:{h} /// MSG:{msg}");
                    ref var err = ref h.Error;
                    // A failed history reply only logs, so no candles and no lookup result are
                    // sent.
                    if (err.Failed) {
                        Error($"{err}");
                        return null;
                    }

                    foreach (var bar in rates) {
                        FireBar(msg.SecurityId, msg.TransactionId, msg.GetTimeFrame(), bar);
                    }
                    NewMessage?.Invoke(msg.CreateResult());
                    return null;
                };
                cmd.In1 = arg;
                _resps.Add(cmd);
                return null;
            };
            var symKey = msg.SecurityId.SecurityCode;
            // The StockSharp code is swapped for the stored terminal name, so a code that matches
            // case-insensitively is sent with the terminal's casing.
            if (_secs.TryGetValue(symKey, out var s)) symKey = s.Name;

            return HistoryBarsCommand.From(msg, symKey);
        }

        private object CmdGetLastBars(object data)
        {
            var cmd = PeekReq();
            cmd.State = arg => {
                // A string reply restarts stage one: State is set again and the same Out1
                // parameters are returned.
                if (arg is string) // Start nessessery command
                    return CmdGetLastBars(arg);

                cmd = PopReq(Commands.GetLastBars);
                cmd.State = e => {
                    var lastT = (Tuple<BarWithName[], ErrorInfo[]>)cmd.In1;
                    var barsT = lastT.Item1;
                    var errsT = lastT.Item2;
                    // Out2 is the polled minute in seconds, set by CheckLastBars.
                    var srvSeconds = (long)cmd.Out2;
                    foreach (var barR in barsT) {
                        var bar = barR;
                        var symKey = bar.Symbol;
                        if (symKey.IsEmptyOrWhiteSpace()) {
                            Warn($"No Security.Name for last BAR with oid={bar.Param}");
                            continue;
                        }
                        if (!_secs.TryGetValue(symKey, out var s))
                            continue;

                        // bar.Param carries the subscriber's transaction id. The frame is the gap
                        // from bar time to the polled minute; for example, Out2 1200 with bar time
                        // 900 gives a 300-second frame.
                        FireBar(s.SecID, bar.Param, TimeSpan.FromSeconds(srvSeconds- bar.Rate._time), bar.Rate);
                    }

                    foreach (var err in errsT) {
                        Error($"BAR ERR {err}");
                    }

                    return null;
                };
                cmd.In1 = arg;
                _resps.Add(cmd);
                return null;
            };

            return cmd.Out1;
        }

        private void CheckLastBars(long srvTime)
        {
            // Seconds become whole minutes; for example, 125 and 170 both give minute 2, so the
            // second call returns at the check below.
            srvTime /= 60;
            if (srvTime <= _lastCheckBars) return;

            // The minute is recorded before parameters are collected, so a minute with nothing to
            // poll is not retried.
            _lastCheckBars = srvTime;

            var sparams = new List<SymbolParam>();

            foreach (var p in _subscrs)
                sparams.AddRange(p.Value.GetLastBars(p.Key, srvTime, DayOfWeek.Monday));
            if (sparams.Count == 0) return;

            // Out2 turns the minute back into seconds, rounded down to the minute; for example,
            // minute 2 gives 120.
            var reqbars = new Request {
                Command = Commands.GetLastBars,
                Out1 = sparams.ToArray(),
                Out2 = srvTime * 60
            };
            // The calling thread, which is the worker when reached from GotAccount, pauses 200 ms
            // before the request is queued.
            System.Threading.Thread.Sleep(200);
            PushReq(reqbars);
        }

        private void FireBar(SecurityId sid, long tid, TimeSpan frame, MqlRates bar)
        {
            try {
                // Real volume is used when positive, otherwise tick volume. A missing bar time
                // gives a default DateTimeOffset.
                var m = new TimeFrameCandleMessage {
                    SecurityId = sid,
                    OriginalTransactionId = tid,
                    State = CandleStates.Finished,
                    TimeFrame = frame,

                    OpenPrice = (decimal)bar.Open,
                    HighPrice = (decimal)bar.High,
                    LowPrice = (decimal)bar.Low,
                    ClosePrice = (decimal)bar.Close,
                    TotalVolume = (decimal)(bar.RealVolume > 0 ? bar.RealVolume : bar.TickVolume),
                    OpenTime = bar.Time ?? new DateTimeOffset()
                };
                NewMessage?.Invoke(m);
            }
            catch (Exception err) {
                Utils.Error(err);
            }
        }

        private object GotDepth(object data)
        {
            // Incoming depth is filtered on the calling thread, while the book is built and sent
            // on the worker.
            var depthT = (Tuple<SymbolParam, PriceVolume[]>)data;
            var sp = depthT.Item1;
            var deps = depthT.Item2;
            // The time comes from the data's SymbolParam, and a missing time gives _millenium.
            var srvTime = sp.AsTime ?? _millenium;
            var sym = sp.Symbol;
            // Depth is forwarded only while a depth subscriber is registered for the symbol.
            if (!_subscrs.TryGetValue(sym, out var subscr) || !subscr.IsDepthSubsribed) {
                Utils.Warn("Got MarketData but no subscribers");
                return null;
            }

            // A symbol missing from _secs is dropped without a warning.
            if (!_secs.TryGetValue(sym, out var s)) {
                return null;
            }

            var cmd = new Request {
                State = a => {
                    // Asks are sorted ascending and bids descending by price, so index 0 is the
                    // best level on each side, which is why IsSorted is set.
                    var asks = deps.Where(el => el.IsAsk).OrderBy(el => el.AbsPrice).Select(
                        el => new QuoteChange { Price = el.AbsPrice, Volume = el.AbsVolume });
                    var bids = deps.Where(el => el.IsBid).OrderByDescending(el => el.AbsPrice).Select(
                        el => new QuoteChange { Price = el.AbsPrice, Volume = el.AbsVolume });
                    var ms = new QuoteChangeMessage() {
                        SecurityId = s.SecID,
                        ServerTime = new DateTimeOffset(srvTime),
                    };
                    // A null or non-positive MaxDepth keeps every level; for example, MaxDepth 5
                    // with 12 asks sends the best 5.
                    if (subscr.MaxDepth > 0) {
                        asks = asks.Take(subscr.MaxDepth.Value);
                        bids = bids.Take(subscr.MaxDepth.Value);
                    }
                    ms.Asks = asks.ToArray();
                    ms.Bids = bids.ToArray();
                    ms.IsSorted = true;

                    NewMessage?.Invoke(ms);

                    return null;
                }
            };
            _resps.Add(cmd);
            return null;
        }

        private void FixSubscription(MarketDataMessage msg)
        {
            var sid = msg.SecurityId;
            Debug($"SUBSCR [{sid.SecurityCode}]: T={msg.DataType} S={msg.IsSubscribe} TID={msg.TransactionId} A={msg.Arg} {msg.From}-{msg.To}");

            // One response object is shared. It is answered here for candles and unsupported
            // types, or handed through In1 to a subscribe handler, which sets any error and sends
            // it.
            var resp = new SubscriptionResponseMessage { OriginalTransactionId = msg.TransactionId };

            void AnswerNotSupported(bool notSupps)
            {
                if (notSupps)
                    resp.Error = SubscriptionResponseMessage.NotSupported;

                NewMessage?.Invoke(resp);
            }

            void PostCommand(Commands cmd)
            {
                // In1 carries the response to the handler, and Message keeps the original request
                // for its continuation.
                var req = new Request { Command = cmd, Message = msg, In1 = resp };
                PushReq(req);
            }

            switch (msg.DataType) {
                case MarketDataTypes.Level1:
                    PostCommand(Commands.SubscribeLevel1);
                    break;
                case MarketDataTypes.MarketDepth:
                    PostCommand(Commands.SubscribeDepth);
                    break;
                case MarketDataTypes.Trades:
                    PostCommand(Commands.SubscribeTrades);
                    break;
                case MarketDataTypes.CandleTimeFrame:
                    // History is fetched on subscribe; only an open-ended subscribe also registers
                    // for live last bars, and an unsubscribe removes that registration.
                    if (msg.IsSubscribe)
                        PostCommand(Commands.GetHistoryBars);
                    // Ranges with an end date stop here without sending a
                    // response from this method.
                    if (msg.IsSubscribe && msg.To != null) break;

                    // Candle registrations are keyed by terminal name, the key CheckLastBars
                    // passes on.
                    var symKey = sid.SecurityCode;
                    if (_secs.TryGetValue(symKey, out var s))
                        symKey = s.Name;

                    if (!_subscrs.TryGetValue(symKey, out var subscr))
                        subscr = new Subscribed();

                    // An unsubscribe passes 0 as the transaction id, and a false result from
                    // Subscribe is answered as not supported.
                    var ok = subscr.Subscribe(msg.GetTimeFrame(), msg.IsSubscribe ? msg.TransactionId : 0);
                    // Written back so that a newly created entry is stored.
                    _subscrs[symKey] = subscr;
                    AnswerNotSupported(!ok);
                    break;
                // Any other data type is refused at once.
                default: AnswerNotSupported(true); break;
            }
        }

        private object CmdSubscribeDepth(object data)
        {
            var cmd = PeekReq();
            var msg = (MarketDataMessage)cmd.Message;
            var resp = (SubscriptionResponseMessage)cmd.In1;

            var sid = msg.SecurityId;
            var symKey = sid.SecurityCode;
            // The continuation keys _subscrs by the raw code while the terminal gets the stored
            // name; the case-insensitive comparer puts both on one entry when they differ only in
            // case.
            var isSymExist = _secs.TryGetValue(symKey, out var sym);

            var isSubscribing = msg.IsSubscribe;
            cmd.State = arg => {
                cmd = PopReq(Commands.SubscribeDepth);
                var err = (ErrorInfo)arg;
                if (err.Failed) {
                    resp.Error = new InvalidOperationException(err.Message);
                    Debug($"SUBSCR {msg.DataType}: {resp}");
                    NewMessage?.Invoke(resp);
                    return null;
                }

                // response OK
                if (!_subscrs.TryGetValue(symKey, out var subscr))
                    subscr = new Subscribed();

                // For any type other than MarketDepth, the Level1 subscriber is set instead.
                if (msg.DataType == MarketDataTypes.MarketDepth) {
                    // An unsubscribe stores 0 as the subscriber id.
                    subscr.DepthSubscriber = isSubscribing ? msg.TransactionId : 0;
                    subscr.MaxDepth = msg.MaxDepth;
                }
                else {
                    subscr.Level1Subscriber = isSubscribing ? msg.TransactionId : 0;
                }
                _subscrs[symKey] = subscr;

                Debug($"SUBSCR {msg.DataType}: {resp}");
                NewMessage?.Invoke(resp);
                // A subscribe gets both the response and a result message, while an unsubscribe
                // gets only the response.
                if (isSubscribing) NewMessage?.Invoke(msg.CreateResult());
                return null;
            };

            // The payload is 1 to subscribe or 0 to unsubscribe, plus the symbol by stored name
            // when known.
            return Tuple.Create(
                isSubscribing ? 1 : 0,
                new SymbolParam { Symbol = isSymExist ? sym.Name : symKey }
            );
        }

        private object CmdSubscribeTrades(object data)
        {
            var cmd = PeekReq();
            var msg = (MarketDataMessage)cmd.Message;
            var resp = (SubscriptionResponseMessage)cmd.In1;

            var sid = msg.SecurityId;
            var symKey = sid.SecurityCode;
            var isSymExist = _secs.TryGetValue(symKey, out var sym);

            var isSubscribing = msg.IsSubscribe;
            cmd.State = arg => {
                cmd = PopReq(Commands.SubscribeTrades);
                var err = (ErrorInfo)arg;
                if (err.Failed) {
                    resp.Error = new InvalidOperationException(err.Message);
                    Debug($"SUBSCR {msg.DataType}: {resp}");
                    NewMessage?.Invoke(resp);
                    return null;
                }

                // response OK
                if (!_subscrs.TryGetValue(symKey, out var subscr))
                    subscr = new Subscribed();

                subscr.TradesSubscriber = isSubscribing? msg.TransactionId: 0;
                _subscrs[symKey] = subscr;

                Debug($"SUBSCR {msg.DataType}: {resp}");
                NewMessage?.Invoke(resp);
                if (isSubscribing) NewMessage?.Invoke(msg.CreateResult());
                return null;
            };

            // Trades also send the requested range as Unix milliseconds, with 0 for a missing
            // bound.
            return Tuple.Create(
                isSubscribing ? 1 : 0,
                new SymbolParam { 
                    Symbol = isSymExist ? sym.Name : symKey, 
                    Param = msg.From?.DateTime.ToUnixMs() ?? 0, 
                    Param2 = msg.To?.DateTime.ToUnixMs() ?? 0,
                }
            );
        }

        private object CmdSubscribeLevel1(object data)
        {
            var cmd = PeekReq();
            var msg = (MarketDataMessage)cmd.Message;
            var resp = (SubscriptionResponseMessage)cmd.In1;

            var sid = msg.SecurityId;
            var symKey = sid.SecurityCode;
            var isSymExist = _secs.TryGetValue(symKey, out var sym);

            var isSubscribing = msg.IsSubscribe;
            cmd.State = arg => {
                cmd = PopReq(Commands.SubscribeLevel1);
                var err = (ErrorInfo)arg;
                if (err.Failed) {
                    resp.Error = new InvalidOperationException(err.Message);
                    Debug($"SUBSCR {msg.DataType}: {resp}");
                    NewMessage?.Invoke(resp);
                    return null;
                }

                // response OK
                if (!_subscrs.TryGetValue(symKey, out var subscr))
                    subscr = new Subscribed();

                subscr.Level1Subscriber = isSubscribing ? msg.TransactionId : 0;
                _subscrs[symKey] = subscr;

                Debug($"SUBSCR {msg.DataType}: {resp}");
                NewMessage?.Invoke(resp);
                if (isSubscribing) NewMessage?.Invoke(msg.CreateResult());
                return null;
            };

            return Tuple.Create(
                isSubscribing ? 1 : 0,
                new SymbolParam { Symbol = isSymExist ? sym.Name : symKey }
            );
        }

        private object GotTrades(object data)
        {
            var tup = (Tuple<SymbolParam, TradeTick[]>)data;
            var sym = tup.Item1.Symbol;
            if (!_secs.TryGetValue(sym, out var s)) {
                return null;
            }
            // The stored name becomes the _subscrs key used on the worker.
            sym = s.Name;

            var req = PeekReq();
            // Ticks are tied to a pending trade subscription only while the head request still
            // holds the registered CmdSubscribeTrades handler. That is the window after GetCommand
            // handed the request out and before its first MqlRequest call replaced State.
            // Delegates for the same method and instance compare equal.
            var msg = req != null && req.Command == Commands.SubscribeTrades && req.State == (Func<object, object>) CmdSubscribeTrades
                ? (MarketDataMessage) req.Message
                : null;
            // The tick batch is processed on the worker thread, in order with other queued work.
            var cmd = new Request {
                Message = msg,
                State = arg => {
                    Debug($"--===== TRDs {sym} {tup.Item2.Length} =====--");

                    // Untied ticks are dropped unless a trades subscriber is registered.
                    if (msg == null && (!_subscrs.TryGetValue(sym, out var subsr) || !subsr.IsTradesSubsribed)) {
                        return null;
                    }

                    SecurityId _sid = s.SecID;
                    foreach (var t in tup.Item2)
                    {
                        try {
                            Sides? side = null;
                            // A side is set only when exactly one of the buy and sell flags is on.
                            if (t.IsBuy && !t.IsSell) side = Sides.Buy;
                            else if (!t.IsBuy && t.IsSell) side = Sides.Sell;

                            Debug($"TRD: {_sid.SecurityCode} {t} {side}");

                            var m = new ExecutionMessage {
                                SecurityId = _sid,
                                ExecutionType = ExecutionTypes.Tick,
                                ServerTime = GetDateTimeOffset(t.Time),
                                TradePrice = (decimal)t.Price,
                                TradeVolume = (decimal)t.Volume,
                                OriginSide = side
                            };
                            if (msg != null) m.OriginalTransactionId = msg.TransactionId;

                            NewMessage?.Invoke(m);
                        }
                        catch (Exception err) {
                            Utils.Error(err);
                        }
                    }

                    // Tied ticks are closed with the subscription's result message.
                    if (msg != null)
                        NewMessage?.Invoke(msg.CreateResult());

                    return null;
                }
            };
            req = cmd;
            _resps.Add(req);
            return null;
        }

        private object GotLevel1(object data)
        {
            // The time is taken when the data arrives, not when the worker handles it.
            var srvTime = ServerTime;
            var lvls = (Level1Info[])data;

            var cmd = new Request {
                State = arg => {
                    foreach (var l in lvls) {
                        try {
                            var sym = l.Symbol;
                            if (sym.IsEmpty())
                                continue;

                            if (!_subscrs.TryGetValue(sym, out var subscr) || !subscr.IsLevel1Subsribed)
                                continue;

                            // An unknown security ends the whole batch, so later entries of this
                            // array are not processed.
                            if (!_secs.TryGetValue(sym, out var info))
                                return null;

                            // Unchanged snapshots are skipped, and the fields below are compared
                            // against the last sent snapshot.
                            if (subscr.Level1.Equals(l))
                                continue;

                            var my = subscr.Level1;
                            var m = new Level1ChangeMessage {
                                SecurityId = info.SecID,
                                ServerTime = srvTime,
                            };

                            // Best prices are sent only when they change, and their time only when
                            // the quote time changed too.
                            if (my.Ask != l.Ask) {
                                m.TryAdd(Level1Fields.BestAskPrice, (decimal)l.Ask);
                                if (my.LastQuoteTime != l.LastQuoteTime)
                                    m.TryAdd(Level1Fields.BestAskTime, l.LastQuoteTime);
                            }
                            if (my.Bid != l.Bid) {
                                m.TryAdd(Level1Fields.BestBidPrice, (decimal)l.Bid);
                                if (my.LastQuoteTime != l.LastQuoteTime)
                                    m.TryAdd(Level1Fields.BestBidTime, l.LastQuoteTime);
                            }
                            // The remaining fields go into every message, with the steps included
                            // only when positive.
                            m.TryAdd(Level1Fields.StepPrice, (decimal)l.SymbolPoint);
                            if (l.PriceStep > 0)
                                m.TryAdd(Level1Fields.PriceStep, (decimal)l.PriceStep);
                            if (l.VolumeStep > 0)
                                m.TryAdd(Level1Fields.VolumeStep, (decimal)l.VolumeStep);
                            m.TryAdd(Level1Fields.MinPrice, (decimal)l.SessionPriceLimitMin);
                            m.TryAdd(Level1Fields.MaxPrice, (decimal)l.SessionPriceLimitMax);
                            m.TryAdd(Level1Fields.OpenInterest, (decimal)l.SessionInterest);

                            // Stored before sending, so the next snapshot is compared against this
                            // one.
                            subscr.Level1 = l;

                            NewMessage?.Invoke(m);
                        }
                        catch (Exception err) {
                            Utils.Error(err);
                        }
                    }
                    return null;
                }
            };
            _resps.Add(cmd);
            return null;
        }
    }
}
