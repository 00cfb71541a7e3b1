/*
 * Loads chart history, fits the visible price range and handles input, template and shutdown work
 * for the chart control. ReloadInstrument chooses the history source. Without a market feed, a
 * receiver raises history-candle and progress events. With a feed, a handler added to indicatorSet
 * turns external bars into candles priced in ticks. Both paths end in HandleHistoryCandles.
 * CreateCandlesRequest uses GetEndDate, GetDaysToLoad and GetLoadRange to build a request for the
 * receiver's ID, and shortens its span to fit the per-chart candle limit. UpdatePriceRange lays
 * out the chart area and picks LowerPrice from the visible candles. Close tears all of this down
 * and leaves Core null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using DevExpress.Xpf.Editors;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Platform.Settings.Charting;
using BRARIVIA.Rendering.Control;
using Utils.Common.Logging;
using Utils.Xaml;
using SyveFen;
using SyveFen.Chartingg;

namespace ChartPanels
{
    internal sealed partial class Chart : UserControl, IChartView, SyveFen.Chartingg.IChart, ILoggerSource, INotifyPropertyChanged
    {
        private void ReloadInstrument()
        {
            // A new host is created on every reload, so handlers added by earlier reloads are not
            // in the set this reload fills.
            indicatorSet = new EventHandlerHost();

            try
            {
                if (!Core.Engine.HasMarketFeed())
                {
                    // The old receiver is detached before it is replaced, so its events stop
                    // reaching this chart.
                    if (currentReceiver != null)
                    {
                        currentReceiver.OnHistoryCandles -= HandleHistoryCandles;
                        currentReceiver.OnIntermediateResult -= OnIntermediateResult;
                    }
                    // The receiver's ID later becomes the RequestId in CreateCandlesRequest, so
                    // that method needs this branch to have run.
                    currentReceiver = new SyveFen.Receiver(Core.Engine.Instrument, idGenerator.GetInt());

                    currentReceiver.OnHistoryCandles += HandleHistoryCandles;
                    currentReceiver.OnIntermediateResult += OnIntermediateResult;
                }
                else
                {
                    indicatorSet.AddHandler((result, requestId) =>
                    {
                        try
                        {
                            // A result of any other type makes this cast throw. The catch below
                            // then logs it, and no candles are delivered.
                            var data = (Tuple<List<ExternalCandle>, DateTime>)result;
                            var bars = data.Item1;
                            var lastTime = data.Item2;

                            // Zero means "not yet set" for both bounds. For example, highs 10 and
                            // 12 with lows 8 and 9 give high 12, low 8 and a range of 4. A real
                            // price of 0 would be treated as unset.
                            double low = 0, high = 0;

                            foreach (var bar in bars)
                            {
                                if (bar.High > high || high == 0)
                                    high = bar.High;

                                if (bar.Low < low || low == 0)
                                    low = bar.Low;
                            }

                            var range = high - low;
                            // The feed derives its tick size from the price range. Step must be
                            // taken from it before the loop below, because every price is divided
                            // by Step.
                            Core.Engine.marketFeed.ApplyTickSize(range);
                            Core.Parameters.Step = Core.Engine.marketFeed.TickSize;
                            Core.Parameters.PriceFormat = Core.Engine.marketFeed.GetDisplayFormat();

                            // BeginInvoke queues the caption update on the control's dispatcher
                            // rather than running it on the handler's own thread.
                            Dispatcher.BeginInvoke(new Action(UpdateCaption));

                            var candles = new List<Candle>();

                            foreach (var bar in bars)
                            {
                                // Prices become whole tick counts. With Step 0.25, a close of
                                // 101.25 becomes 405. Convert.ToInt32 rounds to the nearest
                                // integer, and exact halves go to the even value. LastTime is the
                                // begin time plus the request time frame in minutes.
                                var candle = new Candle(0)
                                {
                                    Close = Convert.ToInt32(bar.Close / Core.Parameters.Step),
                                    Open = Convert.ToInt32(bar.Open / Core.Parameters.Step),
                                    High = Convert.ToInt32(bar.High / Core.Parameters.Step),
                                    Low = Convert.ToInt32(bar.Low / Core.Parameters.Step),
                                    BeginTime = bar.Time,
                                    LastTime = bar.Time.AddMinutes(Core.Parameters.GetTimeFrameForRequestToServer())
                                };

                                candles.Add(candle);
                            }

                            // The last candle takes the time reported by the feed instead of the
                            // computed bar end.
                            if (candles.Count > 0)
                                candles[candles.Count - 1].LastTime = lastTime;

                            HandleHistoryCandles(candles, 0);

                            // An empty state clears the progress text that OnIntermediateResult
                            // showed.
                            SetState(string.Empty);
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.LogError(chartViewModel, LocalizationHelper.Lookup(1805284207), ex, true);
                        }
                    });
                }
            }
            catch (Exception x)
            {
                LoggerHelper.LogError(chartViewModel, LocalizationHelper.Lookup(1805283982), x, true);
            }

            // This is a separate try, so a failure while wiring the history source still lets the
            // settings update run.
            try
            {
                if (Core.Engine.HasMarketFeed())
                {
                    // Format and Step come straight from the feed here, and then the whole chart
                    // reloads without a template.
                    Core.Parameters.PriceFormat = Core.Engine.marketFeed.GetDisplayFormat();
                    Core.Parameters.Step = Core.Engine.marketFeed.TickSize;

                    ReloadChart(true, null);
                }
                else
                {
                    Action updateSettings = UpdateInstrumentSettings;

                    // If the instrument is not initialized yet, the settings update waits for its
                    // first candle notification, and the input handler subscribes to the
                    // instrument meanwhile.
                    if (Core.Engine.Instrument.IsInitialized())
                    {
                        updateSettings();
                    }
                    else
                    {
                        Core.Engine.Instrument.AddCandleListener(() =>
                        {
                            updateSettings();
                        });

                        inputHandler.SubscribeInstrument(Core.Engine.Instrument);
                    }
                }
            }
            catch (Exception x)
            {
                LoggerHelper.LogError(chartViewModel, LocalizationHelper.Lookup(1805283982), x, true);
            }
        }

        /// <summary>
        /// Sets ChartArea from the canvas size and chooses LowerPrice, in the same tick units as
        /// candle prices. It does nothing when there are no candles or the canvas has no height
        /// yet.
        /// </summary>
        private void UpdatePriceRange()
        {
            if (!Core.Engine.Candles.HasCandles || renderControl.CanvasHeight == 0)
                return;

            var w = renderControl.CanvasWidth;
            var h = renderControl.CanvasHeight;

            // Item1 of the panel sizes is taken off the height and Item2 off the width. The area
            // height never drops below 30.
            var hh = Core.Engine.GetPanelsHeight(Core.Parameters.BarsType);

            Core.Coordinates.ChartArea = new System.Drawing.Rectangle(
                new System.Drawing.Point(0, 0),
                new System.Drawing.Size(w - Core.Parameters.RealAxisWidth - hh.Item2,
                    Math.Max(h - Core.Parameters.BottomAxisHeight - hh.Item1, 30)));

            Core.features.Resize(w, h);
            Core.RecalculateLayout();

            // Both counts are read after RecalculateLayout has run for the new area.
            var lvlCount = Core.Coordinates.PriceLevelsCount;
            var bars = Core.Coordinates.GetVisibleBarsCount;

            var max = 0;
            var min = 0;

            // The candle list stays locked while it is scanned. The scan goes back from the newest
            // candle over at most the visible bar count. With 100 candles and 30 visible bars, i
            // runs from 99 down to 70. If there are fewer candles than visible bars, the bound is
            // -1 and the scan stops at index 0.
            lock (Core.Engine.Candles.SyncRoot)
            {
                for (var i = Core.Engine.Candles.Count - 1;
                    i > Math.Max(Core.Engine.Candles.Count - 1 - bars, -1);
                    i--)
                {
                    if (i < 0)
                        break;

                    var candle = Core.Engine.Candles[i];

                    if (candle.High > max)
                        max = candle.High;

                    if (candle.Low < min || min == 0)
                        min = candle.Low;
                }
            }

            // When the visible range fits in the screen, it is centred. With 50 levels, max 120
            // and min 100, helpSteps = (50 - 120 + 100) / 2 = 15, so LowerPrice is 85 and the
            // screen shows 85 to 135. The division is integer division.
            if (max != 0 && min != 0 && max - min < lvlCount)
            {
                var helpSteps = (lvlCount - max + min) / 2;
                Core.Parameters.LowerPrice = min - helpSteps;
                return;
            }

            // When the visible high is within one screen of the last price, the high goes to the
            // top edge.
            if (max != 0 && max - Core.Engine.LastPrice < lvlCount)
            {
                Core.Parameters.LowerPrice = max - lvlCount;
                return;
            }

            // When the visible low is within one screen of the last price, the low goes to the
            // bottom edge.
            if (min != 0 && Core.Engine.LastPrice - min < lvlCount)
            {
                Core.Parameters.LowerPrice = min;
                return;
            }

            // In the fallback, the last price is centred. A last price of 500 with 40 levels gives
            // LowerPrice 480.
            Core.Parameters.LowerPrice = Core.Engine.LastPrice - lvlCount / 2;
        }

        /// <summary>
        /// A year of 1 means the default DateTime, which clears the state. Any other time is shown
        /// after a localized prefix in a localized format.
        /// </summary>
        private void OnIntermediateResult(DateTime endTime, int requestId) =>
            SetState(endTime.Year != 1
                ? LocalizationHelper.Lookup(1805284169) + endTime.ToString(LocalizationHelper.Lookup(1805284188))
                : string.Empty);

        /// <summary>
        /// The reload with this template is queued on the GUI thread through RunOnGui.
        /// </summary>
        private void ApplyChartTemplate(ChartTemplate template)
        {
            Action x = () =>
            {
                ReloadChart(false, template);
            };

            RunOnGui(x);
        }

        private void OnBarsTypeChanged(SyveFen.BarsType barsType) =>
            chartViewModel.BarsType = barsType;

        /// <summary>
        /// Turns each big trade into one candle built from its prints, then passes all of them to
        /// HandleHistoryCandles as request 0.
        /// </summary>
        private void HandleHistoryBigTrades(List<BigTrade> trades, int requestId)
        {
            try
            {
                var candles = new List<Candle>();

                var step = Core.Parameters.ChartScale;
                var lower = Core.Parameters.ScaleByLowerValue;

                foreach (var i in trades)
                {
                    var direction = i.Direction;

                    // An in-between trade is reclassified from the book before it. A first price
                    // at or below the previous bid becomes Sell, at or above the previous ask
                    // becomes Buy, and anything else stays Between.
                    if (direction == TradeDirection.Between)
                    {
                        if (i.PrevBid != null && i.FirstPrice <= i.PrevBid.Price)
                            direction = TradeDirection.Sell;
                        else if (i.PrevAsk != null && i.FirstPrice >= i.PrevAsk.Price)
                            direction = TradeDirection.Buy;
                    }

                    var candle = new Candle(0);

                    foreach (var k in i.Prints)
                    {
                        // Prints are rescaled only when the chart scale is not 1. Each print
                        // carries the trade's resolved direction.
                        var mk = step == 1 ? k : k.ScaleIt(step, lower, false);
                        mk.Direction = direction;
                        candle.CalculateTick(mk);
                    }

                    // A candle whose Open is still 0 after all its prints is dropped.
                    if (candle.Open != 0)
                        candles.Add(candle);
                }

                HandleHistoryCandles(candles, 0);

                SetState(string.Empty);
            }
            catch (Exception x)
            {
                LoggerHelper.LogError(chartViewModel, LocalizationHelper.Lookup(1805348428), x, true);
            }
        }

        private CandlesMarketDataRequest CreateCandlesRequest()
        {
            // Only RenkoUS fills the tick trend and reversal, and only Reversals fills the probe
            // value. Every other period sends zeros.
            int tickTrend = 0, tickReversal = 0, prove = 0;

            if (Core.Parameters.TimeFrame.Period == ChartPeriod.RenkoUS)
            {
                tickTrend = ((BRARIVIA.Controls.Chart.RangeUsTimeFrame)Core.Parameters.TimeFrame.PeriodParameters).TickTrend;
                tickReversal =
                    ((BRARIVIA.Controls.Chart.RangeUsTimeFrame)Core.Parameters.TimeFrame.PeriodParameters).TickReversal;
            }

            if (Core.Parameters.TimeFrame.Period == ChartPeriod.Reversals)
            {
                prove = ((BRARIVIA.Controls.Chart.ReversalTimeFrame)Core.Parameters.TimeFrame.PeriodParameters).Probe;
            }

            var instrument = Core.Engine.Instrument.GetContract();
            var exchange = Core.Engine.Instrument.Exchange;
            var endDate = GetEndDate();

            var daysToLoad = GetDaysToLoad();

            // GetLoadRange returns the range as (start, end).
            var (from, to) = GetLoadRange(exchange, endDate, daysToLoad);

            var request = new CandlesMarketDataRequest
            {
                RequestId = currentReceiver.ID,
                Contract = instrument,
                From = from,
                To = to,
                CandleType = TradeDataConverters.ToCandleType(Core.Parameters.TimeFrame.Period),
                TickTrend = tickTrend,
                TickReversal = tickReversal,
                ScaleSettings = new BRARIVIA.Core.DataProvider.ScaleSettings
                {
                    Step = Core.Parameters.ChartScale,
                    ByLower = Core.Parameters.ScaleByLowerValue
                },
                ProveValue = prove
            };

            // Time-like and bar-shaping periods set Period, while volume and tick periods set
            // Volume. Any other period throws ArgumentOutOfRangeException.
            switch (Core.Parameters.TimeFrame.Period)
            {
                case ChartPeriod.Seconds:
                case ChartPeriod.S5:
                case ChartPeriod.S10:
                case ChartPeriod.S15:
                case ChartPeriod.S30:
                case ChartPeriod.Line:
                case ChartPeriod.Reversals:
                case ChartPeriod.WilliamsPercentageRange:
                case ChartPeriod.Kagi:
                case ChartPeriod.RenkoUS:
                case ChartPeriod.NewAndReversalCandles:
                case ChartPeriod.SwingRangeBars:
                    request.Period = Core.Parameters.GetTimeFrameForRequestToServer();
                    break;

                case ChartPeriod.Volume:
                case ChartPeriod.VolumeUS:
                case ChartPeriod.Ticks:
                    request.Volume = Core.Parameters.GetTimeFrameForRequestToServer();
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The span is capped by estimated candles per day. A Time period of 5 gives 1440 / 5 =
            // 288 per day. With a limit of 28,800, that allows 100 days, so a longer span has From
            // moved to To minus 100 days and a warning logged.
            var candleCount = GetCandleDuration(request.CandleType, request.Period);
            var count = platformSettings.MaxCandlesPerChart / candleCount;

            if ((to - from).TotalDays > count)
            {
                var val = to.AddDays(-count);
                LoggerHelper.LogWarn(this,
                    $"{LocalizationHelper.Lookup(1805284155)}{val}{LocalizationHelper.Lookup(1805284336)}{request}");
                request.From = val;
            }

            return request;
        }

        /// <summary>
        /// A custom day count wins only when its flag is set. Otherwise the period's default
        /// applies.
        /// </summary>
        private int GetDaysToLoad()
        {
            var tfm = Core.Parameters.TimeFrame;

            if (tfm.LoadCustomDaysCount)
            {
                return tfm.CustomDaysCount;
            }

            return tfm.PeriodParameters.DefaultDaysToLoad;
        }

        private DateTime GetEndDate()
        {
            // A custom end date later than the engine's current time switches the custom end date
            // off in the settings themselves, so later calls also use the current time.
            if (Core.Parameters.TimeFrame.LoadCustomEndDate && Core.Parameters.TimeFrame.CustomEndDate > Core.Engine.GetCurrentTime())
            {
                Core.Parameters.TimeFrame.LoadCustomEndDate = false;
            }

            if (!Core.Parameters.TimeFrame.LoadCustomEndDate)
            {
                return Core.Engine.GetCurrentTime();
            }

            return Core.Parameters.TimeFrame.CustomEndDate;
        }

        /// <summary>
        /// The first loop steps endDate back one hour at a time until a working session is found,
        /// stopping below year 2000. That session's Item2 becomes the range end and its Item1 a
        /// first start. If no session is found, both stay at the passed end date.
        /// </summary>
        private static (DateTime, DateTime) GetLoadRange(Exchange old, DateTime endDate, int daysToLoad)
        {
            var now = endDate;
            var from = endDate;

            Tuple<DateTime, DateTime>? current;

            do
            {
                current = old.GetWorkingDateTime(endDate.AddMilliseconds(-1));

                if (current == null)
                {
                    endDate = endDate.AddHours(-1);
                    continue;
                }

                from = current.Item2;
                now = current.Item1;
                break;
            } while (endDate.Year >= 2000);

            var count = 0;
            var date = from.AddDays(1);

            // Each pass probes one day earlier, minus a millisecond, and retries two hours earlier
            // on a miss. Each session found counts one day and moves the start to that session's
            // Item1. Once the probe passes twice daysToLoad days before the end, the start is set
            // to daysToLoad days before the end. With daysToLoad 0, the latest session's start is
            // kept.
            while (count < daysToLoad)
            {
                date = date.AddDays(-1).AddMilliseconds(-1);

                if (date < from.AddDays(-daysToLoad * 2))
                {
                    now = from.AddDays(-daysToLoad);
                    break;
                }

                current = old.GetWorkingDateTime(date);

                if (current == null)
                {
                    current = old.GetWorkingDateTime(date.AddHours(-2));
                }

                if (current != null)
                {
                    count++;
                    now = current.Item1;
                }
            }

            return (now, from);
        }

        private void HandleNoopEvent(object? sender, RoutedEventArgs? e)
        {
        }

        /// <summary>
        /// The action is queued through GuiAsync. Nothing runs when the control has no Dispatcher.
        /// </summary>
        private void RunOnGui(Action action)
        {
            var w = Dispatcher;

            if (w == null)
                return;

            Utils.Xaml.DispatcherExtensions.GuiAsync(w, action, true);
        }

        /// <summary>
        /// Keys are ignored while the cluster settings are open, and for any event whose sender is
        /// a SpinEdit.
        /// </summary>
        private bool ShouldSkipKey(object sender, KeyEventArgs e)
        {
            if (isLoadingLocked)
                return true;

            if (sender is SpinEdit)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The cases match RenderControlMouseButtons constants against a Forms button value.
        /// Anything unmatched maps to Left.
        /// </summary>
        private static MouseButton ToWpfMouseButton(System.Windows.Forms.MouseButtons button)
        {
            return button switch
            {
                RenderControlMouseButtons.Left => MouseButton.Left,
                RenderControlMouseButtons.Right => MouseButton.Right,
                RenderControlMouseButtons.Middle => MouseButton.Middle,
                RenderControlMouseButtons.XButton1 => MouseButton.XButton1,
                RenderControlMouseButtons.XButton2 => MouseButton.XButton2,
                _ => MouseButton.Left,
            };
        }

        /// <summary>
        /// Estimates candles per day. A Time type gives 1440 / period, Day gives 86400 / period,
        /// Volume is fixed at 20,000, and any other type is 15. A period of 0 divides by zero as a
        /// double.
        /// </summary>
        private static double GetCandleDuration(CandleTypes candleType, decimal period)
        {
            var x = candleType switch
            {
                CandleTypes.Time => 1440 / (double)period,
                CandleTypes.Volume => 20_000d,
                CandleTypes.Day => 86400 / (double)period,
                _ => 15d
            };

            return x;
        }

        /// <summary>
        /// While the settings are shown, isLoadingLocked makes ShouldSkipKey drop every key.
        /// </summary>
        private void OnClusterSettingsShown(object sender, System.EventArgs e)
        {
            isLoadingLocked = true;
            clusterSettingsHost.Content = chartViewModel.Core.Parameters?.ClusterSettings!;
        }

        private void OnClusterSettingsHidden(object sender, System.EventArgs e)
        {
            isLoadingLocked = false;
        }

        /// <summary>
        /// Keys reach the chart's subscriptions only while the render control has focus.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (!renderControl.IsFocused)
                return;

            ProcessKeyDown(renderControl, e);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            base.OnPreviewKeyUp(e);

            if (!renderControl.IsFocused)
                return;

            ProcessKeyUp(renderControl, e);

            // Alt is marked handled after ProcessKeyUp even when ShouldSkipKey made it return
            // early, so the event stops routing.
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                e.Handled = true;
        }

        private void ProcessKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (ShouldSkipKey(sender, e))
                    return;

                // Handled follows whatever the subscriptions report for this key.
                e.Handled = Core.subscriptions.ProcessKeyDown(e);

                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                    e.Handled = true;
            }
            catch (Exception x)
            {
                LoggerHelper.LogError(chartViewModel, LocalizationHelper.Lookup(1805284251), x, true);
            }
        }

        private void ProcessKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                if (ShouldSkipKey(sender, e))
                    return;

                e.Handled = Core.subscriptions.ProcessKeyUp(e);
            }
            catch (Exception x)
            {
                LoggerHelper.LogError(chartViewModel, LocalizationHelper.Lookup(1805284251), x, true);
            }
        }

        /// <summary>
        /// Both wheel handlers only raise ignoreWheel. Code outside these handlers decides what
        /// that flag does.
        /// </summary>
        private void OnChartMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ignoreWheel = true;
        }

        private void OnChartMouseWheelPreview(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            ignoreWheel = true;
        }

        /// <summary>
        /// Teardown order matters. The closed flags are set first, then handlers are detached, the
        /// engine stops, instrument and receiver links are cut, resources are released and Core is
        /// set to null. Closing handlers run last. Any exception skips the remaining steps and is
        /// logged.
        /// </summary>
        void SyveFen.Chartingg.IChart.Close()
        {
            try
            {
                panelViewModel.PropertyChanged -= HandleLayoutIdChanged;
                isDisposed = true;
                isClosed = true;

                Loaded -= HandleLoaded;

                StopStrategies(BRARIVIA.Localization.Strings.ChartStrategyStoppedOnChartClosed);
                renderControl.DeInit();
                GetTimeFrameSelector().DeInit();
                ParentLoggerSource = null;

                Core.IsRedrawRequested = true;
                chartRenderer.UnregisterMessages();

                if (historyReceiver != null)
                {
                    historyReceiver.OnIntermediateResult -= OnIntermediateResult;
                    historyReceiver.OnHistoryBigTrades -= HandleHistoryBigTrades;
                }

                Core.subscriptions.RemoveFastOrderEntryToggledHandler(ScheduleStateUpdate);

                Core.Engine.Stop();

                if (Core.Engine.Instrument != null)
                {
                    Core.Engine.Instrument.Dom.BestBidAskUpdate -= MarkDomChanged;
                    Core.Engine.Instrument.RemoveSecurityResultHandler(HandleSecurityChanged);
                }

                if (currentReceiver != null)
                {
                    currentReceiver.OnHistoryCandles -= HandleHistoryCandles;
                    currentReceiver.OnIntermediateResult -= OnIntermediateResult;
                }

                UnsubscribeFromFeed();

                // The DOM usage counter is reduced only when chart trader is enabled and an
                // instrument exists.
                if (chartViewModel.ChartTraderIsEnabled && Core.Engine.Instrument != null)
                    Core.Engine.Instrument.WindowsUsedDom--;

                Core.ReleaseResources();

                Core = null;
                messenger.Unregister(this);

                closingHandlers?.Invoke();
            }
            catch (Exception x)
            {
                LoggerHelper.LogError(chartViewModel, LocalizationHelper.Lookup(1805282410), x, true);
            }
        }

        /// <summary>
        /// Captures this control and opens the capture under the view model's display title.
        /// </summary>
        public Task GetDisplayTitleAsync() =>
            WindowScreenshot.CaptureAndOpenAsync(this, chartViewModel.DisplayTitle);

        /// <summary>
        /// Both flags are read with a non-short-circuit OR. The stored template is returned when
        /// either flag is set and one exists. Otherwise a new template is built from the engine.
        /// </summary>
        public ChartTemplate GetChartTemplate(bool force, bool useUserDefined = false)
        {
            if (hasTemplate | useUserDefined)
            {
                if (activeTemplate != null)
                {
                    return activeTemplate;
                }
            }

            var r = Core.Engine.CreateChartTemplate(OnTop, Core.tradingContext.TradingSettings);

            // When forced, the layout is serialized on the dispatcher thread. From another thread,
            // Invoke blocks until that finishes.
            if (force)
            {
                if (Dispatcher.CheckAccess())
                    SerializeLayout(r);
                else
                    Dispatcher.Invoke(() =>
                    {
                        SerializeLayout(r);
                    });
            }

            return r;
        }
    }
}
