using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Statistics;

/// <summary>
/// Answers statistics: the realtime set and the set of a period, filtered by accounts and
/// instruments (null means no filter).
/// </summary>
internal interface ITradingStatisticsProvider
{
    ITradingStatistics Realtime { get; }

    Task<ITradingStatistics> LoadAsync(DateTime fromDate, DateTime toDate, ICollection<string>? accountFilter = null, ICollection<string>? instrumentFilter = null);
}

/// <summary>
/// Records the orders and fills of the session into the statistics and keeps the stores they
/// are built from.
/// </summary>
internal interface ITradeStatisticsRecorder : ITradingStatisticsProvider
{
    void RecordOrder(Order order);

    void RecordTrade(MyTrade trade);

    Task LoadStatisticsAsync();

    /// <summary>Counts every stored fill as paired and drops the round trips, then reloads.</summary>
    Task ClearAllStoredAsync();

    /// <summary>Empties the order, fill and history stores.</summary>
    Task ClearStatisticsAsync();

    /// <summary>Removes the fill and rebuilds the round trips from the others.</summary>
    Task AddTradeAsync(MyTrade trade);
}

/// <summary>
/// Writes statistics to a file of the format its file filter names.
/// </summary>
internal interface IStatisticsExporter
{
    string GetExportFileName();

    void ExportStatistics(ITradingStatistics info, Stream stream, string fileName);
}
