/*
 * Loads and reloads the chart: it switches instruments, applies time frames and rebuilds the chart
 * from a template. OnInstrumentChanged and ApplyTimeFrame both lead to ReloadChart. ReloadChart
 * clears the candles and drawing objects, settles the active template, then gets data from one of
 * three sources: the live market feed, a candles request through inputHandler, or a big-trades
 * query tied to historyReceiver's ID. Core.Engine and Core.Parameters are the shared state these
 * methods read and change. Most public entry points log exceptions rather than throw them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Markup;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using SyveFen.Chartingg;
using DevExpress.Mvvm;
using DevExpress.Xpf.Bars;
using BRARIVIA.Controls.Chart;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.Views;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Charting;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Serialization;

namespace ChartPanels;

internal sealed partial class Chart : UserControl, IChartView, IChart, ILoggerSource, INotifyPropertyChanged, IComponentConnector
{
  /// <summary>
  /// Uses SaveLayout to write the layout into a stream and stores the result as a string in the
  /// template's LayoutString.
  /// </summary>
  private void SerializeLayout(ChartTemplate template)
  {
    ChartTemplate target = template;
    target.LayoutString = DevExpress.Mvvm.Native.SerializationHelper.SerializeToString((Action<Stream>) SaveLayout);
  }

  /// <summary>
  /// Reads the named ChartSettings from a templates subgroup of settingsGroup and returns its
  /// Template. The factory supplies settings with an empty ChartTemplate when nothing is stored.
  /// Any exception is logged and replaced by a new ChartTemplate, so callers get a template instead
  /// of an exception.
  /// </summary>
  public ChartTemplate LoadTemplate(string name)
  {
    ChartTemplate template;
    try
    {
      template = settingsGroup.GetTemplatesSubGroup(EmbeddedStringLoader.Lookup(1805348428), EmbeddedStringLoader.Lookup(1805349878)).Load<ChartSettings>(name, () => new ChartSettings { Template = new ChartTemplate() }, (DeserializeErrorEventHandler) null, (PrepareDataEventHandler) null).Template;
    }
    catch (Exception ex)
    {
      LoggerHelper.LogError((ILoggerSource) chartViewModel, EmbeddedStringLoader.Lookup(1805347929), ex, true);
      template = new ChartTemplate();
    }
    return template;
  }

  /// <summary>
  /// Unsubscribes the engine, then detaches the two handlers that OnInstrumentChanged attached.
  /// Delegates over the same target and method compare equal, so the new delegate instances remove
  /// the ones that were added. Returns early with no instrument, and errors are logged.
  /// </summary>
  public void UnsubscribeInstrument()
  {
    try
    {
      Core.Engine.UnsubscribeInstrument();
      if (Core.Engine.Instrument == null)
        return;
      Core.Engine.Instrument.Dom.BestBidAskUpdate -= new Action<OBVENOMarketDepthEventArgs>(MarkDomChanged);
      Core.Engine.Instrument.RemoveSecurityResultHandler(new Action<InstrumentFeed, Security, IDataFeedConnector>(HandleSecurityChanged));
    }
    catch (Exception ex)
    {
      LoggerHelper.LogError((ILoggerSource) chartViewModel, EmbeddedStringLoader.Lookup(1805348428), ex, true);
    }
  }

  public void ReloadData()
  {
    // If the account lacks the instrument feature, only a warning is logged and nothing reloads.
    if (!AccountInfoExtensions.HasInstrumentFeature(accountInfoProvider, chartViewModel.Contract))
    {
      LoggerHelper.LogWarn((ILoggerSource) this, EmbeddedStringLoader.Lookup(1805377302));
    }
    else
    {
      // Without a live market feed, data comes from a candles request. The cache entry for an
      // equal request is cleared first so the reload does not reuse it.
      if (!Core.Engine.HasMarketFeed())
        inputHandler.ClearRequestCache((MarketDataRequest) CreateCandlesRequest());
      ReloadChart(true, (ChartTemplate) null);
    }
  }

  public void OnInstrumentChanged(InstrumentFeed instrument, bool isFrozen)
  {
    try
    {
      // For the same instrument nothing is done, so a repeated notification does not tear down and
      // rebuild the chart.
      if (instrument == Core.Engine.Instrument)
        return;
      chartViewModel.AllowReloadData = AccountInfoExtensions.HasInstrumentFeature(accountInfoProvider, chartViewModel.Contract);
      StopStrategies(Strings.ChartStrategyStoppedOnInstrumentChanged);
      // Strategies stop and the old handlers are detached while Core.Engine.Instrument still
      // refers to the old instrument. It is replaced only below.
      UnsubscribeInstrument();
      // Both history range positions go back to -1, so no range from the previous instrument
      // carries over.
      Core.Engine.historyRange.Secondpos = -1;
      Core.Engine.historyRange.Firspos = -1;
      Core.Engine.Instrument = instrument;
      Core.Parameters.Instrument = (SyveFen.IInstrument) instrument;
      // These are the handlers that UnsubscribeInstrument removes on the next change.
      Core.Engine.Instrument.Dom.BestBidAskUpdate += new Action<OBVENOMarketDepthEventArgs>(MarkDomChanged);
      Core.Engine.Instrument.AddSecurityResultHandler(new Action<InstrumentFeed, Security, IDataFeedConnector>(HandleSecurityChanged));
      Core.Engine.isFrozen = isFrozen;
      // Only an uninitialized instrument is subscribed through inputHandler.
      if (!instrument.IsInitialized())
        inputHandler.SubscribeInstrument(instrument);
      Core.Engine.CreateCandleSeries();
      DisableMenus();
      InitializeCore();
      Core.Engine.isHistorical = false;
      // Inner try: a failure here is logged after the engine has already switched to the new
      // instrument and rebuilt its core.
      try
      {
        LoadSecurity(Core.Engine.Instrument);
        ScheduleRefresh(true);
        Core.tradingContext.RefreshPosition();
      }
      catch (Exception ex)
      {
        LoggerHelper.LogError((ILoggerSource) chartViewModel, EmbeddedStringLoader.Lookup(1805348428), ex, true);
      }
    }
    catch (Exception ex)
    {
      LoggerHelper.LogError((ILoggerSource) chartViewModel, EmbeddedStringLoader.Lookup(1805348428), ex, true);
    }
  }

  /// <summary>
  /// The explicit cast requires the host to implement ISupportServices. The result is null only
  /// when GetChartHost returns null.
  /// </summary>
  public IServiceContainer ServiceContainer => ((ISupportServices) Core.GetChartHost())?.ServiceContainer;

  /// <summary>
  /// Returns false when offline or on any exception. Returns true once the path that supplies data
  /// has been started.
  /// </summary>
  public bool ReloadChart(bool loadDefault, ChartTemplate template)
  {
    bool reloaded;
    try
    {
      Core.DrawNow((SyveFen.Chartingg.ChartControl.ChartChangedArgs) 4);
      // When offline, an error box is shown through the dialog service, and nothing is cleared or
      // requested.
      if (!AccountInfoExtensions.IsOnline(serverConnector))
      {
        IDialogService dialogService = ServiceContainer.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805337803), ServiceSearchMode.PreferLocal);
        dialogService.ShowMessageBox((object) chartViewModel, config => config.Message(Strings.ServerisunvailablePleasetrylater).Caption(Strings.Serverisunvailable).Buttons(MessageBoxButton.OK).Icon(MessageBoxImage.Error));
        return false;
      }
      // Turns the menu off on the GUI thread. ShowContextMenu returns early while it is off.
      RunOnGui(() => chartViewModel.IsMenuEnabled = false);
      // A new history receiver with a fresh ID is made when there is no live feed or isClosed is
      // set. The big-trades branch below relies on it.
      if (!Core.Engine.HasMarketFeed() || isClosed)
      {
        historyReceiver = new SyveFen.Receiver((SyveFen.IInstrument) Core.Engine.Instrument, idGenerator.GetInt());
        historyReceiver.OnIntermediateResult += new Action<DateTime, int>(OnIntermediateResult);
        historyReceiver.OnHistoryBigTrades += new Action<List<BigTrade>, int>(HandleHistoryBigTrades);
      }
      Core.Parameters.IsReceivedHistoryCandles = false;
      // activeTemplate is filled only when null, so a template set earlier survives. After
      // autoscroll it comes from ChartTemplate or a stored named template. Otherwise feed ticks
      // stop, and loadDefault picks GetChartTemplate over the given template.
      if (isAutoScroll)
      {
        isAutoScroll = false;
        if (activeTemplate == null)
          activeTemplate = ChartTemplate ?? LoadTemplate(EmbeddedStringLoader.Lookup(1805282534));
      }
      else
      {
        Core.Engine.StopFeedTicks();
        if (activeTemplate == null)
          activeTemplate = loadDefault ? GetChartTemplate(false, false) : template;
      }
      hasTemplate = true;
      isAutoScroll = false;
      Caption = Core.Engine.UpdateChartLabels(this);
      Core.Engine.Candles.Clear();
      // The cached drawing objects are copied into a list before the engine deletes them all, so
      // the copy outlives the deletion.
      drawingObjects = Core.Engine.DrawingObjects.GetCachedObjects().ToList<BRARIVIA.Platform.DrawingObjects.DrawingObject>();
      Core.Engine.ReleaseResources();
      Core.Engine.DrawingObjects.DeleteAllObjects();
      SetState(Strings.WaitingResponsefromserver);
      // The candle series is recreated after the clear. The branches below then choose where the
      // data comes from.
      Core.Engine.CreateCandleSeries();
      if (Core.Engine.HasMarketFeed())
      {
        // With a live feed no request is sent; ShowDateStatus is registered as the feed's time
        // handler.
        Core.Engine.marketFeed.AddTimeHandler(ShowDateStatus);
        if (isChartVisible)
          isChartVisible = false;
      }
      else if (Core.Parameters.TimeFrame.Period != (SyveFen.ChartPeriod) 10)
      {
        // Any period other than 10 loads through a candles request. currentReceiver gets a new ID
        // before the request is built.
        currentReceiver.UpdateID(idGenerator.GetInt());
        CandlesMarketDataRequest candlesMarketDataRequest = CreateCandlesRequest();
        LoggerHelper.LogInfo((ILoggerSource) this, EmbeddedStringLoader.Lookup(1805282544), new object[1]
        {
          (object) candlesMarketDataRequest.RequestId
        });
        inputHandler.RequestMarketData2((MarketDataRequest) candlesMarketDataRequest);
      }
      else
      {
        // Period 10 carries CumulativeTradesTimeFrame parameters. Big trades between Minimum and
        // Maximum are requested for the window from endDate minus GetDaysToLoad days up to
        // endDate; for example, 5 days gives endDate.AddDays(-5) to endDate. The request is tagged
        // with the historyReceiver.ID created above.
        CumulativeTradesTimeFrame periodParameters = (CumulativeTradesTimeFrame) (object) Core.Parameters.TimeFrame.PeriodParameters;
        DateTime endDate = GetEndDate();
        Core.Engine.Instrument.GetBigTrades(endDate.AddDays((double) -GetDaysToLoad()), endDate, historyReceiver.ID, (Decimal) periodParameters.Minimum, (Decimal) periodParameters.Maximum);
      }
      reloaded = true;
    }
    catch (Exception ex)
    {
      LoggerHelper.LogError((ILoggerSource) chartViewModel, EmbeddedStringLoader.Lookup(1805282507), ex, true);
      return false;
    }
    return reloaded;
  }

  public Size GetRenderSize() => new Size(this.ActualWidth, this.ActualHeight);

  /// <summary>
  /// Runs the grid reset command with barManager as its target.
  /// </summary>
  public void ResetGridSettings() => GridControlCommands.ResetSettings.Execute((object) null, (IInputElement) barManager);

  public void DisableMenus()
  {
  }

  public void CheckVisibility() => Core.DrawNow((SyveFen.Chartingg.ChartControl.ChartChangedArgs) 4);

  public void SetFocus() => RunOnGui(FocusRenderControl);

  /// <summary>
  /// Builds the core and logs any failure instead of throwing it.
  /// </summary>
  public void Init()
  {
    try
    {
      InitializeCore();
    }
    catch (Exception ex)
    {
      LoggerHelper.LogError((ILoggerSource) chartViewModel, EmbeddedStringLoader.Lookup(1805348428), ex, true);
    }
  }

  /// <summary>
  /// Runs on the GUI thread. A maximum that is not positive falls back to 100, so 0 or -5 gives
  /// 100. With reset set, the minimum also goes back to 0.
  /// </summary>
  public void UpdateMaxScroll(int maximum, bool reset) => RunOnGui((Action) (() =>
  {
    chartViewModel.ScrollHistogramMaximum = maximum > 0 ? maximum : 100;
    if (!reset)
      return;
    chartViewModel.ScrollHistogramMinimum = 0;
  }));

  public void ShowContextMenu(int x, int y)
  {
    // The price under the mouse, in ticks, times Step. For example, 4512 ticks with Step 0.25
    // gives 1128.00.
    Decimal price = (Decimal) Core.Parameters.CurrentPriceBelowMouse * (Decimal) Core.Parameters.Step;
    try
    {
      if (!chartViewModel.IsMenuEnabled)
        return;
      // scaledPrice is the reference that the mouse price is compared with. It is 0 when there is
      // no engine.
      int scaledPrice = Core.Engine?.scaledPrice ?? 0;
      PopupMenu contextMenu = chartContextMenu;
      BarButtonItem limitButton = limitOrderButton;
      BarButtonItem stopButton = stopOrderButton;
      ChartTraderViewModel chartTrader = chartViewModel.ChartTrader;
      ChartTrader2 tradingContext = Core.tradingContext;
      // With no trading context, stopMode is null. Null is not equal to StopLimit, so the
      // conditional market flags and the plain stop formats are used.
      SyveFen.ChartTradingSettings.StopOrderMode? stopMode = tradingContext == null ? new SyveFen.ChartTradingSettings.StopOrderMode?() : new SyveFen.ChartTradingSettings.StopOrderMode?(tradingContext.TradingSettings.StopMode);
      object limitOrderFlags = chartTrader.LimitOrderFlags;
      object flags = stopMode == SyveFen.ChartTradingSettings.StopOrderMode.StopLimit ? chartTrader.ConditionalLimitOrderFlags : chartTrader.ConditionalMarketOrderFlags;
      // Above the reference, the limit button sells and the stop button buys; at or below it, they
      // buy limit and sell stop. Each button gets a label, an OrderDraft at the price tagged with
      // its flags, a command and a glyph.
      if (Core.Parameters.CurrentPriceBelowMouse > scaledPrice)
      {
        limitButton.Content = (object) string.Join(EmbeddedStringLoader.Lookup(1805336453), new string[2]
        {
          string.Format(Strings.SellLimitAtFormat, (object) price),
          ChartLinkExtensions.ToDisplayString(limitOrderFlags, true)
        });
        OrderDraft sellLimitParameter = new OrderDraft { Price = price };
        sellLimitParameter.SetTag(limitOrderFlags);
        limitButton.CommandParameter = (object) sellLimitParameter;
        limitButton.Command = chartViewModel.SellLimitCommand;
        limitButton.Glyph = ResourceHelpers.ToImageSource(BRARIVIA.Platform.Properties.Resources.Sell2);
        string format = stopMode == SyveFen.ChartTradingSettings.StopOrderMode.StopLimit ? Strings.BuyStopLimitAtFormat : Strings.BuyStopAtFormat;
        stopButton.Content = (object) string.Join(EmbeddedStringLoader.Lookup(1805336453), new string[2]
        {
          string.Format(format, (object) price),
          ChartLinkExtensions.ToDisplayString(flags, true)
        });
        OrderDraft buyStopParameter = new OrderDraft { Price = price };
        buyStopParameter.SetTag(flags);
        stopButton.CommandParameter = (object) buyStopParameter;
        stopButton.Command = chartViewModel.BuyStopCommand;
        stopButton.Glyph = ResourceHelpers.ToImageSource(BRARIVIA.Platform.Properties.Resources.Buy2);
      }
      else
      {
        limitButton.Content = (object) string.Join(EmbeddedStringLoader.Lookup(1805336453), new string[2]
        {
          string.Format(Strings.BuyLimitAtFormat, (object) price),
          ChartLinkExtensions.ToDisplayString(limitOrderFlags, true)
        });
        OrderDraft buyLimitParameter = new OrderDraft { Price = price };
        buyLimitParameter.SetTag(limitOrderFlags);
        limitButton.CommandParameter = (object) buyLimitParameter;
        limitButton.Command = chartViewModel.BuyLimitCommand;
        limitButton.Glyph = ResourceHelpers.ToImageSource(BRARIVIA.Platform.Properties.Resources.Buy2);
        string format = stopMode == SyveFen.ChartTradingSettings.StopOrderMode.StopLimit ? Strings.SellStopLimitAtFormat : Strings.SellStopAtFormat;
        stopButton.Content = (object) string.Join(EmbeddedStringLoader.Lookup(1805336453), new string[2]
        {
          string.Format(format, (object) price),
          ChartLinkExtensions.ToDisplayString(flags, true)
        });
        OrderDraft sellStopParameter = new OrderDraft { Price = price };
        sellStopParameter.SetTag(flags);
        stopButton.CommandParameter = (object) sellStopParameter;
        stopButton.Command = chartViewModel.SellStopCommand;
        stopButton.Glyph = ResourceHelpers.ToImageSource(BRARIVIA.Platform.Properties.Resources.Sell2);
      }
      // When rendering is hosted in a WindowsFormsHost, the popup opens only once the host has a
      // child. Any other content opens it at once.
      if (renderControl.Content is WindowsFormsHost content)
      {
        if (content.Child != null)
          DialogExtensions2.OpenPopupFor(contextMenu, this);
      }
      else
      {
        DialogExtensions2.OpenPopupFor(contextMenu, this);
      }
    }
    catch (Exception ex)
    {
      LoggerHelper.LogError((ILoggerSource) chartViewModel, EmbeddedStringLoader.Lookup(1805348428), ex, true);
    }
  }

  /// <summary>
  /// Moves right by one page of bars and clamps at the last candle, where the default offset is
  /// restored. For example, with 200 candles, last visible 150 and 60 visible, 210 clamps to 199.
  /// </summary>
  public void ScrollForward()
  {
    Core.Parameters.OffsetX = 0;
    Core.Parameters.LastVisibleBarNumber += Core.Parameters.VisibleBarsCount;
    if (Core.Parameters.LastVisibleBarNumber >= Core.Engine.Candles.Count - 1)
    {
      Core.Parameters.LastVisibleBarNumber = Core.Engine.Candles.Count - 1;
      Core.Parameters.OffsetX = Core.Coordinates.DeafaultOffset;
    }
    UpdateValueScroll(Core.Parameters.LastVisibleBarNumber);
    Core.DrawNow((SyveFen.Chartingg.ChartControl.ChartChangedArgs) 4);
  }

  /// <summary>
  /// Moves left by one page and clamps at bar 0. OffsetX stays 0.
  /// </summary>
  public void ScrollBack()
  {
    Core.Parameters.OffsetX = 0;
    Core.Parameters.LastVisibleBarNumber -= Core.Parameters.VisibleBarsCount;
    if (Core.Parameters.LastVisibleBarNumber < 0)
      Core.Parameters.LastVisibleBarNumber = 0;
    UpdateValueScroll(Core.Parameters.LastVisibleBarNumber);
    Core.DrawNow((SyveFen.Chartingg.ChartControl.ChartChangedArgs) 4);
  }

  public void SetLoadingFlag(bool value) => isLoadingLocked = value;

  public void SetOpenedWindowCount(int count) => CountOpenedWindows = count;

  public void UpdateValueScroll(int position) => RunOnGui((Action) (() => chartViewModel.ScrollHistogramValue = position));

  /// <summary>
  /// Copies the parameters into the selector, stops strategies and stores the parameters as the
  /// chart's time frame.
  /// </summary>
  public void ApplyTimeFrame(TimeFrameParameters parameters)
  {
    GetTimeFrameSelector().AutoDaysCount = !parameters.LoadCustomDaysCount;
    GetTimeFrameSelector().AutoEndTime = !parameters.LoadCustomEndDate;
    GetTimeFrameSelector().CustomDaysCount = parameters.CustomDaysCount;
    GetTimeFrameSelector().CustomSelectedDate = new DateTime?(parameters.CustomEndDate);
    StopStrategies(Strings.ChartStrategyStoppenOnTimeFrameChanged);
    Core.Parameters.TimeFrame = parameters;
    if (parameters.LoadCustomEndDate)
    {
      // The custom end date loses its kind. When the exchange returns a working period for it, the
      // date moves to that period's end and the chart is marked historical.
      DateTime endDate = parameters.CustomEndDate.ToUnspecifiedKind();
      Tuple<DateTime, DateTime> workingDateTime = Core.Engine.Instrument?.Exchange.GetWorkingDateTime(endDate);
      if (workingDateTime != null)
        endDate = workingDateTime.Item2;
      Core.Parameters.TimeFrame.CustomEndDate = endDate;
      Core.Engine.isHistorical = true;
    }
    else
      Core.Engine.isHistorical = false;
    TimeFrameLabel = parameters.GetTimeFrameTitle();
    TraceExtensions.TraceAction(chartViewModel, EmbeddedStringLoader.Lookup(1805282525));
    // The candles are cleared once more only when ReloadChart returns true.
    if (!ReloadChart(true, (ChartTemplate) null))
      return;
    Core.Engine.Candles.Clear();
  }

  /// <summary>
  /// Closes the time frame popup and applies a clone, so later changes to the event's object do not
  /// reach the chart. e.Handled is set even when applying throws.
  /// </summary>
  public void OnTimeFrameChanged(object sender, TimeFrameParametersEventArgs e)
  {
    try
    {
      DisableMenus();
      GetTimeFrameSplitButton().PopupControl?.ClosePopup();
      ApplyTimeFrame(e.Parameters.Clone());
    }
    catch (Exception ex)
    {
      LoggerHelper.LogError((ILoggerSource) chartViewModel, EmbeddedStringLoader.Lookup(1805348428), ex, true);
    }
    e.Handled = true;
  }

  public void OnEmptyEventHandler(object sender, RoutedEventArgs e)
  {
  }
}
