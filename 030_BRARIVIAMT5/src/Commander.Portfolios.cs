/*
 * Tracks positions and reacts to terminal transaction events. MqlTransaction maps order events
 * through _idMap to FireOrder2 and new deals to FireTrade. For a deal it first queues a
 * GetPositions request for that symbol. GotPositions is a two-stage handler: its first call
 * returns the symbol to query, or null for all. Its continuation updates _poses and fires
 * PositionChangeMessages, including empty positions for symbols that disappeared.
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
    partial class Commander
    {
        const int ERR_TRADE_POSITION_NOT_FOUND = 4753;

        /// <summary>
        /// Last position per terminal symbol, used to detect positions that vanished between
        /// refreshes.
        /// </summary>
        readonly ConcurrentDictionary<string, PosInfo> _poses = new ConcurrentDictionary<string, PosInfo>();

        private object MqlTransaction(object data)
        {
            var mt = (MqlTransaction)data;
            Info($"MQL: {mt}");

            var info = mt.Trans;
            switch (info.Type) {
                case TransactionType.ORDER_ADD: case TransactionType.ORDER_UPDATE: case TransactionType.ORDER_DELETE:
                    // Events for orders never linked to a transaction id are only logged.
                    var origId = _idMap.TryGetFix(info.OrderID);
                    if (origId == null) { // may be fast order - query orders
                        Warn($"Unk ord id {info.OrderID}.");
                    }
                    else {
                        FireOrder2(ref info, origId.Value, mt.MqlTime ?? ServerTime);
                    }
                    break;

                case TransactionType.DEAL_ADD:
                    // Each new deal queues a position refresh for its symbol, whether or not its
                    // order is known.
                    PushReq(new Request { Command = Commands.GetPositions, In1 = info.Symbol });
                    var orderId = _idMap.TryGetFix(info.OrderID);
                    if (orderId == null) // may be bot order - plugin cant answer now
                        Warn($"Unk ord id {info.OrderID} for trade.");
                    else {
                        FireTrade(ref info, orderId.Value, mt.MqlTime ?? ServerTime);
                    }
                    break;
                case TransactionType.DEAL_UPDATE:
                    break;
                case TransactionType.DEAL_DELETE:
                    break;
                case TransactionType.POSITION:
                    break;
                case TransactionType.REQUEST:
                    break;
            }
            return null;
        }

        object GotPositions(object data)
        {
            var cmd = PeekReq();
            cmd.State = arg => {
                cmd = PopReq(Commands.GetPositions);
                // In1 is the symbol for a single-symbol refresh; the full refresh queued by
                // FixRequest has none.
                string symbol = cmd.In1 as string;
                var poss = (PositionInfo[])arg;
                Debug($"POSes [{poss.Length}]");

                // A symbol query with no entries means the position closed. An empty position is
                // fired only if one was stored.
                if (symbol != null && poss.Length == 0) {
                    var errText = Errors.TextForCode(ERR_TRADE_POSITION_NOT_FOUND);
                    Warn($"POSes: pos [{symbol}] {errText}. maybe closed");
                    if (_poses.TryRemove(symbol, out var _))
                        FirePose(symbol, PosInfo.Empty);
                    return null;
                }

                if (symbol != null && poss.Length > 0) {
                    // Only the first entry of a single-symbol reply is used, and an entry without
                    // a symbol is ignored.
                    var pmt = poss[0];
                    var key = pmt.Symbol;
                    if (key == null) return null;

                    var pos = PosInfo.From(ref pmt);
                    // Stored and sent under the terminal's symbol.
                    _poses[key] = pos;

                    FirePose(key, pos);
                    return null;
                }

                // Full refresh example: with EURUSD and GBPUSD stored and a reply holding only
                // EURUSD, GBPUSD is fired as empty, then the store is replaced and EURUSD is
                // fired.
                var all = poss.Select(el => PosInfo.From(ref el)).ToArray();
                var zeroed = _poses.Keys.Except(all.Select(el => el.Symbol));
                foreach (var z in zeroed) {
                    FirePose(z, PosInfo.Empty);
                }

                _poses.Clear();
                foreach (var pos in all) {
                    symbol = pos.Symbol;
                    if (symbol == null) continue;

                    _poses.TryAdd(symbol, pos); ;
                    FirePose(symbol, pos);
                }

                return null;
            };
            return cmd.In1;
        }

        void FirePose(string sym, PosInfo pos)
        {
            try {
                // Positions for symbols missing from _secs are skipped, so symbols must be loaded
                // first.
                if (sym == null || !_secs.TryGetValue(sym, out var info)) {
                    Debug($"POSes: no security {sym}");
                    return;
                }

                var m = new PositionChangeMessage {
                    PortfolioName = _acc.FullName,
                    SecurityId = info.SecID,
                    ServerTime = ServerTime
                }
                    .TryAdd(PositionChangeTypes.AveragePrice, (decimal)pos.Price)
                    .TryAdd(PositionChangeTypes.CurrentValue, (decimal)pos.Volume, true)
                    .TryAdd(PositionChangeTypes.UnrealizedPnL, (decimal)pos.PnL)
                    ;
                Debug($"POS [{sym}]: aP={pos.Price} V={pos.Volume} PnL={pos.PnL}");

                NewMessage?.Invoke(m);
            }
            catch (Exception err) {
                Utils.Error(err);
            }
        }

    }
}
