/*
 * Records incoming orders and trades into their stores and into one live TradingStatistics
 * instance, and rebuilds statistics from stored data on demand. RecordOrder and RecordTrade add an
 * item only when the repository lookup finds none, and new trades go through Process so that
 * resulting history trades are written back. LoadStatisticsAsync refills the live instance from a
 * 30-day window, while LoadAsync builds a separate instance for any range and filters.
 * ClearAllStoredAsync and AddTradeAsync rewrite stored trades, then reload. Work runs inside
 * Task.Run, and every task path touches the shared live instance or the stores.
 */
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Statistics;

internal sealed class TradingStatisticsProvider : ITradeStatisticsRecorder, ITradingStatisticsProvider
{
    private readonly IOrderRepository       _order;
    private readonly ITradeStore            _service;
    private readonly IHistoryTradeProvider  _history;
    /// <summary>
    /// Live instance returned by Realtime; LoadTodayTrades and ClearStatisticsAsync clear it in
    /// place rather than replacing it.
    /// </summary>
    private readonly TradingStatistics      _collection = new();

    public TradingStatisticsProvider(IOrderRepository orders, ITradeStore trades, IHistoryTradeProvider history)
    {
        if (orders == null)
        {
            throw new ArgumentNullException(nameof(orders));
        }

        if (trades == null)
        {
            throw new ArgumentNullException(nameof(trades));
        }

        if (history == null)
        {
            throw new ArgumentNullException(nameof(history));
        }

        _order   = orders;
        _service = trades;
        _history = history;
    }

    public ITradingStatistics Realtime => _collection;

    /// <summary>
    /// Task.Run over an async method waits for its whole task, so this completes only after the
    /// reload inside LoadMyTrades.
    /// </summary>
    public async Task ClearAllStoredAsync() =>
        await Task.Run(LoadMyTrades);

    public async Task LoadStatisticsAsync()
    {
        await Task.Run(
            () =>
            {
                LoadTodayTrades();
            });
    }

    public async Task ClearStatisticsAsync()
    {
        await Task.Run(() =>
        {
            _order.Disconnect();
            _service.Disconnect();
            _history.Disconnect();

            _collection.Clear();
        });
    }

    public async Task AddTradeAsync(MyTrade trade)
    {
        await Task.Run(() => ModifyMyTrade(trade));
    }

    public void RecordOrder(Order order)
    {
        if (order == null)
        {
            throw new ArgumentNullException(nameof(order));
        }

        // The third argument is true when the order's date differs from the current UTC date, e.g.
        // an order timed yesterday is looked up with true.
        var isNewOrder = _order.FindOrder(order.AccountID, order.ExtId, order.Time.Date != DateTime.UtcNow.Date) == null;

        if (isNewOrder)
        {
            _order.AddItem(order);
            _collection.Add(order);
        }
        else
        {
            _collection.Update(order);
        }
    }

    public void RecordTrade(MyTrade trade)
    {
        if (trade == null)
        {
            throw new ArgumentNullException(nameof(trade));
        }

        // Same lookup rule as RecordOrder; only trades not found are stored and processed, so a
        // repeated trade cannot be counted twice.
        var myTrade = _service.FindTrade(trade.AccountID, trade.Id, trade.Time.Date != DateTime.UtcNow.Date);

        if (myTrade == null)
        {
            _service.AddItem(trade);
            Process(_collection, trade);
        }
        else
        {
            // For a known trade, the stored OpenVolume is copied onto the incoming object and
            // nothing is stored.
            trade.OpenVolume = myTrade.OpenVolume;
        }
    }

    public async Task<ITradingStatistics> LoadAsync(
        DateTime fromDate,
        DateTime toDate,
        ICollection<string>? accountFilter = null,
        ICollection<string>? instrumentFilter = null) =>
        await Task.Run(() =>
        {
            var statistics = new TradingStatistics();

            LoadHistory(statistics, fromDate, toDate, accountFilter, instrumentFilter, false);

            return statistics;
        });

    private void LoadHistory(
        TradingStatistics statistics,
        DateTime from,
        DateTime to,
        ICollection<string>? accounts, 
        ICollection<string>? instruments,
        bool processOpen)
    {
        foreach (var historyMyTrade in _history.GetTrades(from, to, accounts, instruments))
        {
            statistics.Add(historyMyTrade);
        }

        foreach (var order in _order.GetOrders(from, to, accounts, instruments))
        {
            statistics.Add(order);
        }

        // With processOpen, trades still holding open volume are matched through Process, and
        // closed ones are only added. The history returned here is not written back.
        if (processOpen)
        {
            foreach (var myTrade in _service.FindTradesInPeriodFiltered(from, to, accounts, instruments))
            {
                if (myTrade.OpenVolume > 0)
                {
                    statistics.Process(myTrade);
                }
                else
                {
                    statistics.Add(myTrade);
                }
            }
        }
        else
        {
            foreach (var trade in _service.FindTradesInPeriod(from, to, accounts, instruments))
            {
                statistics.Add(trade);
            }
        }
    }

    private void Process(TradingStatistics statistics, MyTrade trade)
    {
        foreach (var historyMyTrade in statistics.Process(trade))
        {
            // Results without an entry trade are skipped. Otherwise, both the history trade and
            // its entry trade are stored.
            if (historyMyTrade.EnterTrade == null)
            {
                continue;
            }

            _history.AddItem(historyMyTrade);
            _service.AddItem(historyMyTrade.EnterTrade);
        }
    }

    private void LoadTodayTrades()
    {
        _collection.Clear();
        var statistics = _collection;
        var today      = DateTime.Today;
        // The window runs from local midnight 30 days ago to DateTime.MaxValue, with no account or
        // instrument filter.
        var end        = today.AddDays(-30.0);
        var maxValue   = DateTime.MaxValue;

        LoadHistory(statistics, end, maxValue, null, null, true);
    }

    private async Task LoadMyTrades()
    {
        foreach (var myTrade in _service
                     .FindTradesInPeriod(DateTime.MinValue,
                         DateTime.MaxValue, null, null))
        {
            // Every stored trade is saved back with zero open volume before history is
            // disconnected and the live statistics reload.
            myTrade.OpenVolume = 0m;
            _service.AddItem(myTrade);
        }

        _history.Disconnect();
        await LoadStatisticsAsync();
    }

    private async Task ModifyMyTrade(MyTrade trade)
    {
        // The given trade is removed first, so the replay below covers only the remaining stored
        // trades.
        _service.RemoveItem(trade);
        _history.Disconnect();
        // This throwaway instance is discarded. Only what Process writes into the stores survives.
        var statistics = new TradingStatistics();
        foreach (var myTrade in _service.FindTradesInPeriod(DateTime.MinValue, DateTime.MaxValue, null, null))
        {
            // Each trade's open volume is reset to its full volume, so matching starts again from
            // the beginning.
            myTrade.OpenVolume = myTrade.Volume;
            Process(statistics, myTrade);
        }

        await LoadStatisticsAsync();
    }
}
