/*
 * Keeps a two-way map between StockSharp transaction ids and terminal order ids under one lock, so
 * order replies and terminal events can be matched from either side. Set writes both directions.
 * The Remove methods find the partner from either side, delete the pair, and do nothing for an
 * unknown id.
 */
using System.Collections.Generic;
using Ecng.Common;

namespace BRARIVIA.MT5
{
    partial class Commander
    {
        class IdMap
        {
            private readonly SyncObject _syncObject = new SyncObject();

            private readonly Dictionary<long, long> _toMqlIds = new Dictionary<long, long>();
            private readonly Dictionary<long, long> _toFixIds = new Dictionary<long, long>();

            public void Set(long fix, long mql)
            {
                lock (_syncObject) {
                    // Remapping a fix id to a new mql id leaves the old mql id's reverse entry
                    // until it is removed by that mql id.
                    _toMqlIds[fix] = mql;
                    _toFixIds[mql] = fix;
                }
            }

            public long? TryGetFix(long mql)
            {
                // Unknown ids give null rather than 0; callers supply their own default.
                lock (_syncObject)
                    return _toFixIds.TryGetValue(mql, out var fix) ? fix : (long?)null;
            }

            public long? TryGetMql(long fix)
            {
                lock (_syncObject)
                    return _toMqlIds.TryGetValue(fix, out var mql) ? mql : (long?)null;
            }

            public void RemoveByFix(long fix) {
                lock (_syncObject) {
                    if (!_toMqlIds.TryGetValue(fix, out var mql)) return;
                    _toMqlIds.Remove(fix);
                    _toFixIds.Remove(mql);
                }
            }

            public void RemoveByMql(long mql) {
                lock (_syncObject) {
                    if (!_toFixIds.TryGetValue(mql, out var fix)) return;
                    _toFixIds.Remove(mql);
                    _toMqlIds.Remove(fix);
                }
            }
        }
    }
}
