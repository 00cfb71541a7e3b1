/*
 * Wraps a chart strategy model in the strategy view model and passes start, stop and delete
 * requests to the strategy manager given to the constructor. Whenever a model is applied, it
 * copies the account id, the T-plus limit, the instrument and the localized state text into the
 * view-model properties. Pause and reset are never offered: CanPause and CanReset return false,
 * and Pause and Reset throw NotSupportedException.
 */
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Providers;
using System;

sealed class ChartStrategyAdapter : StrategyViewModel
{
    /// <summary>
    /// Manager that receives this adapter's requests; the constructor rejects null, so it is always
    /// set.
    /// </summary>
    readonly IChartStrategyManager _strategyProvider;
    public ChartStrategyAdapter(IChartStrategyManager strategyProvider)
        : base(BRARIVIA.Platform.Settings.Strategies.StrategyTypes.Chart)
    {
        if (strategyProvider == null)
            throw new ArgumentNullException(nameof(strategyProvider));

        _strategyProvider = strategyProvider;
    }

    /// <summary>
    /// Returns null when Model is null or is not a ChartStrategy, which is why every caller uses
    /// null-conditional access and gets null or false instead of an exception.
    /// </summary>
    OBVENO.Strategies.Chart.ChartStrategy GetChartStrategy() => Model as OBVENO.Strategies.Chart.ChartStrategy;

    /// <summary>
    /// Запущена ли стратегия в данный момент
    /// </summary>
    public override bool IsStarted => GetChartStrategy()?.State == OBVENO.Strategies.StrategyStates.Started ? true : false;

    /// <summary>
    /// The UI should check this before calling Pause, because Pause throws.
    /// </summary>
    public override bool CanPause() => false;

    public override void Pause() => throw new NotSupportedException();

    /// <summary>
    /// Доступно ли запустить эту стратегию
    /// </summary>
    public override bool CanStart() => GetChartStrategy()?.State != OBVENO.Strategies.StrategyStates.Started;

    public override void Start() => _strategyProvider.RemoveStrategy(GetChartStrategy());

    /// <summary>
    /// Доступно ли остановить эту стратегию
    /// </summary>
    public override bool CanStop() => GetChartStrategy()?.State == OBVENO.Strategies.StrategyStates.Started ? true : false;

    /// <summary>
    /// Останавливает стратегию
    /// </summary>
    public override void Stop() => _strategyProvider.RenameStrategy(GetChartStrategy(), null);

    /// <summary>
    /// Same contract as pausing: Reset is never offered, and it throws if called anyway.
    /// </summary>
    public override bool CanReset() => false;

    public override void Reset() => throw new NotSupportedException();

    /// <summary>
    /// Passes the current chart strategy to the manager, or null when Model is not a ChartStrategy.
    /// </summary>
    public override void Delete() => _strategyProvider.RemoveStrategy(GetChartStrategy());

    /// <summary>
    /// Обновить данные о стратегии
    /// </summary>
    protected override void ApplyModel(OBVENO.Strategies.IStrategy model)
    {
        // The base call runs before the helpers, which all read Model through GetChartStrategy.
        base.ApplyModel(model);
        UpdateAccountId();
        UpdateInstrument();
        UpdateDisplayState();
    }

    void UpdateAccountId()
    {
        // Each value becomes null when the strategy or its portfolio is missing.
        AccountId = GetChartStrategy()?.Portfolio?.AccountID;
        TPlusLimit = GetChartStrategy()?.TPlusLimit;
    }

    void UpdateInstrument() => Instrument = GetChartStrategy()?.Security?.SecurityId;

    void UpdateDisplayState()
    {
        // States other than the three cases leave DisplayState and DisplayStateDescription
        // unchanged, and each case sets both to the same localized string.
        switch (ActualState)
        {
            case OBVENO.Strategies.StrategyStates.Stopped: DisplayState = BRARIVIA.Localization.Strings.ChartStrategyStopped; DisplayStateDescription = BRARIVIA.Localization.Strings.ChartStrategyStopped; break;
            case OBVENO.Strategies.StrategyStates.Suspended: DisplayState = BRARIVIA.Localization.Strings.ChartStrategySuspended; DisplayStateDescription = BRARIVIA.Localization.Strings.ChartStrategySuspended; break;
            case OBVENO.Strategies.StrategyStates.Started: DisplayState = BRARIVIA.Localization.Strings.ChartStrategyStarted; DisplayStateDescription = BRARIVIA.Localization.Strings.ChartStrategyStarted; break;
        }
    }
}
