using System;
using System.Collections.Generic;
using SyveFen.Chartingg;
using OBVENO.Indicators;
using OBVENO.Strategies.Chart;

/// <summary>
/// The chart strategies of all charts: created from saved settings, attached to and detached from
/// charts, renamed and removed, with notice when one is attached or detached.
/// </summary>
public interface IChartStrategyManager
{
    IEnumerable<ChartStrategy> Strategies { get; }

    event Action<IChartCore, ChartStrategy> StrategyAdded;

    void AddStrategyDetached(Action<IChartCore, ChartStrategy> handler);

    ChartStrategy CreateStrategy(string settings, IIndicatorDataProvider dataProvider);

    string GetStrategyName(ChartStrategy strategy);

    Type ResolveStrategyType(string value);

    IEnumerable<ChartStrategy> GetStrategiesFor(IChartCore chart);

    void AttachStrategy(IChartCore chart, ChartStrategy strategy);

    void DetachStrategy(IChartCore chart, ChartStrategy strategy);

    void RemoveStrategy(ChartStrategy strategy);

    void RenameStrategy(ChartStrategy strategy, string notificationMessage = null);
}
