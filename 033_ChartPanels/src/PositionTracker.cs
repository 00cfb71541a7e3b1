/*
 * Keeps positions and trades and adds each new trade's commission to the portfolio and to the same
 * security's position. A trade whose security has no position yet is parked and later replayed by
 * AddPosition. Both public methods lock Trades before Positions.
 */
using OBVENO.DataFeedsCore;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common.Collections.Synchronized;

public sealed class PositionTracker
{
    public List<Position> Positions = new();
    public List<MyTrade> Trades = new();
    readonly SyncDictionary<MyTrade, decimal> calculatedTrades = new();
    Portfolio portfolio;
    DateTime date;

    public PositionTracker(Portfolio portfolio) => SetPortfolio(portfolio);

    public Portfolio GetPortfolio() => portfolio;

    public void SetPortfolio(Portfolio value) => portfolio = value;

    public OperationResult AddTrade(MyTrade trade, decimal commissionPerUnit)
    {
        lock (Trades)
        {
            Position posNet;

            lock (Positions)
            {
                posNet = Positions.FirstOrDefault(p => p.Security == trade.Security);
            }

            // Trades for a security with no position yet are parked with their per-unit commission
            // and replayed by AddPosition; a trade sent again is parked once.
            if (posNet == null)
            {
                lock (calculatedTrades)
                {
                    calculatedTrades[trade] = commissionPerUnit;
                }
            }

            // Trades are deduplicated by Id: a repeat returns None and adds no commission.
            if (Trades.FirstOrDefault(t => t.Id == trade.Id) == null)
            {
                Trades.Add(trade);

                // Totals are per day: a trade whose date differs from the last one seen clears the
                // portfolio total and this position's total first.
                if (date != trade.Time.Date)
                {
                    date = trade.Time.Date;
                    GetPortfolio().Commission = 0;
                    if (posNet != null)
                        posNet.Commission = 0;
                }

                // A missing or zero commission is charged per unit and stored as a negative
                // amount. For example, 0.5 per unit on a volume of 10 gives -5.
                if (trade.Commission is null or 0)
                    trade.Commission = -commissionPerUnit * trade.Volume;

                try
                {
                    // Exceptions here are swallowed, so the position total below is still updated.
                    var portfolio = GetPortfolio();

                    portfolio.Commission += trade.Commission!.Value;
                }
                catch (Exception)
                {
                }

                if (posNet != null)
                    posNet.Commission += trade.Commission!.Value;

                return OperationResult.Added;
            }

            return OperationResult.None;
        }
    }

    public OperationResult AddPosition(Position pos)
    {
        lock (Trades)
        lock (Positions)
        {
            // A position is keyed by security and TPlusLimit together. A match is replaced by the
            // new object, and its accumulated commission is not carried over.
            var storedPos = Positions.FirstOrDefault(p => p.Security == pos.Security && p.TPlusLimit == pos.TPlusLimit);
            if (storedPos == null)
            {
                Positions.Add(pos);

                lock (calculatedTrades.SyncRoot)
                {
                    var trades = new SyncDictionary<MyTrade, decimal>();
                    foreach (var keyValuePair in calculatedTrades.Where(t => t.Key.Security == pos.Security))
                        trades.Add(keyValuePair);

                    foreach (var keyValuePair in trades)
                    {
                        calculatedTrades.Remove(keyValuePair);
                        // A parked trade already in Trades has its commission added directly.
                        // Otherwise AddTrade replays it; it now finds the position, so the trade
                        // is not parked again, and AddTrade re-enters the locks held here on the
                        // same thread.
                        if (Trades.Any(t => ReferenceEquals(t, keyValuePair.Key)))
                            pos.Commission += keyValuePair.Key.Commission!.Value;
                        else
                            AddTrade(keyValuePair.Key, keyValuePair.Value);
                    }
                }

                return OperationResult.Added;
            }

            Positions.Remove(storedPos);
            Positions.Add(pos);

            return OperationResult.Modified;
        }
    }

    public enum OperationResult
    {
        None,
        Added,
        Modified
    }
}
