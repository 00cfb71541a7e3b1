/*
 * Sends UI, platform, connector, workspace, indicator and exception events to one static
 * statistics trace sink, which SetTrace must install before use: only TraceException and
 * TraceExceptions tolerate a null sink. Chart panel actions pass through TraceActionCore, which
 * adds a callback for chart scale and time frame data. They then reach the IContractHolder
 * TraceAction overload, which resolves connector type and demo flag from the selected portfolio
 * and forwards contract fields to TraceInstrumentAction. SmartDOM, SmartTape, AllPrices and
 * BidAskTape models are cast to IContractHolder and take the same path under their own source tag.
 */
using SyveFen.Chartingg;
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using ChartPanels;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Core;
using BRARIVIA.Core.Models;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.AllPrices;
using BRARIVIA.Platform.Settings.BidAskTape;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.Settings.SmartDOM;
using BRARIVIA.Platform.Settings.SmartTape;
using BRARIVIA.SystemStatistics.Extensions;
using BRARIVIA.SystemStatistics.Models;
using BRARIVIA.SystemStatistics.Amplitude;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.SystemStatistics;

#pragma warning disable IDE0060

internal static class TraceExtensions
{
    #region Properties and constructors

    /// <summary>
    /// Shared by every method here and null until SetTrace runs, so calls made before then throw,
    /// except through TraceException.
    /// </summary>
    private static ISystemStatisticsTrace _statisticsTrace;
    public static ISystemStatisticsTrace GetTrace() => _statisticsTrace;

    /// <summary>
    /// Replaces the sink for all later calls; passing null makes most tracing methods throw.
    /// </summary>
    public static void SetTrace(ISystemStatisticsTrace d)
    {
        _statisticsTrace = d;
    }

    #endregion

    #region Chart methods

    /// <summary>
    /// The ParameterSource's string form becomes the action name, sent with the Default action
    /// type.
    /// </summary>
    public static void TraceParameterAction(this ChartPanelViewModel2 d, ParameterSource s)
    {
        d.TraceAction(UserActionTypes.Default, $"{s}");
    }

    /// <summary>
    /// A plain action name is always recorded as a Change.
    /// </summary>
    public static void TraceAction(this ChartPanelViewModel2 d, string s)
    {
        d.TraceAction(UserActionTypes.Change, s);
    }

    public static void TraceAction(this ChartPanelViewModel2 d, UserActionTypes s, string a)
    {
        TraceActionCore(d, s, a);
    }

    /// <summary>
    /// The cast selects the four-argument IContractHolder overload, which does not return early on
    /// a null contract. The callback fills scale fields only when Core and its Parameters exist,
    /// and always sets the time frame, whenever the sink invokes it.
    /// </summary>
    public static void TraceActionCore(ChartPanelViewModel2 d, UserActionTypes s, string a)
    {
        ((IContractHolder)d).TraceAction(UserActionSources.Chart, s, a, data =>
        {
            var characteristics = d.Core?.Parameters;
            if (characteristics is not null)
            {
                data.ChartCustomScale = characteristics.CustomScale;
                data.ChartScaleByLower = characteristics.ScaleByLowerValue;
                data.ChartUseAutoScale = characteristics.UseAutoScale;
                data.ChartAutoScale = characteristics.AutoScale;
            }

            data.TimeFrame = GetTimeFrameDescription(d);
        });
    }

    /// <summary>
    /// Goes through the parameter overload, which traces even when the contract is null.
    /// </summary>
    public static void TraceParameterAction(this SmartDomViewModel d, ParameterSource s)
    {
        ((IContractHolder)d).TraceParameterAction(UserActionSources.SmartDOM, s);
    }

    /// <summary>
    /// Goes through the two-argument overload, so nothing is traced when the model has no contract.
    /// </summary>
    public static void TraceAction(this SmartDomViewModel d, string s)
    {
        ((IContractHolder)d).TraceAction(UserActionSources.SmartDOM, s);
    }

    public static void TraceParameterAction(this SmartTapeViewModel d, ParameterSource s)
    {
        ((IContractHolder)d).TraceParameterAction(UserActionSources.SmartTape, s);
    }

    public static void TraceAction(this SmartTapeViewModel d, string s)
    {
        ((IContractHolder)d).TraceAction(UserActionSources.SmartTape, s);
    }

    public static void TraceParameterAction(this AllPricesViewModel d, ParameterSource s)
    {
        ((IContractHolder)d).TraceParameterAction(UserActionSources.AllPrices, s);
    }

    public static void TraceAction(this AllPricesViewModel d, string s)
    {
        ((IContractHolder)d).TraceAction(UserActionSources.AllPrices, s);
    }

    public static void TraceParameterAction(this BidAskTapeViewModel d, ParameterSource s)
    {
        ((IContractHolder)d).TraceParameterAction(UserActionSources.BidAskTape, s);
    }

    public static void TraceAction(this BidAskTapeViewModel d, string s)
    {
        ((IContractHolder)d).TraceAction(UserActionSources.BidAskTape, s);
    }

    /// <summary>
    /// Uses the Default type and no callback; unlike the next overload it does not check for a null
    /// holder or contract.
    /// </summary>
    public static void TraceParameterAction(this IContractHolder d, UserActionSources s, ParameterSource a)
    {
        d.TraceAction(s, UserActionTypes.Default, $"{a}", null);
    }

    /// <summary>
    /// A null holder or a holder without a contract produces no trace at all.
    /// </summary>
    public static void TraceAction(this IContractHolder d, UserActionSources s, string a)
    {
        if (d?.Contract is null)
        {
            return;
        }

        d.TraceAction(s, UserActionTypes.Change, a, null);
    }

    /// <summary>
    /// Connector type and demo flag stay null unless the holder is an IPortfolioSelector with a
    /// selected portfolio that maps to a connector that has settings; each failed step leaves both
    /// null.
    /// </summary>
    public static void TraceAction(this IContractHolder d, UserActionSources s, UserActionTypes a, string b,
        Action<UserActionData> c)
    {
        var contract = d.Contract;
        string connectorType = null;
        bool? isDemo = null;

        if (d is IPortfolioSelector selector)
        {
            var portfolio = selector.SelectedPortfolio;
            if (portfolio is not null)
            {
                // The resolved session is cast to IDataFeedHost, so a session that does not
                // implement it throws InvalidCastException here.
                var connector = ((IDataFeedHost)d.Resolve<IDataFeedSession>()).GetConnectorForPortfolio(portfolio);
                if (connector is not null)
                {
                    var settings = d.Resolve<IConnectorManager>().GetConnectorSettings(connector);
                    if (settings is not null)
                    {
                        connectorType = settings.Type;
                        isDemo = settings.IsDemo;
                    }
                }
            }
        }

        // With a null contract every contract field is passed as null and the continuous flag as
        // false.
        _statisticsTrace.TraceInstrumentAction(s, a, b, contract?.Code, contract?.Type.ToString(), contract?.Exchange,
            contract?.Instrument?.Code, contract?.Instrument?.Group?.Name, contract?.IsContinuos ?? false,
            connectorType, isDemo, c);
    }

    /// <summary>
    /// Prefers a non-blank TimeFrameLabel; otherwise it takes the parent panel's last settings,
    /// returning the time frame title if they are ChartSettings and an empty string if not.
    /// </summary>
    private static string GetTimeFrameDescription(ChartPanelViewModel2 d)
    {
        if (!d.TimeFrameLabel.IsNullOrWhiteSpace())
        {
            return d.TimeFrameLabel;
        }

        var chartSettings = d.GetParentViewModel<IPanelViewModel>().LastSettings.Parameter as ChartSettings;

        if (chartSettings is null)
        {
            return string.Empty;
        }

        return chartSettings.TimeFrame.GetTimeFrameTitle();

    }

    #endregion

    #region Common methods

    /// <summary>
    /// The header depends only on s, not on the options' TestNet flag. For example s = true with
    /// TestNet set yields "Test Net\nenabled order types: OrderTypeOptions.{Order}TestNetwork".
    /// </summary>
    public static string DescribeOrderOptions(this OrderOptions d, bool s)
    {
        if (d is null)
        {
            throw new ArgumentNullException(nameof(d));
        }

        var sb = new StringBuilder(s ? "Test Net\n" : "All\n").Append("enabled order types: ");
        AppendInfoAboutOrders(sb, d);

        return sb.ToString();
    }

    #endregion

    #region Layout methods

    /// <summary>
    /// Overwrites Name on the caller's InterviewData before tracing, so the caller sees the changed
    /// name. The receiver d is unused in these object extensions, which is why IDE0060 is disabled
    /// above.
    /// </summary>
    public static void TraceInterview(this object d, InterviewData s)
    {
        s.Name = "Third-interview";
        _statisticsTrace.TraceInterview(s);
    }

    public static void TraceRating(this object d, PlatformRateData s)
    {
        _statisticsTrace.TraceRating(s);
    }

    public static void TraceSuggestNewFunction(this object d, SuggestNewFunctionData s)
    {
        _statisticsTrace.TraceSuggestNewFunction(s);
    }

    public static void TracePlatformMessage(this object d, string s)
    {
        _statisticsTrace.TracePlatformAction(UserActionTypes.Update, s, null);
    }

    /// <summary>
    /// Writes a "Started" log line with the session id, then traces a Start action that uses the
    /// session id as its action text.
    /// </summary>
    public static void LogAndTraceInfo(this object d, string s)
    {
        LoggerHelper.LogInfo("TracePlatformStart", $"Started;SessionId = {s}");
        _statisticsTrace.TracePlatformAction(UserActionTypes.Start, s, null);
    }

    /// <summary>
    /// Sends a Default action with the text "Is Finishing"; the application instance is not read.
    /// </summary>
    public static void TracePlatformStart(this PlatformApplication d)
    {
        _statisticsTrace.TracePlatformAction(UserActionTypes.Default, "Is Finishing", null);
    }

    /// <summary>
    /// The callback adds the chart and SmartDOM renderer types from these settings.
    /// </summary>
    public static void TracePlatformSettings(this PlatformSettings d)
    {
        _statisticsTrace.TracePlatformAction(UserActionTypes.Change, "Platform settings", data => data.TraceRenderingSettings(d));
    }

    /// <summary>
    /// The settings name goes into Description alongside the renderer types.
    /// </summary>
    public static void TracePlatformSettingsName(this PlatformSettings d, string s)
    {
        _statisticsTrace.TracePlatformAction(UserActionTypes.Default, "Platform settings name", data =>
        {
            data.Description = s;
            data.TraceRenderingSettings(d);
        });
    }

    /// <summary>
    /// Records the same span in four units; for example 90 seconds gives 90000 ms, 90 s, 1.5 min
    /// and 0.025 h.
    /// </summary>
    public static void TracePlatformDuration(this PlatformSettings d, TimeSpan s)
    {
        _statisticsTrace.TracePlatformAction(UserActionTypes.Close, "Platform settings duration", data =>
        {
            data.DurationInMilliseconds = s.TotalMilliseconds;
            data.DurationInSeconds = s.TotalSeconds;
            data.DurationInMinutes = s.TotalMinutes;
            data.DurationInHours = s.TotalHours;
            data.TraceRenderingSettings(d);
        });
    }

    /// <summary>
    /// s becomes the action text and a the description, always as a Change.
    /// </summary>
    public static void TraceAction(this MainViewModel d, string s, string a)
    {
        _statisticsTrace.TracePlatformAction(UserActionTypes.Change, s, data =>
        {
            data.Description = a;
        });
    }

    /// <summary>
    /// true maps to Show and false to Hide, with a as the action text.
    /// </summary>
    public static void TracePlatformToggle(this MainViewModel d, bool s, string a)
    {
        _statisticsTrace.TracePlatformAction(s ? UserActionTypes.Show : UserActionTypes.Hide, a, null);
    }


    #endregion

    #region Connections methods

    /// <summary>
    /// Takes the type and demo flag from the single settings item a, which must not be null; the
    /// collection d is not read.
    /// </summary>
    public static void TraceAction(this IConnectorSettingsCollection d, string s, IConnectorSettings a,
        string b)
    {
        _statisticsTrace.TraceConnectorAction(UserActionTypes.Change, s, a.Type, a.IsDemo, b);
    }

    #endregion

    #region Panel methods

    /// <summary>
    /// Null exceptions are ignored. The sink is read once into a local and called
    /// null-conditionally, so this is a no-op before SetTrace.
    /// </summary>
    public static void TraceException(this object d, string s, Exception a)
    {
        if (a is null)
        {
            return;
        }

        var instance = _statisticsTrace;
        instance?.TraceRender(new RenderData { Message = a.Message, StackTrace = a.StackTrace, Exception = a.ToString(), Source = s });
    }

    /// <summary>
    /// Each exception becomes its own render record; null elements are dropped by TraceException.
    /// </summary>
    public static void TraceExceptions(this object d, string s, IEnumerable<Exception> a)
    {
        if (a is null)
        {
            return;
        }

        foreach (var e in a)
        {
            d.TraceException(s, e);
        }
    }

    #endregion

    #region Statistics methods

    public static void TraceChartStatistics(this DataUpdater d)
    {
        d.TraceChildrenInstrumentAction<IndicatorDescriptor>(UserActionSources.Indicators);
    }

    public static void TraceTapeStatistics(this ContractWatcher d)
    {
        d.TraceChildrenInstrumentAction<StrategyDescriptor>(UserActionSources.Strategies);
    }

    /// <summary>
    /// Writes one "Open settings window" record whose description is "True" if any item is custom
    /// and "False" otherwise, including when the list is empty.
    /// </summary>
    private static void TraceChildrenInstrumentAction<TTypeInfo>(
        this IItemSource<TTypeInfo> d, UserActionSources s)
        where TTypeInfo : IDescribedItem
    {
        var trace = _statisticsTrace;
        var data = new UserActionData
        {
            Source = s,
            ActionType = UserActionTypes.Open,
            Action = "Open settings window"
        };
        data.Description = d.GetItems().Any(c => c.IsCustom).ToString();
        trace.Write(SystemStatisticTypes.UserAction, data);
    }

    #endregion

    #region Workspace methods

    /// <summary>
    /// Builds one WorkspaceData snapshot from saved settings. Most counts cover only panels not
    /// skipped on load; for example 3 panels with 1 skipped give 2 opened windows and a skip count
    /// of 1.
    /// </summary>
    public static void TraceWorkspace(this WorkspaceSettings d)
    {
        if (d is null)
        {
            throw new ArgumentNullException(nameof(d));
        }

        // The first active layout is used; if none is active a new LayoutSettings stands in, and
        // its Id and Name feed the in-layout counts and the layout name.
        var activeLayout = d.Layouts.FirstOrDefault(v => v.IsActive) ?? new LayoutSettings();
        var singlePanels = d.SinglePanels;
        // Only panels restored at load are counted here; SkipLoadPanelsCount is taken from all
        // panels.
        var openedPanels = d.Panels.Where(v => !v.SkipOnLoad).ToArray();
        // The null-forgiving operator only silences the compiler; an unset sink still throws here.
        _statisticsTrace!.TraceWorkspaceStatistics(new WorkspaceData
        {
            OpenedWindowsCount = openedPanels.Length,
            OpenedWindowsInActiveLayoutCount = openedPanels.Count(s => s.LayoutId == activeLayout.Id),
            LayoutsCount = d.Layouts.Count,
            ActiveLayoutName = activeLayout.Name,
            UseContractsCount = openedPanels.Select(v => v.Parameter)
                .OfType<IContractSettings>().Select(i => InstrumentExtensions2.GetContractIdentifier(i)).Distinct().Count(),
            ChartsCount = ResourceHelpers.CountSettingsOfType<ChartSettings>(openedPanels, null),
            ChartsInActiveLayoutCount = ResourceHelpers.CountSettingsOfType<ChartSettings>(openedPanels, s => s.LayoutId == activeLayout.Id),
            SmartDOMsCount = ResourceHelpers.CountSettingsOfType<SmartDOMSettings>(openedPanels, null),
            SmartDOMsInActiveLayoutCount = ResourceHelpers.CountSettingsOfType<SmartDOMSettings>(openedPanels, s => s.LayoutId == activeLayout.Id),
            AllPricesCount = ResourceHelpers.CountSettingsOfType<AllPricesSettings>(openedPanels, null),
            AllPricesInActiveLayout = ResourceHelpers.CountSettingsOfType<AllPricesSettings>(openedPanels, s => s.LayoutId == activeLayout.Id),
            SmartTapesCount = ResourceHelpers.CountSettingsOfType<SmartTapeSettings>(openedPanels, null),
            BidAskTapesCount = ResourceHelpers.CountSettingsOfType<BidAskTapeSettings>(openedPanels, null),
            SmartTapesInActiveLayoutCount = ResourceHelpers.CountSettingsOfType<SmartTapeSettings>(openedPanels, s => s.LayoutId == activeLayout.Id),
            BidAskTapesInActiveLayout = ResourceHelpers.CountSettingsOfType<BidAskTapeSettings>(openedPanels, s => s.LayoutId == activeLayout.Id),
            SkipLoadPanelsCount = d.Panels.Count(c => c.SkipOnLoad),
            LayoutsShown = ResourceHelpers.HasPanelSettings<LayoutsListViewModel>(singlePanels),
            LogsShown = ResourceHelpers.HasPanelSettings<LogsViewModel>(singlePanels),
            PortfoliosShown = ResourceHelpers.HasPanelSettings<PortfolioGroupsViewModel>(singlePanels),
            OrdersShown = ResourceHelpers.HasPanelSettings<OrdersListViewModel>(singlePanels),
            PositionsShown = ResourceHelpers.HasPanelSettings<PositionsListViewModel>(singlePanels),
            StatisticsShown = ResourceHelpers.HasPanelSettings<StatisticsViewModel>(singlePanels),
            StrategiesShown = ResourceHelpers.HasPanelSettings<StrategiesListViewModel>(singlePanels),
            TradesShown = ResourceHelpers.HasPanelSettings<MyTradesViewModel>(singlePanels),
            InstrumentCount = openedPanels.Select(v => v.Parameter)
                .OfType<IContractSettings>().Select(i => InstrumentExtensions2.GetContractIdentifier(i)).Distinct().Count(),
            HasLinkedWindows = openedPanels.Select(c => c.Parameter)
                .OfType<ILinkedChartTapeSettings>().Any(c => !c.ParentChartId.IsNullOrWhiteSpace())
        });
    }

    #endregion

    #region Indicators

    /// <summary>
    /// A null provider, or a provider without instrument info, records the indicator with a null
    /// instrument; a null indicator throws.
    /// </summary>
    public static void TraceIndicator(this Indicator d, IIndicatorDataProvider s)
    {
        if (d is null)
        {
            throw new ArgumentNullException(nameof(d));
        }

        var data = new IndicatorData
        {
            Name = d.Name,
            Instrument = s?.InstrumentInfo?.Instrument
        };

        _statisticsTrace.TraceIndicator(data);
    }

    #endregion

    #region Amplitude

    /// <summary>
    /// Appends information about the order options <paramref name="s" /> to <paramref name="d" />.
    /// </summary>
    private static void AppendInfoAboutOrders(StringBuilder d, OrderOptions s)
    {
        // TestNetwork is appended directly after the order value with no separator.
        d.AppendFormat("OrderTypeOptions.{0}", s.Order);

        if (s.TestNet)
        {
            d.Append("TestNetwork");
        }
    }

    /// <summary>
    /// When Rendering is null both renderer fields are set to null rather than left unchanged.
    /// </summary>
    private static void TraceRenderingSettings(this UserActionData d, PlatformSettings s)
    {
        d.ChartRendererType = s.Rendering?.ChartRendererType.ToString();
        d.SmartDOMRendererType = s.Rendering?.SmartDomRendererType.ToString();
    }

    #endregion
}
