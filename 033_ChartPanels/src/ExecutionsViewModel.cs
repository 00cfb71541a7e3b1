/*
 * Shows the trades of the current trading statistics in a grid and keeps the grid's layout in the
 * statistics settings. When the statistics change, their trade list becomes the source of
 * DataSource, which wraps each trade in a row. Any event raised through IEventListener empties
 * that source. The delete command asks for confirmation, passes the row's trade to the recorder,
 * and then reloads the statistics through the parent statistics view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Statistics;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors.Helpers;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common.Collections;

#nullable enable

/// <summary>
/// View model of the executions statistics panel.
/// </summary>
[ClassFeature]
internal sealed class ExecutionsViewModel : ChartPanels.StatisticsHeaderViewModelBase
    , IStatisticsSettingsSink
    , GridControlStoreHost
    , IEventListener
{
    private readonly IProductInfo _productInfo;
    private readonly StatisticsViewModel _statisticsViewModel;
    [FieldDescription]
    private string? _gridControlSettings;
    private readonly ITradeStatisticsRecorder _tradingStatisticsManager;
    private AsyncCommand<TradeRow?>? _deleteExecutionCommand;
    /// <summary>
    /// Wraps each MyTrade of its Source in a TradeRow for the grid.
    /// </summary>
    private readonly ActivatorFactory<TradeRow, MyTrade> _dataSource = new ();

    /// <summary>
    /// Initializes a new instance of the <see cref="ExecutionsViewModel" /> class.
    /// </summary>
    /// <param name="statisticsManager">The statistics manager to use.</param>
    /// <param name="productInfo">The product information to use.</param>
    /// <param name="statisticsViewModel">The statistics view.</param>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="statisticsManager"/> or
    /// <paramref name="productInfo"/> or
    /// <paramref name="statisticsViewModel"/> is <see langword="null"/>.
    ///</exception>
    public ExecutionsViewModel(ITradeStatisticsRecorder statisticsManager, IProductInfo productInfo, StatisticsViewModel statisticsViewModel)
    {
        // All three dependencies are required, and a null fails construction before any field is
        // assigned.
        if (statisticsManager is null)
        {
            throw new ArgumentNullException(nameof(statisticsManager));
        }

        if (productInfo is null)
        {
            throw new ArgumentNullException(nameof(productInfo));
        }

        if (statisticsViewModel is null)
        {
            throw new ArgumentNullException(nameof(statisticsViewModel));
        }

        _productInfo = productInfo;
        _statisticsViewModel = statisticsViewModel;
        _tradingStatisticsManager = statisticsManager;
    }

    /// <summary>
    /// Gets the trading statistics manager.
    /// </summary>
    public ITradeStatisticsRecorder TradingStatisticsManager => _tradingStatisticsManager;

    /// <summary>
    /// Gets the data source of the executions grid.
    /// </summary>
    public ActivatorFactory<TradeRow, MyTrade> DataSource => _dataSource;

    /// <summary>
    /// Enables the delete command only for a row that has an underlying trade, which lets
    /// DeleteExecution dereference execution.Model without a check.
    /// </summary>
    private bool CanDeleteExecution(TradeRow? execution)
    {
        if (execution is null)
        {
            return false;
        }

        return execution.Model is not null;
    }

    [MethodOptions(Category = nameof(CanDeleteExecution))]
    private async Task DeleteExecution(TradeRow? execution)
    {
        // Nothing happens unless the user answers Yes.
        MessageBoxResult result = DialogExtensions3.ShowConfiguredMessageBox(this, Strings.RemoveTradeMessage, _productInfo.ProgramName, MessageBoxButton.YesNo, MessageBoxImage.Question, EmbeddedStringLoader.Lookup(1805337803));
        if (result == MessageBoxResult.Yes)
        {
            await TradingStatisticsManager.AddTradeAsync(execution!.Model);
            // The reload starts only after the awaited recorder call has completed.
            CommandExtensions.TryExecute(_statisticsViewModel.LoadStatisticsCommand, null);
        }
    }

    /// <inheritdoc/>
    protected override string GetHeaderText() => BRARIVIA.Localization.Strings.Executions;

    /// <inheritdoc/>
    protected override void OnTradingStatisticsChanged()
    {
        ActivatorFactory<TradeRow, MyTrade> dataSource = DataSource;
        IMutableEnumerable<MyTrade>? source;
        // With no statistics the source becomes null, so the grid no longer holds the previous
        // trade list.
        ITradingStatistics? tradingStatistics = TradingStatistics;
        source = tradingStatistics?.MyTrades;
        dataSource.Source = source;
    }

    void IStatisticsSettingsSink.ApplyStatisticsSettings(StatisticsSettings settings)
    {
        // Only the executions layout is restored and saved here; the other parts of
        // StatisticsSettings are left as they are.
        GridControlStoreSettingsExtensions.RestoreGridControl(this, settings.ExecutionsGridLayout);
    }

    void IStatisticsSettingsSink.SaveStatisticsSettings(StatisticsSettings settings)
    {
        // The callback writes the captured layout into the passed settings object and returns that
        // same instance.
        GridControlStoreSettingsExtensions.SaveGridControl<StatisticsSettings>(this, layout =>
        {
            settings.ExecutionsGridLayout = layout;
            return settings;
        });
    }

    void IEventListener.OnEventRaised(object sender, EventArgs e)
    {
        // Any event empties the grid source, whatever its sender or arguments.
        DataSource.Clear();
    }

    /// <summary>
    /// Gets or sets the stored grid control layout.
    /// </summary>
    public string? GridControlSettings
    {
        get => _gridControlSettings;
        set
        {
            // Assigning an equal string, including null over null, raises no PropertyChanged.
            if (EqualityComparer<string>.Default.Equals(_gridControlSettings, value))
            {
                return;
            }

            _gridControlSettings = value;
            RaisePropertyChanged(nameof(GridControlSettings));
        }
    }

    /// <summary>
    /// Gets the command that deletes an execution.
    /// </summary>
    public AsyncCommand<TradeRow?> DeleteExecutionCommand => _deleteExecutionCommand ??=
        new AsyncCommand<TradeRow?>(DeleteExecution, CanDeleteExecution, false, true);
}
