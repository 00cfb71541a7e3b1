/*
 * Merges two strategy sources into one enumerable: ATM strategies, which arrive wrapped in
 * OrderRoutingContext and are unwrapped with GetAtmStrategy, and chart strategies. Add and remove
 * notifications from both sources are forwarded through the Added and Removed events.
 * PropertyChanged on each strategy is relayed through Changed. A strategy is subscribed when it is
 * added, and again whenever it is reached during enumeration. Its handler is removed when the
 * strategy is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Utils.Common.Collections;

using SyveFen.Chartingg;

using OBVENO.Strategies;
using OBVENO.Strategies.ATM;
using OBVENO.Strategies.Chart;

using JetBrains.Annotations;

using BRARIVIA.Localization;

internal sealed class StrategyCollection : IMutableEnumerable<IStrategy>
{
    private readonly IStrategyCollection strategyCollection;

    private readonly IChartStrategyManager chartStrategyCollection;

    public StrategyCollection(
        [NotNull] IStrategyCollection atCollection,
        [NotNull] IChartStrategyManager chartCollection)
    {
        if (atCollection == null)
        {
            throw new ArgumentNullException(nameof(atCollection));
        }

        if (chartCollection == null)
        {
            throw new ArgumentNullException(nameof(chartCollection));
        }

        strategyCollection = atCollection;
        chartStrategyCollection = chartCollection;

        // Subscribing in the constructor means strategies added later are tracked without any
        // enumeration.
        strategyCollection.AddStrategyAddedHandler(OnATStrategyAdded);
        strategyCollection.AddStrategyRemovedHandler(OnATStrategyRemoved);
        chartStrategyCollection.StrategyAdded += OnChartStrategyAdded;
        chartStrategyCollection.AddStrategyDetached(OnChartStrategyRemoved);
    }

    private void OnATStrategyRemoved([ItemNotNull] OrderRoutingContext strategy)
    {
        // The handler is detached before Removed is raised, so the removed strategy stops raising
        // Changed.
        var innerStrategy = strategy.GetAtmStrategy();
        innerStrategy.PropertyChanged -= OnPropertyChanged;
        Removed?.Invoke(strategy.GetAtmStrategy());
    }

    private void OnATStrategyAdded([ItemNotNull] OrderRoutingContext strategy)
    {
        var innerStrategy = strategy.GetAtmStrategy();
        innerStrategy.PropertyChanged += OnPropertyChanged;
        Added?.Invoke(strategy.GetAtmStrategy());
    }

    [NotNull]
    [ItemNotNull]
    private IEnumerable<IStrategy> Strategies()
    {
        foreach (OrderRoutingContext atmStrategy in strategyCollection.Strategies)
        {
            var innerStrategy = atmStrategy.GetAtmStrategy();

            // An ATM context with no inner strategy is still yielded as null, only without a
            // subscription.
            if (innerStrategy != null)
            {
                // Removing the handler and then adding it keeps exactly one subscription, no
                // matter how often the collection is enumerated or how often a strategy was also
                // seen through an add event.
                innerStrategy.PropertyChanged -= OnPropertyChanged;
                innerStrategy.PropertyChanged += OnPropertyChanged;
            }

            yield return atmStrategy.GetAtmStrategy();
        }

        foreach (ChartStrategy atmStrategy in chartStrategyCollection.Strategies)
        {
            if (atmStrategy != null)
            {
                atmStrategy.PropertyChanged -= OnPropertyChanged;
                atmStrategy.PropertyChanged += OnPropertyChanged;
            }

            yield return atmStrategy;
        }
    }

    /// <summary>
    /// The sender is cast to IStrategy, so Changed reports the strategy whose property changed.
    /// </summary>
    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        Changed?.Invoke((IStrategy)sender);
    }

    /// <summary>
    /// Removed is raised even when the strategy is null; only the unsubscription is skipped.
    /// </summary>
    private void OnChartStrategyRemoved(IChartCore chart, [ItemNotNull] [NotNull] ChartStrategy strategy)
    {
        if (strategy != null)
        {
            strategy.PropertyChanged -= OnPropertyChanged;
        }

        Removed?.Invoke(strategy);
    }

    /// <summary>
    /// Removing the handler before adding it avoids a second subscription when this strategy was
    /// already picked up during an enumeration.
    /// </summary>
    private void OnChartStrategyAdded(IChartCore chart, [ItemNotNull] [NotNull] ChartStrategy strategy)
    {
        if (strategy != null)
        {
            strategy.PropertyChanged -= OnPropertyChanged;
            strategy.PropertyChanged += OnPropertyChanged;
        }

        Added?.Invoke(strategy);
    }

    /// <summary>
    /// Each call starts a new lazy pass over both sources, so a strategy is subscribed only when
    /// the enumeration reaches it.
    /// </summary>
    public IEnumerator<IStrategy> GetEnumerator()
    {
        return this.Strategies().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    public event Action<IStrategy>? Added;

    public event Action<IStrategy>? Changed;

    public event Action<IStrategy>? Removed;

    public event Action? Cleared;

    public void Dispose()
    {
    }
}
