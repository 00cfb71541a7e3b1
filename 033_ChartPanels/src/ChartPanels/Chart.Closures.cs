/*
 * Holds helper types for the chart control. A portfolio refresher keeps the chart view model's
 * account list and its selection in step with the data feed. A template applier copies a chart
 * template into the scale controls and view-model settings. A startup routine reruns the panel
 * refresh on a worker task when a template is active. An enumerable yields a fixed set of ten
 * toolbar and menu controls, a static holder gathers small predicates and selectors over
 * portfolios, indicator descriptors and drawing objects, and a small invoker forwards a stored
 * callback to the chart's RunOnGui.
 */
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using OBVENO.Indicators.Technical;
using SyveFen.Chartingg;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.DrawingObjects;
using BRARIVIA.Platform.Settings.Charting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Logging;

namespace ChartPanels;

internal sealed partial class Chart:
  System.Windows.Controls.UserControl
  ,
  IChartView
  ,
    SyveFen.Chartingg.IChart
  ,
  Utils.Common.Logging.ILoggerSource
  ,
  System.ComponentModel.INotifyPropertyChanged
  ,
  System.Windows.Markup.IComponentConnector
{
  private sealed partial class PortfolioFilter
  {
    /// <summary>
    /// Reconciles PortfoliosSource with the accounts the feed reports now: existing view models are
    /// kept, new accounts are added and stale ones are dropped, then a selection is picked.
    /// Owner.tooltipText carries a remembered account id across calls. It is set from the current
    /// selection, cleared once a listed account with that id is found, and that account becomes the
    /// selection. Any exception is logged against the chart view model, and the collection stays as
    /// far as it got.
    /// </summary>
    internal void RefreshPortfolios()
    {
      global::System.Collections.Generic.List<OBVENO.DataFeedsCore.Portfolio> list;
      global::OBVENO.DataFeedsCore.Portfolio portfolioToSelect;
      bool ignoreRememberedAccount;
      try
      {
        // With no instrument-specific filter (HasMarketFeed() true or no instrument), every account of the
        // data feed is listed; otherwise only accounts the feed returns for the chart instrument.
        if (Owner.Core.Engine.HasMarketFeed() || Owner.Core.Engine.Instrument == null)
        {
          list = global::System.Linq.Enumerable.ToList(((OBVENO.DataFeedsCore.IDataFeedConnector)Owner.dataSource).Portfolios);
        }
        else
        {
          list = global::System.Linq.Enumerable.ToList(Owner.dataSource.GetPortfolios2(Owner.Core.Engine.Instrument));
        }
        portfolioToSelect = null;
        bool onlyReplayAccount;
        // The replay check applies only to a one-account list; with two or more accounts, or none,
        // onlyReplayAccount is false.
        if (list.Count == 1)
        {
          // The MatchesPortfolio delegate is created on first use and kept in PortfolioFilter2, so
          // later refreshes reuse it.
          Func<OBVENO.DataFeedsCore.Portfolio, bool> replayFilter = PortfolioFilter2;
          if (replayFilter == null)
          {
            replayFilter = (PortfolioFilter2 = MatchesPortfolio);
          }
          // With a single element, All is true exactly when that account's connector is an
          // IReplayDataConnector.
          onlyReplayAccount = global::System.Linq.Enumerable.All(list, replayFilter);
        }
        else
        {
          onlyReplayAccount = false;
        }
        // ignoreRememberedAccount is true when the only listed account belongs to a replay
        // connector, or when replay is connected; in that case the remembered account id is
        // neither stored nor used to pick a selection.
        ignoreRememberedAccount = onlyReplayAccount || Owner.chartViewModel.ReplayStateListener.IsConnected;
        OBVENO.DataFeedsCore.Portfolio selectedPortfolio = Owner.chartViewModel.SelectedPortfolio;
        // Remembers the current selection's account id so it can be reselected after the rebuild;
        // when KeepAccountId is set, an id remembered earlier is kept instead.
        if (selectedPortfolio != null && !KeepAccountId && !ignoreRememberedAccount)
        {
          Owner.tooltipText = selectedPortfolio.AccountID;
        }
        ObservableCollection<PortfolioViewModel> portfoliosSource = Owner.chartViewModel.PortfoliosSource;
        // hashSet starts as every account now shown, and each listed account is removed from it,
        // so afterwards it holds exactly the accounts no longer reported. For example, with {A,B}
        // shown and {B,C} listed, B is removed, C is added and A is left for removal.
        HashSet<OBVENO.DataFeedsCore.Portfolio> hashSet = global::System.Linq.Enumerable.Select(portfoliosSource, (PortfolioViewModel d) => d.Model).ToSet();
        foreach (global::OBVENO.DataFeedsCore.Portfolio listedPortfolio in list)
        {
          // A match clears the remembered id, so only the first listed account with that id is
          // chosen and later ones no longer match.
          if (listedPortfolio.AccountID == Owner.tooltipText && !ignoreRememberedAccount)
          {
            Owner.tooltipText = string.Empty;
            portfolioToSelect = listedPortfolio;
          }
          if (!hashSet.Remove(listedPortfolio))
          {
            portfoliosSource.Add(new PortfolioViewModel(listedPortfolio));
          }
        }
        foreach (global::OBVENO.DataFeedsCore.Portfolio portfolioToRemove in hashSet)
        {
          // If the remembered id belongs to an account that is going away, the selection is
          // cleared before its view model is removed.
          if (Owner.tooltipText == portfolioToRemove.AccountID)
          {
            Owner.chartViewModel.SelectedPortfolio = null;
          }
          // RemoveWhere drops every view model that wraps this account, duplicates included.
          portfoliosSource.RemoveWhere((PortfolioViewModel d) => d.Model == portfolioToRemove);
        }
        if (portfolioToSelect != null)
        {
          Owner.chartViewModel.SelectedPortfolio = portfolioToSelect;
        }
        // Fall back to the first listed account only when nothing is remembered or
        // ignoreRememberedAccount is set; a remembered id that is still pending leaves the
        // selection empty. An empty list gives null.
        if (Owner.chartViewModel.SelectedPortfolio == null && (global::System.String.IsNullOrWhiteSpace(Owner.tooltipText) || ignoreRememberedAccount))
        {
          // FirstOrDefault reads the rebuilt collection, where kept view models hold their old
          // positions and new ones are appended at the end, so the fallback may be an older entry
          // rather than list[0].
          Owner.chartViewModel.SelectedPortfolio = portfoliosSource.FirstOrDefault()?.Model;
        }
      }
      catch (Exception ex)
      {
        LoggerHelper.LogError(Owner.chartViewModel, string.Empty, ex, true);
      }
    }

    /// <summary>
    /// Serves as the predicate for the one-account replay check; it is true when the data source
    /// maps the account to a replay connector.
    /// </summary>
    internal bool MatchesPortfolio(OBVENO.DataFeedsCore.Portfolio d)
    {
      return Owner.dataSource.GetConnectorForPortfolio(d) is IReplayDataConnector;
    }
  }

  /// <summary>
  /// Pairs a chart with the template to apply; both fields must be set before ApplyTemplate runs.
  /// </summary>
  private sealed class ChartTemplateApplier
  {
    public Chart Owner;

    public BRARIVIA.Platform.Settings.Charting.ChartTemplate Template;

    /// <summary>
    /// Pushes template values into the scale controls and the view model, then replays the current
    /// bars type through OnBarsTypeChanged. A throw at any step skips the steps after it and does
    /// not reach the caller.
    /// </summary>
    internal void ApplyTemplate()
    {
      try
      {
        Owner.GetSpinEdit().Value = (decimal)Template.ChartScale;
        Owner.checkBox02.IsChecked = Template.ScaleByLowerValue;
        CheckBox checkBox = Owner.checkBox01;
        bool? useAutoScale = Template.UseAutoScale;
        // An explicit UseAutoScale wins. When it is null, auto scale is on only when the scale is
        // exactly 1: for example, null with ChartScale 1 checks the box, and null with ChartScale
        // 2 clears it.
        checkBox.IsChecked = useAutoScale ?? Template.ChartScale == 1;
        Owner.label01.DataContext = Owner.Core.Parameters;
        Owner.chartViewModel.HistogramInterval = Template.histogramInterval;
        // Runs last, after the scale, the label context and the histogram interval are in place,
        // passing the bars type already stored in Core.Parameters.
        Owner.OnBarsTypeChanged(Owner.Core.Parameters.BarsType);
      }
      catch
      {
      }
    }
  }

  /// <summary>
  /// Returns a task that, when activeTemplate is set, runs RefreshPanels on the thread pool, awaits
  /// it and then clears hasTemplate. With no active template, hasTemplate is cleared at once and
  /// the task completes synchronously. Exceptions, including any from RefreshPanels, fault the
  /// returned task and leave hasTemplate unchanged.
  /// </summary>
  private Task StartAsync()
  {
    AsyncInitStateMachine stateMachine = default(AsyncInitStateMachine);
    stateMachine.Builder = AsyncTaskMethodBuilder.Create();
    stateMachine.Owner = this;
    stateMachine.State = -1;
    stateMachine.Builder.Start(ref stateMachine);
    return stateMachine.Builder.Task;
  }

  /// <summary>
  /// State is -1 before the first step or while running, 0 while it waits on the RefreshPanels
  /// task, and -2 once finished.
  /// </summary>
  [StructLayout(LayoutKind.Auto)]
  private struct AsyncInitStateMachine : IAsyncStateMachine
  {
    public int State;
    public AsyncTaskMethodBuilder Builder;

    public Chart Owner;

    private TaskAwaiter Awaiter;

    /// <summary>
    /// Called once to start and again when the awaited task completes. State 0 resumes by taking
    /// the stored awaiter's result, which rethrows any failure from RefreshPanels into the catch
    /// below.
    /// </summary>
    void IAsyncStateMachine.MoveNext()
    {
      Chart owner = Owner;
      try
      {
        TaskAwaiter taskAwaiter;
        if (State != 0)
        {
          if (owner.activeTemplate != null)
          {
            taskAwaiter = Task.Run(new Action(owner.RefreshPanels)).GetAwaiter();
            // If the task has already finished, execution continues inline without suspending.
            if (!taskAwaiter.IsCompleted)
            {
              State = 0;
              Awaiter = taskAwaiter;
              // Registers this method to resume when the task completes and returns at once;
              // Awaiter holds the pending awaiter until then.
              Builder.AwaitUnsafeOnCompleted(ref taskAwaiter, ref this);
              return;
            }
            taskAwaiter.GetResult();
          }
        }
        else
        {
          taskAwaiter = Awaiter;
          Awaiter = default(TaskAwaiter);
          State = -1;
          taskAwaiter.GetResult();
        }
        owner.hasTemplate = false;
      }
      catch (Exception exception)
      {
        State = -2;
        Builder.SetException(exception);
        return;
      }
      State = -2;
      Builder.SetResult();
    }

    [DebuggerHidden]
    void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
    {
      Builder.SetStateMachine(stateMachine);
    }
  }

  /// <summary>
  /// Enumerates a fixed sequence of the owner's toolbar and menu controls, one per MoveNext.
  /// </summary>
  private sealed class ChartSeriesEnumerator :
    IEnumerable<object>,
    IEnumerable,
    IEnumerator<object>,
    IEnumerator,
    IDisposable
  {
    /// <summary>
    /// 0 before the first item, 1 to 10 after each item, -1 during a step or after the end;
    /// GetEnumerator treats -2 as an instance that may be handed out directly.
    /// </summary>
    private int state;

    private object current;

    /// <summary>
    /// Thread that created the instance; GetEnumerator reuses this object only when called on that
    /// same thread.
    /// </summary>
    private int initialThreadId;

    public Chart Owner;

    [DebuggerHidden]
    public ChartSeriesEnumerator(int initialState)
    {
      state = initialState;
      initialThreadId = Environment.CurrentManagedThreadId;
    }

    [DebuggerHidden]
    void IDisposable.Dispose()
    {
    }

    /// <summary>
    /// Yields ten controls in fixed order, from toolbarButton01 to checkItem04. It returns false at
    /// state 10 and for any state outside 0 to 9.
    /// </summary>
    bool IEnumerator.MoveNext()
    {
      switch (state)
      {
        case 0:
          state = -1;
          current = Owner.toolbarButton01;
          state = 1;
          return true;
        case 1:
          state = -1;
          current = Owner.splitButton04;
          state = 2;
          return true;
        case 2:
          state = -1;
          current = Owner.chartToolbarHost;
          state = 3;
          return true;
        case 3:
          state = -1;
          current = Owner.splitButton01;
          state = 4;
          return true;
        case 4:
          state = -1;
          current = Owner.splitButton02;
          state = 5;
          return true;
        case 5:
          state = -1;
          current = Owner.checkItem03;
          state = 6;
          return true;
        case 6:
          state = -1;
          current = Owner.toolbarButton50;
          state = 7;
          return true;
        case 7:
          state = -1;
          current = Owner.subMenu01;
          state = 8;
          return true;
        case 8:
          state = -1;
          current = Owner.subMenu05;
          state = 9;
          return true;
        case 9:
          state = -1;
          current = Owner.checkItem04;
          state = 10;
          return true;
        case 10:
          state = -1;
          break;
      }
      return false;
    }

    object IEnumerator<object>.Current
    {
      [DebuggerHidden]
      get
      {
        return current;
      }
    }

    [DebuggerHidden]
    void IEnumerator.Reset()
    {
      // An enumeration cannot restart; a new pass needs a fresh GetEnumerator call.
      throw new NotSupportedException();
    }

    object IEnumerator.Current
    {
      [DebuggerHidden]
      get
      {
        return current;
      }
    }

    [DebuggerHidden]
    IEnumerator<object> IEnumerable<object>.GetEnumerator()
    {
      ChartSeriesEnumerator enumerator;
      // Hands out this same object only while its state is -2 and the caller is on the creating
      // thread. Any other call gets a new enumerator at state 0 with the same Owner, so separate
      // loops do not share a position.
      if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
      {
        state = 0;
        enumerator = this;
      }
      else
      {
        enumerator = new ChartSeriesEnumerator(0);
        enumerator.Owner = Owner;
      }
      return enumerator;
    }

    [DebuggerHidden]
    IEnumerator IEnumerable.GetEnumerator()
    {
      return ((IEnumerable<object>)this).GetEnumerator();
    }
  }

  /// <summary>
  /// One shared Instance whose methods have the delegate types of the static fields below; nothing
  /// in this class assigns those fields.
  /// </summary>
  [Serializable]
  private sealed class ChartDelegateCache
  {
    public static readonly ChartDelegateCache Instance = new ChartDelegateCache();

    public static Func<PortfolioViewModel, OBVENO.DataFeedsCore.Portfolio> PortfolioSelector;

    public static Action EmptyAction;

    public static Func<BRARIVIA.Platform.Settings.Charting.ChartSettings> ChartSettingsFactory;

    public static Func<IndicatorDescriptor, Type> IndicatorTypeSelector;

    public static Func<OBVENO.Indicators.Indicator, bool> IndicatorNotNull;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter01;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter02;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter03;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter04;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter05;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter06;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter07;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter08;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter09;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter10;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter11;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter12;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter13;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter14;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter15;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter16;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter17;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter18;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter19;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter20;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter21;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter22;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter23;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter24;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter25;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter26;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter27;

    public static Func<IndicatorDescriptor, bool> CachedTypeFilter28;

    public static Action<ICustomMessageBoxConfig> CachedMessageBoxAction;

    public static Func<DrawingObject, bool> CachedDrawingObjectFilter;

    internal OBVENO.DataFeedsCore.Portfolio SelectPortfolio(PortfolioViewModel d)
    {
      return d.Model;
    }

    internal void NoOp()
    {
    }

    internal Type SelectIndicatorType(IndicatorDescriptor d)
    {
      return d.Type;
    }

    internal bool IsIndicatorSet(OBVENO.Indicators.Indicator d)
    {
      return d != null;
    }

    /// <summary>
    /// Compares exact types, so a subclass of SpreadVolume does not match; IsSpreadVolumeIndicator
    /// gives the same result.
    /// </summary>
    internal bool IsSpreadVolume(IndicatorDescriptor d)
    {
      return d.Type == typeof(SpreadVolume);
    }

    internal bool IsExternalCharts(IndicatorDescriptor d)
    {
      return d.Type == typeof(ExternalCharts);
    }

    internal bool IsClusterSearch(IndicatorDescriptor d)
    {
      return d.Type == typeof(ClusterSearch);
    }

    internal bool IsSessionColor(IndicatorDescriptor d)
    {
      return d.Type == typeof(SessionColor);
    }

    internal bool IsBarTimer(IndicatorDescriptor d)
    {
      return d.Type == typeof(BarTimer);
    }

    internal bool IsSpreadVolumeIndicator(IndicatorDescriptor d)
    {
      return d.Type == typeof(SpreadVolume);
    }

    internal bool IsCalbeVan(IndicatorDescriptor d)
    {
      return d.Type == typeof(CalbeVan);
    }

    internal bool IsHRanges(IndicatorDescriptor d)
    {
      return d.Type == typeof(HRanges);
    }

    internal bool IsDailyChange(IndicatorDescriptor d)
    {
      return d.Type == typeof(DailyChange);
    }

    internal bool IsCumulativeDelta(IndicatorDescriptor d)
    {
      return d.Type == typeof(CumulativeDelta);
    }

    internal bool IsSpeedOfTape(IndicatorDescriptor d)
    {
      return d.Type == typeof(SpeedOfTape);
    }

    internal bool IsOIAnalyzer(IndicatorDescriptor d)
    {
      return d.Type == typeof(OIAnalyzer);
    }

    internal bool IsBigTrades(IndicatorDescriptor d)
    {
      return d.Type == typeof(BigTrades);
    }

    /// <summary>
    /// Exact match against DOM only; DomPower is tested separately.
    /// </summary>
    internal bool IsDom(IndicatorDescriptor d)
    {
      return d.Type == typeof(DOM);
    }

    internal bool IsMaxLevels(IndicatorDescriptor d)
    {
      return d.Type == typeof(MaxLevels);
    }

    internal bool IsDynamicLevels(IndicatorDescriptor d)
    {
      return d.Type == typeof(DynamicLevels);
    }

    internal bool IsDailyHighLow(IndicatorDescriptor d)
    {
      return d.Type == typeof(DailyHighLow);
    }

    internal bool IsTapePattern(IndicatorDescriptor d)
    {
      return d.Type == typeof(TapePattern);
    }

    internal bool IsRTIndicator(IndicatorDescriptor d)
    {
      return d.Type == typeof(RTIndicator);
    }

    internal bool IsVwap(IndicatorDescriptor d)
    {
      return d.Type == typeof(VWAP);
    }

    internal bool IsDelta(IndicatorDescriptor d)
    {
      return d.Type == typeof(Delta);
    }

    internal bool IsMarketPower(IndicatorDescriptor d)
    {
      return d.Type == typeof(MarketPower);
    }

    internal bool IsMultiMarketPower(IndicatorDescriptor d)
    {
      return d.Type == typeof(MultiMarketPower);
    }

    internal bool IsDomPower(IndicatorDescriptor d)
    {
      return d.Type == typeof(DomPower);
    }

    /// <summary>
    /// Gives the same result as IsVolumeIndicator.
    /// </summary>
    internal bool IsVolume(IndicatorDescriptor d)
    {
      return d.Type == typeof(Volume);
    }

    internal bool IsVolumeIndicator(IndicatorDescriptor d)
    {
      return d.Type == typeof(Volume);
    }

    internal bool IsBidAsk(IndicatorDescriptor d)
    {
      return d.Type == typeof(BidAsk);
    }

    internal bool IsClusterStatistic(IndicatorDescriptor d)
    {
      return d.Type == typeof(ClusterStatistic);
    }

    /// <summary>
    /// Fills a message box config with the server-unavailable message and caption, a single OK
    /// button and the Hand icon; it has the type of CachedMessageBoxAction.
    /// </summary>
    internal void ShowServerUnavailableMessage(ICustomMessageBoxConfig d)
    {
      d.Message(Strings.ServerisunvailablePleasetrylater).Caption(Strings.Serverisunvailable).Buttons(MessageBoxButton.OK)
        .Icon(MessageBoxImage.Hand);
    }

    /// <summary>
    /// As a filter it keeps only drawing objects that are not under the cursor.
    /// </summary>
    internal bool IsNotUnderCursor(DrawingObject d)
    {
      return !d.IsUnderCursor;
    }
  }

  /// <summary>
  /// Binds a callback to a chart so it can be passed on as a parameterless method.
  /// </summary>
  private sealed class ActionInvoker
  {
    public Action Callback;

    public Chart Owner;

    /// <summary>
    /// Hands Callback to Owner.RunOnGui rather than calling it directly.
    /// </summary>
    internal void Invoke2()
    {
      Owner.RunOnGui(Callback);
    }
  }
}
