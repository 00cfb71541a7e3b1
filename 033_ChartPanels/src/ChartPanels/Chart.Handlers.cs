/*
 * Handles the chart control's lifecycle, input and data-feed events. Mouse events from the render
 * control go first to Core.subscriptions, and if they stay unhandled they are re-raised as WPF
 * routed events on this control or on its dock layout item, so docking and key behaviors can see
 * them. Each redraw reason passes through HandleChartChanged, which pushes it onto the shared
 * mouse-state queue under that queue's SyncRoot lock and flags interactive kinds to fpsWatcher.
 * fpsWatcher takes its frame-rate caps from either the custom color settings or the platform
 * settings. Feed and portfolio callbacks are registered in SubscribeToFeed and removed in the
 * matching UnsubscribeFromFeed, and most GUI work they trigger is sent through RunOnGui.
 */
namespace ChartPanels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using global::OBVENO.DataFeedsCore;
    using global::OBVENO.Indicators;
    using global::OBVENO.Strategies.Chart;
    using global::OBVENO.Types;
    using global::DevExpress.Xpf.Docking;
    using global::BRARIVIA.Docking.Behaviors.Keys;
    using global::BRARIVIA.Platform.Providers;
    using global::BRARIVIA.Platform.Settings.Charting;
    using global::BRARIVIA.Rendering;
    using global::BRARIVIA.Rendering.Control;
    using global::Utils.Common.Logging;
    using ChartingChartParameters = global::SyveFen.Chartingg.ChartParameters;
    using IChart = global::SyveFen.Chartingg.IChart;
    using ChartChangedArgs = global::SyveFen.Chartingg.ChartControl.ChartChangedArgs;
    using ChartColorSettings = global::SyveFen.ChartColorSettings;
    using ChartPeriod = global::SyveFen.ChartPeriod;
    using IPanel = global::SyveFen.Indicators.other.IPanel;

    internal sealed partial class Chart : UserControl, IChartView, IChart, ILoggerSource, INotifyPropertyChanged
    {
        /// <summary>
        /// Exposes the pendingRefreshCount field as it is, with no range check and no change
        /// notification.
        /// </summary>
        public int TopPosition
        {
            get => pendingRefreshCount;
            set => pendingRefreshCount = value;
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // PresentationSource is null while the control is not connected to a window, so both
            // scales stay at 1. Otherwise M11 and M22 of TransformToDevice are the horizontal and
            // vertical device scale factors, for example 1.25 at 120 DPI.
            var source = PresentationSource.FromVisual(this);
            double dpiX = 1d;
            double dpiY = 1d;
            if (source != null)
            {
                dpiX = source.CompositionTarget.TransformToDevice.M11;
                dpiY = source.CompositionTarget.TransformToDevice.M22;
            }

            Core.Parameters.DpiX = (decimal)dpiX;
            Core.Parameters.DpiY = (decimal)dpiY;
            Core.Engine.ApplyDpi();
            renderControl.SetCursor(Core.GetDefaultCursor());
            UpdatePriceRange();

            // The instrument load is deferred until the control is loaded. The flag is cleared
            // before OnInstrumentChanged so it runs once, and with no selected instrument the flag
            // stays set so a later Loaded event tries again.
            if (chartViewModel.NeedLoadInstrument)
            {
                var instrument = chartViewModel.SelectedInstrument;
                if (instrument != null)
                {
                    chartViewModel.NeedLoadInstrument = false;
                    OnInstrumentChanged(instrument, false);
                }
            }
        }

        private void RefreshChart(object sender, EventArgs e)
        {
            try
            {
                // Features are resized to the canvas first, then layout is recalculated, then a
                // Size redraw is made. Exceptions are logged rather than allowed to escape the
                // event handler.
                Core.features.Resize(renderControl.CanvasWidth, renderControl.CanvasHeight);
                Core.RecalculateLayout();
                Core.DrawNow(ChartChangedArgs.Size);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(chartViewModel, EmbeddedStringLoader.Lookup(1805348428), ex, true);
            }
        }

        private void HandleMouseWheel(object sender, RenderControlMouseEventArgs args)
        {
            // ignoreWheel is reset after every call, so setting it skips exactly the next wheel
            // event, even one that the loading lock would already block.
            if (!ignoreWheel && !isLoadingLocked)
                Core.subscriptions.ProcessMouseWheel(args.Delta);

            ignoreWheel = false;
        }

        private void HandleMouseDoubleClick(object sender, RenderControlMouseEventArgs args)
        {
            // Subscriptions get the first chance, and if they mark the event handled nothing else
            // happens. Otherwise a MouseDoubleClick routed event is raised on the dock layout
            // item, which may be null when the control is not docked, and the event is then marked
            // handled and focus is taken.
            Core.subscriptions.ProcessMouseDoubleClick(args);
            if (args.Handled)
                return;

            var routedArgs = new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, 0, ToWpfMouseButton(args.Button))
            {
                RoutedEvent = Control.MouseDoubleClickEvent,
                Source = this
            };
            var layoutItem = DockLayoutManager.GetLayoutItem(this);
            layoutItem?.RaiseEvent(routedArgs);

            args.Handled = true;
            SetFocus();
        }

        private void HandleMouseUp(object sender, RenderControlMouseEventArgs args)
        {
            SetFocus();
            Core.subscriptions.ProcessMouseClick(args);
            // A click is forwarded as a routed MouseUp only when the key-press behavior has
            // executors attached to this control. The click count from the render control is
            // carried over.
            if (args.Handled || PanelKeyPressBehavior.GetExecutors(this) == null)
                return;

            var routedArgs = new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, args.Clicks, ToWpfMouseButton(args.ChangedButton))
            {
                RoutedEvent = UIElement.MouseUpEvent,
                Source = this
            };
            var layoutItem = DockLayoutManager.GetLayoutItem(this);
            layoutItem?.RaiseEvent(routedArgs);
        }

        private void HandleMouseMove(object sender, RenderControlMouseEventArgs args)
        {
            Core.subscriptions.UpdateMouseCursor(args);
            var mouseDevice = InputManager.Current.PrimaryMouseDevice;
            // Re-raised on this control as PreviewMouseMove, so WPF handlers attached here receive
            // moves reported by the render control.
            RaiseEvent(new MouseEventArgs(mouseDevice, 0) { RoutedEvent = UIElement.PreviewMouseMoveEvent });
        }

        private void HandlePreviewMouseUp(object sender, RenderControlMouseEventArgs args)
        {
            try
            {
                // captureActive is cleared before subscriptions see the release. The finally block
                // releases mouse capture even if processing throws.
                captureActive = false;
                Core.subscriptions.ProcessMouseUp2(args);
                var mouseDevice = InputManager.Current.PrimaryMouseDevice;
                RaiseEvent(new MouseButtonEventArgs(mouseDevice, 0, ToWpfMouseButton(args.Button)) { RoutedEvent = UIElement.PreviewMouseUpEvent });
            }
            finally
            {
                renderControl.TryReleaseCaptureMouse();
            }
        }

        private void HandlePreviewMouseDown(object sender, RenderControlMouseEventArgs args)
        {
            // With no instrument loaded, a press is ignored completely and no capture is taken.
            if (Core.Engine.Instrument == null)
                return;

            try
            {
                // The last press is kept in lastMouseArgs. Capture is taken in finally, so it
                // happens even on an exception, and HandlePreviewMouseUp releases it.
                lastMouseArgs = args;
                captureActive = true;
                Core.subscriptions.ProcessMouseDown(args);
                var mouseDevice = InputManager.Current.PrimaryMouseDevice;
                RaiseEvent(new MouseButtonEventArgs(mouseDevice, 0, ToWpfMouseButton(args.Button)) { RoutedEvent = UIElement.PreviewMouseDownEvent });
                panelViewModel.IsActive = true;
            }
            finally
            {
                renderControl.TryCaptureMouse();
            }
        }

        private void HandleActivated(object sender, EventArgs e)
        {
            try
            {
                // Fast order entry is reset on every activation. Focus is taken only when the
                // panel is active and loading is not locked.
                Core.subscriptions.ResetFastOrderEntry(e);
                if (panelViewModel.GetIsActive() && !isLoadingLocked)
                    SetFocus();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(chartViewModel, EmbeddedStringLoader.Lookup(1805348428), ex, true);
            }
        }

        private void HandleMouseLeave(object sender, EventArgs e)
        {
            try
            {
                // Both flags are set before DrawNow, so the Mouse redraw treats the pointer as
                // outside the chart and over no object.
                Core.Coordinates.IsMouseLeave = true;
                Core.Coordinates.IsMouseAboveAnyObject = false;
                if (panelViewModel.GetIsActive())
                    Focus();

                Core.DrawNow(ChartChangedArgs.Mouse);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(chartViewModel, EmbeddedStringLoader.Lookup(1805348428), ex, true);
            }
        }

        public void HandleChartChanged(ChartChangedArgs args)
        {
            // None changes are dropped, and so is any change that arrives before Core, its
            // features or the mouse state exist.
            if (args == ChartChangedArgs.None || Core?.features?.GetMouseState() == null)
                return;

            // The push happens while holding the queue's own SyncRoot, so other code that locks
            // the same root sees a consistent queue.
            lock (Core.features.GetMouseState().SyncRoot)
            {
                Core.features.GetMouseState().Push(args);
            }

            // Only these eight kinds count as user interaction for fpsWatcher. Every other kind is
            // queued without marking it.
            if (args == ChartChangedArgs.Cursor
                || args == ChartChangedArgs.Size
                || args == ChartChangedArgs.Mouse
                || args == ChartChangedArgs.Zoom
                || args == ChartChangedArgs.Drawing
                || args == ChartChangedArgs.Scale
                || args == ChartChangedArgs.Scroll
                || args == ChartChangedArgs.Selection)
            {
                fpsWatcher.SetInteracted();
            }
        }

        /// <summary>
        /// The explicit interface member forwards to the public handler, so both entry points
        /// behave the same.
        /// </summary>
        void IChartView.OnChartChanged(ChartChangedArgs args) => HandleChartChanged(args);

        private void UpdateMarketDepth()
        {
            try
            {
                // Runs only if MarkDomChanged has set the flag since the last pass. The flag is
                // cleared first, so a depth event that arrives during formatting is picked up by
                // the next pass.
                if (!domChanged)
                    return;

                domChanged = false;
                var askText = string.Empty;
                var bidText = string.Empty;

                var bestAsk = Core.Engine.Instrument.Dom.BestAsk;
                // askText stays empty unless a best ask exists and its price or volume differs
                // from the last values stored here.
                if (bestAsk != null && (bestAsk.price != lastAskPrice || bestAsk.Volume != lastAskVolume))
                {
                    lastAskPrice = bestAsk.price;
                    lastAskVolume = bestAsk.Volume;
                    if (Core != null)
                    {
                        // The price is held in ticks and multiplied by TickSize. For example, 4213
                        // at a TickSize of 0.25 gives 1053.25, which is formatted with the
                        // instrument's digit format and then joined with the shortened volume.
                        askText = string.Format(Core.Engine.Instrument.DigitsFormat(), bestAsk.price * Core.Engine.Instrument.TickSize)
                            + EmbeddedStringLoader.Lookup(1805323217)
                            + Core.Coordinates.TryGetMinimizedVolumeString(lastAskVolume);
                    }
                }

                var bestBid = Core.Engine.Instrument.Dom.BestBid;
                if (bestBid != null && (bestBid.price != lastBidPrice || bestBid.Volume != lastBidVolume))
                {
                    lastBidPrice = bestBid.price;
                    lastBidVolume = bestBid.Volume;
                    if (Core != null)
                    {
                        // The bid text is built from a looked-up template with two arguments: the
                        // formatted price and the shortened volume.
                        bidText = string.Format(EmbeddedStringLoader.Lookup(1805284030),
                            string.Format(Core.Engine.Instrument.DigitsFormat(), bestBid.price * Core.Engine.Instrument.TickSize),
                            Core.Coordinates.TryGetMinimizedVolumeString(lastBidVolume));
                    }
                }

                // Both texts are written on every pass that gets this far, and then the trading
                // context is asked to refresh.
                chartViewModel.ChartTrader.BestAsk = askText;
                chartViewModel.ChartTrader.BestBid = bidText;
                Core?.tradingContext.RaiseRefresh();
            }
            catch (Exception)
            {
            }
        }

        private void HandleParametersChanged(object sender, PropertyChangedEventArgs e)
        {
            var parameters = (ChartingChartParameters)sender;
            // When the matching property changes, the handler moves from the old settings object
            // to parameters.Settings. It detaches from the old object first, so the old object
            // stops calling in and the handler is never attached twice.
            if (e.PropertyName == EmbeddedStringLoader.Lookup(1805332073))
            {
                if (colorSettings != null)
                    colorSettings.PropertyChanged -= HandleColorSettingsChanged;

                colorSettings = parameters.Settings;

                if (colorSettings != null)
                    colorSettings.PropertyChanged += HandleColorSettingsChanged;
            }
        }

        private void HandleColorSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            var settings = (ChartColorSettings)sender;
            var propertyName = e.PropertyName;
            // Only two property names lead to recomputing the frame-rate limits.
            if (propertyName == EmbeddedStringLoader.Lookup(1805257787) || propertyName == EmbeddedStringLoader.Lookup(1805257816))
                ApplyFrameRateLimits(settings);
        }

        private void ApplyFrameRateLimits(ChartColorSettings settings)
        {
            // With custom intervals on, range End becomes MaxFps and range Start becomes
            // NonInteractiveFps, each clamped to at least 1. For example, a range of 0..60 gives
            // 60 and 1.
            if (settings != null && settings.UseCustomUpdateIntervals)
            {
                var customFps = settings.CustomFPS;
                var range = customFps?.Value;
                if (range != null)
                {
                    fpsWatcher.MaxFps = Math.Max(range.End, 1);
                    fpsWatcher.NonInteractiveFps = Math.Max(range.Start, 1);
                    return;
                }
            }

            // Used when settings are null, custom intervals are off, or no range is set. The
            // platform values are clamped the same way, so 0 becomes 1.
            fpsWatcher.MaxFps = Math.Max(platformSettings.Rendering.MaxFps, 1);
            fpsWatcher.NonInteractiveFps = Math.Max(platformSettings.Rendering.MaxNotInteractiveFps, 1);
        }

        private IEnumerable<object> EnumerateControls()
        {
            // Returns an enumerator object with its Owner set, so walking the chart's controls is
            // left to that type.
            return new ChartSeriesEnumerator(-2) { Owner = this };
        }

        private IEnumerable<object> EnumerateLayoutItems()
        {
            return new ChartItemIterator(-2) { Chart = this };
        }

        /// <summary>
        /// Each pair of these six handlers adapts a different event signature: the Resume handlers
        /// pass true to SetLoadingFlag and the Suspend handlers pass false.
        /// </summary>
        private void ResumeRendering(object sender, EventArgs e)
        {
            SetLoadingFlag(true);
        }

        private void SuspendRendering(object sender, EventArgs e)
        {
            SetLoadingFlag(false);
        }

        private void ResumeRenderingFromRouted(object sender, RoutedEventArgs e)
        {
            SetLoadingFlag(true);
        }

        private void SuspendRenderingFromRouted(object sender, RoutedEventArgs e)
        {
            SetLoadingFlag(false);
        }

        private void ResumeRenderingOnVisible(object sender, EventArgs e)
        {
            SetLoadingFlag(true);
        }

        private void SuspendRenderingOnHidden(object sender, EventArgs e)
        {
            SetLoadingFlag(false);
        }

        private void HandleLayoutIdChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps LayoutName in line with panelViewModel.LayoutId when the matching property
            // changes.
            if (e.PropertyName == EmbeddedStringLoader.Lookup(1805382379))
                LayoutName = panelViewModel.LayoutId;
        }

        private void ReportErrors(ErrorContext context)
        {
            // TakeAll drains the render control's collected exceptions, and each batch is traced
            // with this chart as the source.
            IEnumerable<Exception> errors = renderControl.ErrorCollector.TakeAll();
            TraceExtensions.TraceExceptions(this, EmbeddedStringLoader.Lookup(1805348428), errors);
        }

        private void SubscribeToFeed()
        {
            // UnsubscribeFromFeed undoes each of these registrations with the same handler
            // delegates, so the listener and event removals match. The trading context is disposed
            // there instead of unsubscribed.
            Core.tradingContext.SubscribeToFeed();
            ((IDataFeedHost)dataSource).AddConnectionStateListener(HandleConnectionStateChanged);
            ((IDataFeedConnector)dataSource).NewPortfolios += HandlePortfoliosChanged;
            dataSource.SubscribePortfolioUpdates(HandlePortfolioAdded);
        }

        private void UnsubscribeFromFeed()
        {
            Core.tradingContext.Dispose();
            ((IDataFeedHost)dataSource).RemoveConnectionStateListener(HandleConnectionStateChanged);
            ((IDataFeedConnector)dataSource).NewPortfolios -= HandlePortfoliosChanged;
            dataSource.UnsubscribePortfolioUpdates(HandlePortfolioAdded);
        }

        private void HandleConnectionStateChanged(TradingCoreConnectionState state, string message)
        {
            // Ignored until an instrument is loaded. The chart is re-initialized on the GUI
            // thread, and trade objects and position are then refreshed.
            if (Core?.Engine?.Instrument == null)
                return;

            RunOnGui(InitializeChart);
            Core.tradingContext.RefreshMyTradeObjects();
            Core.tradingContext.RefreshPosition();
            Core.tradingContext.RaiseRefresh();
        }

        private void HandlePortfoliosChanged(IEnumerable<Portfolio> portfolios)
        {
            // Both portfolio callbacks schedule a refresh that does not keep the account id.
            ScheduleRefresh(false);
        }

        private void HandlePortfolioAdded(Portfolio portfolio)
        {
            ScheduleRefresh(false);
        }

        private void LoadSecurity(InstrumentFeed instrument)
        {
            // No security lookup is done during a replay connection or without a portfolio. If
            // FindSecurity returns null, Security stays null and no refresh follows, which lets
            // HandleSecurityChanged try again later.
            if (chartViewModel.ReplayStateListener.IsConnected)
                return;

            if (Core.tradingContext.Portfolio == null)
                return;

            Core.tradingContext.Security = ((ISecurityResolver)dataSource).FindSecurity(instrument, Core.tradingContext.Portfolio);
            if (Core.tradingContext.Security == null)
                return;

            Core.tradingContext.RefreshMyTradeObjects();
            Core.tradingContext.RefreshPosition();
            Core.tradingContext.RaiseRefresh();
        }

        private void ScheduleRefresh(bool keepAccountId)
        {
            // The closure captures this chart and the flag, so the refresh runs later on the GUI
            // thread with those values.
            var filter = new PortfolioFilter
            {
                Owner = this,
                KeepAccountId = keepAccountId
            };
            RunOnGui(filter.RefreshPortfolios);
        }

        private void ScheduleStateUpdate(bool enabled)
        {
            // The same pattern applies the trading-form state on the GUI thread with the captured
            // Enabled value.
            var state = new StateClosure
            {
                Chart = this,
                Enabled = enabled
            };
            RunOnGui(state.ApplyTradingForm);
        }

        private void QueueSecurityRefresh(Security security)
        {
            if (security == null)
                return;

            // A null security schedules nothing. Otherwise a cached delegate, created on first use
            // through the null-coalescing assignment, is posted to the GUI thread.
            RunOnGui(ChartDelegateCache.EmptyAction ??= ChartDelegateCache.Instance.NoOp);
        }

        private List<ChartPeriod> GetAvailablePeriods()
        {
            // Without a replay connection the list is empty. With one, it contains these seven
            // periods in this order.
            if (!chartViewModel.ReplayStateListener.IsConnected)
                return new List<ChartPeriod>();

            return new List<ChartPeriod>
            {
                ChartPeriod.Ticks,
                ChartPeriod.Range,
                ChartPeriod.Volume,
                ChartPeriod.Seconds,
                ChartPeriod.Minutes,
                ChartPeriod.Daily,
                ChartPeriod.Weekly
            };
        }

        private void ExecuteIndicatorCommand(IPanel panel, Indicator indicator)
        {
            try
            {
                // Strategies are checked first because a strategy would also pass the null check
                // below. Other indicators go to the indicators command, and with no indicator the
                // panel itself is passed to it.
                if (indicator is ChartStrategy strategy)
                {
                    CommandExtensions2.ExecuteIfCanExecute(chartViewModel.ChartStrategiesCommand, strategy);
                    return;
                }

                if (indicator != null)
                {
                    CommandExtensions2.ExecuteIfCanExecute(chartViewModel.IndicatorsCommand, indicator);
                    return;
                }

                CommandExtensions2.ExecuteIfCanExecute(chartViewModel.IndicatorsCommand, panel);
            }
            catch
            {
            }
        }

        private void SetCursorShape(StdCursor cursor)
        {
            renderControl.SetCursor(cursor);
        }

        private void ApplyChartSettings(ChartSettings settings)
        {
            var closure = new TimeFrameClosure();
            // A missing TimeFrame throws before anything is changed.
            if (settings.TimeFrame == null)
                throw new ArgumentException(EmbeddedStringLoader.Lookup(1805330735));

            closure.Parameters = settings.TimeFrame;

            // Looks up the first matching group and then the period value by name. If the view
            // model, the group or the value is missing, the settings' own PeriodParameters are
            // kept, and the result is then stored on Core and on the selector.
            var periodValue = chartViewModel.TimeFrameViewModel?.TimeFrames
                .FirstOrDefault(closure.MatchesGroup)?.TimeFrameValues
                .FirstOrDefault(closure.MatchesPeriodName);

            if (periodValue != null)
                closure.Parameters.PeriodParameters = periodValue;

            Core.Parameters.TimeFrame = closure.Parameters;
            GetTimeFrameSelector().SetParameters(closure.Parameters, GetAvailablePeriods());
        }

        private void DoNothing()
        {
        }

        private void MarkDomChanged(OBVENOMarketDepthEventArgs args)
        {
            // Only sets a flag, so a burst of depth events leads to a single rebuild in
            // UpdateMarketDepth.
            domChanged = true;
        }

        private void HandleSecurityChanged(InstrumentFeed instrument, Security security, IDataFeedConnector connector)
        {
            // The security is loaded only for the current instrument and only while the trading
            // context has none. A portfolio refresh is scheduled in every case.
            if (instrument == Core.Engine.Instrument && Core.tradingContext.Security == null)
                LoadSecurity(Core.Engine.Instrument);

            ScheduleRefresh(false);
        }

        private void InitializeCore()
        {
            // The default template is assigned before Initialize, and the instrument is reloaded
            // after it.
            Core.Engine.defaultTemplate = new BarStatistics(Core.Parameters);
            Core.Engine.Initialize();
            ReloadInstrument();
        }
    }
}
