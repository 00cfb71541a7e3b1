/*
 * Turns a stored chart window snapshot into a ChartSettings object for a given instrument feed.
 * ConvertToSettings checks its arguments, filters the template's panel indicators against the
 * feed, and migrates the time-frame data in place before copying the fields one to one, so the
 * input object is changed as a side effect. Migrate either rewrites a DateRange period to Renko
 * or, when no TimeFrame exists, builds one from the legacy per-type fields through
 * GetOldPeriodParameter. Validate accepts only snapshot templates, and Deserialize wraps the
 * converted settings in a ChartTemplateSettings.
 */
using Utils.Common.Serialization;
using SyveFen.Indicators.other;
using System;
using SyveFen;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Charting.OldSettings;
using Utils.Common;

internal sealed class ChartSettingsMapper : TemplateLoader<ChartWindowSetting>
{
    public ChartSettingsMapper(ISerializer serializer, IndicatorSerializationBinder indicatorSerializer, IndicatorSerializationBinder signalSerializer)
        : base(serializer, indicatorSerializer, signalSerializer)
    {
    }

    /// <summary>
    /// Running this twice on the same object leaves TimeFrame alone the second time, because after
    /// the first Migrate it is non-null and no longer DateRange.
    /// </summary>
    public ChartSettings ConvertToSettings(ChartWindowSetting parameters, InstrumentFeed feed)
    {
        if (parameters == null)
            throw new ArgumentNullException(nameof(parameters));

        if (feed == null)
            throw new ArgumentNullException(nameof(feed));

        // Filtering runs before the copy so the Template handed out below already reflects the
        // feed.
        this.FilterPanelIndicators(parameters.template, feed);
        // An old-style snapshot whose ChartType has no legacy mapping (DateRange or an unlisted
        // value) makes this throw ArgumentOutOfRangeException, and no settings are returned.
        Migrate(parameters);

        return new ChartSettings
        {
            Template = parameters.template,
            TimeFrame = parameters.TimeFrame,
            Width = parameters.Width,
            Canvas = parameters.Canvas,
            TemplateType = parameters.TemplateType,
            ChartTraderIsEnabled = parameters.ChartTraderIsEnabled,
            DrawingObjectses = parameters.DrawingObjectses,
            IsContinious = parameters.IsContinious,
            PanelsIsHidden = parameters.PanelsIsHidden,
            ScaleByLowerValue = parameters.ScaleByLowerValue,
            SelectedAccount = parameters.SelectedAccount,
            SpreadSettings = parameters.SpreadSettings,
            TIF = parameters.TIF,
            Volume = parameters.Volume,
            EndDate = parameters.EndDate
        };
    }

    protected override void Validate(ChartWindowSetting parameters)
    {
        // Any template type other than the snapshot type is rejected with the localized message.
        if (!parameters.TemplateType.CompareInvariant(ChartTemplateSettings.SnapshotTemplateType))
            throw new InvalidOperationException(Strings.TemplateFileIsNotSnapshot);
    }

    protected override ChartTemplateSettings Deserialize(ChartWindowSetting parameters, InstrumentFeed feed)
    {
        return new ChartTemplateSettings() {Template = this.ConvertToSettings(parameters, feed)};
    }

    private static void Migrate(ChartWindowSetting settings)
    {
        if (settings.TimeFrame is not null)
        {
            // Snapshots that already carry a TimeFrame only have the DateRange period rewritten to
            // Renko; their PeriodParameters are kept as they are.
            if (settings.TimeFrame.Period == ChartPeriod.DateRange)
            {
                settings.TimeFrame.Period = ChartPeriod.Renko;
            }
        }
        else
        {
            // Legacy snapshots kept the period kind in ChartType and its values in separate
            // fields; here they are folded into one TimeFrameParameters.
            var timeFrameSetting = new TimeFrameParameters
            {
                Period = settings.ChartType,
                PeriodParameters = GetOldPeriodParameter(settings)
            };
        
            // DaysToLoad is set after construction because it sits on the base parameter object,
            // whatever concrete type GetOldPeriodParameter returned.
            timeFrameSetting.PeriodParameters.DefaultDaysToLoad = settings.DaysToLoad;
            settings.TimeFrame = timeFrameSetting;
        }
    }
    
    /// <summary>
    /// Picks the legacy fields matching ChartType: Minute reads MinuteInterval and
    /// CustomMinutesInterval, while Range, PointAndFigure, Renko, Trend and Spread all share
    /// RangePeriod.
    /// </summary>
    private static BaseTimeFrameValue GetOldPeriodParameter(ChartWindowSetting settings)
    {
        switch (settings.ChartType)
        {
            case ChartPeriod.Minute:
                return new MinuteTimeFrame
                {
                    TimeFrame = settings.MinuteInterval,
                    CustomTimeFrame = settings.CustomMinutesInterval
                };
            
            case ChartPeriod.Tick:
                return new PeriodTimeFrame
                {
                    Period = settings.TickPeriod
                };
            
            case ChartPeriod.Range:
            case ChartPeriod.PointAndFigure:
            case ChartPeriod.Renko:
            case ChartPeriod.Trend:
            case ChartPeriod.Spread:
                return new PeriodTimeFrame
                {
                    Period = settings.RangePeriod
                };
            
            case ChartPeriod.Volume:
                return new PeriodTimeFrame
                {
                    Period = settings.VolumePeriod
                };
            
            case ChartPeriod.Delta:
                return new PeriodTimeFrame
                {
                    Period = settings.DeltaPeriod
                };
            
            case ChartPeriod.Second:
                return new PeriodTimeFrame
                {
                    Period = settings.SecondsBarsPeriod
                };
            
            case ChartPeriod.CalbeVanFilter:
                return new PeriodTimeFrame
                {
                    Period = settings.CalbeVanFilter
                };
            
            // Reversal bars need two values, the probe and the reversal value, so they get their
            // own time-frame type.
            case ChartPeriod.ReversalBars:
                return new ReversalTimeFrame
                {
                    Probe = settings.ReversalBarsProveValue,
                    Value = settings.ReversalBarsValue
                };
            
            case ChartPeriod.CumulativeTradesFilter:
                return new CumulativeTradesTimeFrame
                {
                    Minimum = settings.CumulativeTradesFilter ,
                    Maximum = settings.MaxCumulativeTradesFilter
                };
            
            case ChartPeriod.RangeUs:
                return new RangeUsTimeFrame
                {
                    OpenOffset = settings.OpenOffset,
                    TickReversal = settings.TickReversal,
                    TickTrend = settings.TickTrend
                };
            
            // DateRange has no legacy parameter set, so it throws just like any unlisted period.
            case ChartPeriod.DateRange:
            default:
                throw new ArgumentOutOfRangeException(nameof(settings.ChartType), settings.ChartType, null);
        }
    }
}
