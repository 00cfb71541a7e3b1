/*
 * Keeps a thread-synchronized registry of the chart strategies attached to each chart, and builds
 * strategies from serialized settings through the inherited indicator serializer. Type resolution
 * and strategy creation both consult the contract watcher's strategy descriptors: only chart-kind
 * descriptors resolve, and a strategy whose descriptor carries a source label must pass the
 * account feature check. Attaching a strategy sets this manager as its logger parent and routes
 * its notifications to the dialog service, and detaching undoes both. The start, stop and suspend
 * calls log failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveFen.Chartingg;
using OBVENO.Indicators;
using OBVENO.Strategies;
using OBVENO.Strategies.Chart;
using BRARIVIA.Core.Server;
using Utils.Common;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Serialization;

internal sealed class ChartStrategyManager : IndicatorSerializerBase, IChartStrategyManager
{
    private readonly ContractWatcher _contractWatcher;

    private readonly IAccountInfoProvider _accountInfoProvider;

    private readonly IDialogService2 _dialogService;

    /// <summary>
    /// Maps each chart to its own set, so a strategy can appear at most once per chart; the set's
    /// Add and Remove results drive whether attach or detach does anything.
    /// </summary>
    private readonly SyncDictionary<IChartCore, SyncHashSet<ChartStrategy>> _strategiesByChart = new SyncDictionary<IChartCore, SyncHashSet<ChartStrategy>>();


    public ChartStrategyManager(ISerializer serializer, ContractWatcher layoutManager, IAccountInfoProvider accountInfoProvider, IDialogService2 appNotificationService)
        : base(serializer)
    {
        if (layoutManager == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338712));
        }

        if (accountInfoProvider == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338663));
        }

        if (appNotificationService == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338674));
        }

        _contractWatcher = layoutManager;
        _accountInfoProvider = accountInfoProvider;
        _dialogService = appNotificationService;
        base.LoggerName = EmbeddedStringLoader.Lookup(1805338681);
    }

    /// <summary>
    /// Flattens every chart's set and copies the result into an array, so the returned sequence
    /// does not change with later attach or detach calls.
    /// </summary>
    public IEnumerable<ChartStrategy> Strategies => _strategiesByChart.Cache.SelectMany(set => set.Cache).ToArray();

    /// <summary>
    /// A name that is unknown, or that belongs to a strategy of another kind, throws instead of
    /// returning null, so a type returned from here is always a chart strategy's type.
    /// </summary>
    protected override Type ResolveType(string typeName)
    {
        StrategyDescriptor descriptor = _contractWatcher.FindItem(typeName);
        if (descriptor == null || descriptor.GetKind() != BRARIVIA.Platform.Settings.Strategies.StrategyTypes.Chart)
        {
            throw new InvalidOperationException(EmbeddedStringLoader.Lookup(1805338640) + typeName + EmbeddedStringLoader.Lookup(1805331924));
        }

        return descriptor.Type;
    }

    public ChartStrategy CreateStrategy(string settings, IIndicatorDataProvider dataProvider)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338871));
        }

        if (dataProvider == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338818));
        }

        // Deserialization happens before the feature check, so an instance is already built when
        // the check below throws.
        ChartStrategy chartStrategy = (ChartStrategy)CreateIndicator2(settings, dataProvider);
        Type strategyType = chartStrategy.GetType();
        // The descriptor is matched on the exact runtime type; when no descriptor matches, or its
        // source label is null or whitespace, no feature check is made.
        StrategyDescriptor descriptor = _contractWatcher.GetItems().FirstOrDefault(item => item.Type == strategyType);
        if (descriptor != null
            && !descriptor.GetSourceLabel().IsNullOrWhiteSpace()
            && !_accountInfoProvider.CheckFeature(descriptor.GetSourceLabel()))
        {
            throw new InvalidOperationException(EmbeddedStringLoader.Lookup(1805338825) + strategyType.GetTypeName(false) + EmbeddedStringLoader.Lookup(1805338845));
        }

        return chartStrategy;
    }

    public string GetStrategyName(ChartStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338754));
        }

        // The name is the serialized form produced by the base serializer.
        return SerializeIndicator(strategy);
    }

    public void AttachStrategy(IChartCore chart, ChartStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338761));
        }

        // GetOrAdd creates an empty set for a chart seen for the first time; if the strategy is
        // already in the set, the early return keeps the notification handler from being
        // subscribed twice and the event from firing twice.
        if (!_strategiesByChart.GetOrAdd(chart, _ => new SyncHashSet<ChartStrategy>()).Add(strategy))
        {
            return;
        }

        strategy.ParentLoggerSource = this;
        strategy.ShowNotification += OnStrategyShowNotification;
        StrategyAttached?.Invoke(chart, strategy);
    }

    public void DetachStrategy(IChartCore chart, ChartStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338772));
        }

        // A chart with no entry gets an empty set here, then Remove fails and nothing else
        // happens.
        if (!_strategiesByChart.GetOrAdd(chart, _ => new SyncHashSet<ChartStrategy>()).Remove(strategy))
        {
            return;
        }

        // Reverses the attach steps only for a strategy that was actually removed.
        strategy.ParentLoggerSource = null;
        strategy.ShowNotification -= OnStrategyShowNotification;
        StrategyDetached?.Invoke(chart, strategy);
    }

    public IEnumerable<ChartStrategy> GetStrategiesFor(IChartCore chart)
    {
        // Like the other lookups, this registers an empty set for an unseen chart rather than
        // returning null.
        return _strategiesByChart.GetOrAdd(chart, _ => new SyncHashSet<ChartStrategy>()).Cache;
    }

    public void RemoveStrategy(ChartStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338979));
        }

        try
        {
            // Any exception from Start is logged together with the strategy and not rethrown.
            strategy.Start();
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, $"{EmbeddedStringLoader.Lookup(1805340149)}{strategy}{EmbeddedStringLoader.Lookup(1805339960)}", ex, true);
        }
    }

    public void RenameStrategy(ChartStrategy strategy, string notificationMessage = null)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338990));
        }

        try
        {
            // Any non-null message, even an empty one, selects the notifying stop.
            if (notificationMessage != null)
            {
                strategy.StopWithNotification(notificationMessage);
            }
            else
            {
                strategy.Stop();
            }
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, $"{EmbeddedStringLoader.Lookup(1805340109)}{strategy}{EmbeddedStringLoader.Lookup(1805339960)}", ex, true);
        }
    }

    public void SaveStrategy(ChartStrategy strategy)
    {
        if (strategy == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805338997));
        }

        try
        {
            // Failures from Suspend are logged in the same way as the other lifecycle calls.
            strategy.Suspend();
        }
        catch (Exception ex)
        {
            LoggerHelper.LogError(this, $"{EmbeddedStringLoader.Lookup(1805340068)}{strategy}{EmbeddedStringLoader.Lookup(1805339960)}", ex, true);
        }
    }

    private void OnStrategyShowNotification(object sender, StrategyNotificationEventArgs e)
    {
        // The sender is ignored; title, message and error flag pass straight to a confirmation
        // dialog.
        _dialogService.ShowConfirmation(e.Title, e.Message, e.IsError, null);
    }

    public event Action<IChartCore, ChartStrategy> StrategyDetached;

    public event Action<IChartCore, ChartStrategy> StrategyAttached;

    /// <summary>
    /// The interface's added event is an alias for StrategyAttached, so handlers added through
    /// either receive the same invocations.
    /// </summary>
    event Action<IChartCore, ChartStrategy> IChartStrategyManager.StrategyAdded
    {
        add => StrategyAttached += value;
        remove => StrategyAttached -= value;
    }

    /// <summary>
    /// Offers only subscription to detach events through the interface; removal is not exposed
    /// here.
    /// </summary>
    void IChartStrategyManager.AddStrategyDetached(Action<IChartCore, ChartStrategy> handler) => StrategyDetached += handler;
}
