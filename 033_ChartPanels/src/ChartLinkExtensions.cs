/*
 * Provides helpers for chart panels. They find a chart panel by id in the active workspace, link
 * or unlink a child chart to a parent chart's history range, size how many periods to load for a
 * time frame, and build a label from true boolean properties. LinkParentChart and
 * UnlinkParentChart both locate the parent through FindChartPanel. They must be given the same
 * delegate so that the HistoryRangeChanged subscription is removed. ComputeBarCount takes its days
 * from GetDaysToLoad when none are passed, then branches on whether the period is minute based.
 */
using BRARIVIA.Controls.Chart;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using System;
using System.Linq;
using ChartPanels;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common;

static class ChartLinkExtensions
{
    public static ChartPanelViewModel2 FindChartPanel(this object context, string panelId)
    {
        // A blank id returns null at once. Null is also returned when no panel in the active
        // workspace matches, or when the matching panel's data context is not a
        // ChartPanelViewModel2.
        if (panelId.IsNullOrWhiteSpace())
        {
            return null;
        }

        return context.Resolve<ISession>()
            .ActiveWorkspace
            .ActualPanelsSource
            .FirstOrDefault(panel => panel.Id == panelId)?.DataContext as ChartPanelViewModel2;
    }

    public static void LinkParentChart(
        this IChildChartOptions options,
        ParameterSource source,
        ILinkedChartTapeSettings settings,
        Action<DateTime, DateTime, bool> rangeChanged)
    {
        // Options from a template are left untouched. Otherwise they are first reset to an
        // unlinked state, so a blank or unresolvable parent id leaves the chart free to change
        // instrument.
        if (source == ParameterSource.Template)
        {
            return;
        }

        options.AllowChangeInstrument = true;
        options.ParentChartId = null;

        if (settings.ParentChartId.IsNullOrWhiteSpace())
        {
            return;
        }

        var parentChart = options.FindChartPanel(settings.ParentChartId);

        if (parentChart != null)
        {
            options.AllowChangeInstrument = false;
            options.ParentChartId = settings.ParentChartId;
            // The parent engine keeps this handler until UnlinkParentChart removes the same
            // delegate instance.
            parentChart.Core.Engine.HistoryRangeChanged += rangeChanged;

            var panel = options.GetParentViewModel<IPanelViewModel>();
            parentChart.AddLinkedPanel(panel);
        }
    }

    public static void UnlinkParentChart(this object context, string parentChartId, Action<DateTime, DateTime, bool> rangeChanged)
    {
        var parentChart = context.FindChartPanel(parentChartId);

        if (parentChart != null)
        {
            if (parentChart.Core?.Engine != null)
            {
                parentChart.Core.Engine.HistoryRangeChanged -= rangeChanged;
            }

            var panel = context.GetParentViewModel<IPanelViewModel>();
            parentChart.RemoveLinkedPanel(panel);
        }
    }

    public static int GetDaysToLoad(this TimeFrameParameters settings)
    {
        if (settings.LoadCustomDaysCount)
        {
            var daysCount = settings.CustomDaysCount;
            return daysCount;
        }
        else
        {
            var daysCount = settings.PeriodParameters.DefaultDaysToLoad;
            return daysCount;
        }
    }

    static (int PeriodsCount, bool BarsLength) GetRealLoadPeriodsData(MinuteTimeFrame period, double minutePixelsRatio, double tapeWidth, int daysCount)
    {
        const double minBarsSpaceWidth = 100;

        var barMinutes = period.GetMinutes();

        // The ratio is floored at 1, which keeps the division defined. Example: 5-minute bars,
        // ratio 2 and width 1000 give max(2500, 100) = 2500; 1440 / 5 = 288 bars per day;
        // floor(2500 / 288) = 8 periods. The flag is then true only when daysCount exceeds 8.
        var barsSpaceWidth = Math.Max(tapeWidth / Math.Max(minutePixelsRatio, 1) * barMinutes, minBarsSpaceWidth);
        var barsPerDay = 1440d / barMinutes;

        var bonus = (int)Math.Max(Math.Floor(barsSpaceWidth / barsPerDay), 1);
        var periodsLoaded = bonus;
        return (periodsLoaded, daysCount > Math.Max(periodsLoaded, 5));
    }

    static (int PeriodsCount, bool BarsLength) GetRealLoadPeriodsData(int daysCount)
    {
        const int customBonusMaxDaysCount = 15;
        const int customBonusDaysCount = 5;

        // Periods that are not minute based always load 5, and the flag is set once more than 15
        // days are requested.
        return (customBonusDaysCount, daysCount > customBonusMaxDaysCount);
    }

    public static (int PeriodsLoaded, bool DaysCount) ComputeBarCount(
        this TimeFrameParameters settings,
        double minutePixelsRatio,
        double tapeWidth,
        int? daysCount)
    {
        daysCount ??= settings.GetDaysToLoad();

        if (settings.PeriodParameters is MinuteTimeFrame minutePeriod)
        {
            return GetRealLoadPeriodsData(minutePeriod, minutePixelsRatio, tapeWidth, daysCount.Value);
        }

        return GetRealLoadPeriodsData(daysCount.Value);
    }

    public static string ToDisplayString(this object obj, bool brackets)
    {
        if (obj == null)
        {
            return null;
        }

        // Collects the display names of the public properties whose current value is true and
        // joins them with a looked-up separator. The result is null when the object is null or no
        // property is true.
        var result = obj.GetType()
            .GetProperties()
            .Where(runtimeProperty => runtimeProperty.GetValue(obj) is bool value && value)
            .Select(runtimeProperty => runtimeProperty.GetDisplayName())
            .Join(EmbeddedStringLoader.Lookup(1805331792));

        if (!string.IsNullOrEmpty(result))
        {
            if (!brackets)
            {
                return result;
            }

            return EmbeddedStringLoader.Lookup(1805344373) + result + EmbeddedStringLoader.Lookup(1805320950);
        }

        return null;
    }
}
