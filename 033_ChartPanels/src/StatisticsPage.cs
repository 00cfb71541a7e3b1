/*
 * Backs a statistics view whose data source follows the base class's trading statistics and is
 * emptied whenever an event is raised. Grid layout moves between the settings object and the grid
 * when settings are applied or saved.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using OBVENO.DataFeedsCore.Statistics;

using ChartPanels;
using BRARIVIA.Platform;
using BRARIVIA.Platform.Settings.Common;

[ClassFeature]
internal sealed class StatisticsPage : StatisticsHeaderViewModelBase, IStatisticsSettingsSink, GridControlStoreHost, IEventListener
{
    [FieldDescription]
    private string gridControlSettings;
    private readonly ActivatorFactory<StatisticsParameterItem, IStatisticsParameterGroup> dataSource = new ActivatorFactory<StatisticsParameterItem, IStatisticsParameterGroup>();

    public StatisticsPage()
    {
    }

    public ActivatorFactory<StatisticsParameterItem, IStatisticsParameterGroup> DataSource => dataSource;

    protected override string GetHeaderText()
    {
        return BRARIVIA.Localization.Strings.Statistics;
    }

    protected override void OnTradingStatisticsChanged()
    {
        // When TradingStatistics is null the source becomes null rather than keeping stale rows.
        DataSource.Source = TradingStatistics?.Statistics;
    }

    void IStatisticsSettingsSink.ApplyStatisticsSettings(StatisticsSettings settings)
    {
        this.RestoreGridControl(settings.StatisticsGridLayout);
    }

    void IStatisticsSettingsSink.SaveStatisticsSettings(StatisticsSettings settings)
    {
        // The callback writes the layout string into the given settings and returns that same
        // instance.
        this.SaveGridControl(s => { settings.StatisticsGridLayout = s; return settings; });
    }

    public void OnEventRaised(object sender, EventArgs e)
    {
        // Clears on every event, whatever the sender or arguments.
        DataSource.Clear();
    }

    public string GridControlSettings
    {
        get => gridControlSettings;
        set
        {
            // Equal values, including two nulls, return early so no change notification fires.
            if (System.Collections.Generic.EqualityComparer<string>.Default.Equals(gridControlSettings, value))
            {
                return;
            }

            gridControlSettings = value;
            RaisePropertyChanged(nameof(GridControlSettings));
        }
    }
}
