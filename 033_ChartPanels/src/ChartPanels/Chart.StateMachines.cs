/*
 * Runs a chart's background work: a repeating redraw loop and the one-time publishing of a loaded
 * history batch. Both run as struct state machines driven by AsyncVoidMethodBuilder, and small
 * helper classes carry captured state into callbacks. RunRedrawLoop waits a frame-rate delay,
 * drains the change events recorded in the core's mouse state under its lock, turns them into
 * redraw flags and asks the renderer to invalidate. HandleHistoryCandles rebuilds the engine's
 * candles, subscribes to updates, awaits StartAsync, then marks history as received and forces a
 * reloaded draw. Other helpers build indicators limited to an allowed type set, fill the trader
 * panel's PnL from a position, report errors through a flood protector and run GUI actions only
 * while the chart is not disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using OBVENO.Types;
using SyveFen;
using Utils.Common;
using Utils.Common.Logging;

namespace ChartPanels
{
    internal sealed partial class Chart : UserControl, IChartView, SyveFen.Chartingg.IChart, ILoggerSource, INotifyPropertyChanged
    {
        private sealed partial class ChartItemIterator : IEnumerable<object>, IEnumerable, IEnumerator<object>, IEnumerator, IDisposable
        {
            object IEnumerator.Current
            {
                [DebuggerHidden]
                get
                {
                    return current;
                }
            }

            /// <summary>
            /// Hands out this same object only when it is still in its initial state (-2) and the
            /// caller is on the thread that created it, moving it to state 0. Any other request,
            /// such as a second enumeration or one from another thread, gets a fresh iterator in
            /// state 0 that shares the same Chart, so two enumerations never share a position.
            /// </summary>
            [DebuggerHidden]
            IEnumerator<object> IEnumerable<object>.GetEnumerator()
            {
                ChartItemIterator iterator;
                if (state == -2 && threadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    iterator = this;
                }
                else
                {
                    iterator = new ChartItemIterator(0);
                    iterator.Chart = Chart;
                }
                return iterator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                // The non-generic form forwards to the generic one, so both follow the same
                // reuse-or-copy rule.
                return ((IEnumerable<object>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Holds the owner and the formatted text so that Report can be passed as a parameterless
        /// Action to the flood protector, which decides whether the log call actually runs.
        /// </summary>
        private sealed class ErrorReporter
        {
            public string message;

            public Chart owner;

            internal void Report()
            {
                LoggerHelper.LogError(owner, message);
            }
        }

        private sealed class IndicatorFactory
        {
            public Chart owner;

            public HashSet<Type> allowedTypes;

            public Func<string, Indicator> indicatorFactory;

            /// <summary>
            /// Returns null when the type resolved for the name is not in allowedTypes, so callers
            /// must handle a null indicator. Otherwise it creates a data provider for that type,
            /// builds the indicator on it, and registers the indicator's panel with the provider.
            /// </summary>
            internal Indicator CreateIndicator(string name)
            {
                Type type = owner.chartSettings.ResolveStrategyType(name);
                if (!allowedTypes.Contains(type))
                {
                    return null;
                }
                IndicatorDataProvider indicatorDataProvider = owner.Core.Engine.CreateDataProvider(type, true);
                Indicator indicator = owner.chartSettings.CreateIndicator(name, indicatorDataProvider);
                // The provider's Panels list is locked while it is checked and added to, so the
                // same panel is never registered twice, even when concurrent callers reach this
                // point.
                lock (indicatorDataProvider.Panels)
                {
                    if (!indicatorDataProvider.Panels.Contains(indicator.Panel))
                    {
                        indicatorDataProvider.Panels.Add(indicator.Panel);
                    }
                }
                return indicator;
            }
        }

        /// <summary>
        /// Starts the redraw loop without awaiting it. Control returns to the caller at the first
        /// delay that does not complete at once, and the loop then continues off the UI context
        /// until the chart is closed.
        /// </summary>
        private void RunRedrawLoop()
        {
            RedrawLoop stateMachine = default(RedrawLoop);
            stateMachine.builder = AsyncVoidMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
        }

        /// <summary>
        /// Starts publishing the history batch without returning a task. The caller regains control
        /// at the first incomplete await, which is StartAsync, and errors inside the body are
        /// logged rather than passed back.
        /// </summary>
        private void HandleHistoryCandles(List<OBVENO.Types.Candle> candles, int barsRequested)
        {
            CandlePublishStateMachine stateMachine = default(CandlePublishStateMachine);
            stateMachine.builder = AsyncVoidMethodBuilder.Create();
            stateMachine.owner = this;
            stateMachine.candles = candles;
            stateMachine.barsRequested = barsRequested;
            stateMachine.state = -1;
            stateMachine.builder.Start(ref stateMachine);
        }

        /// <summary>
        /// Loop state machine. The state field is -1 while running, 0 while suspended on the delay,
        /// and -2 once finished. The awaiter field keeps the pending delay across a suspension.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct RedrawLoop : IAsyncStateMachine
        {
            public int state;

            public AsyncVoidMethodBuilder builder;

            public Chart owner;

            private ConfiguredTaskAwaitable.ConfiguredTaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                // A local copy of the state is used during the pass. The field is updated at the
                // same time whenever the state changes, so a resumed call sees the right value.
                int currentState = state;
                Chart control = owner;
                while (true)
                {
                    try
                    {
                        try
                        {
                            ConfiguredTaskAwaitable.ConfiguredTaskAwaiter delayAwaiter;
                            if (currentState != 0)
                            {
                                // Each pass starts by waiting MaxFpsDelay with
                                // ConfigureAwait(false), so later work runs on a thread-pool
                                // thread and not on the dispatcher. A delay that is already
                                // complete skips the suspension and goes straight on.
                                delayAwaiter = Task.Delay(control.fpsWatcher.MaxFpsDelay).ConfigureAwait(continueOnCapturedContext: false).GetAwaiter();
                                if (!delayAwaiter.IsCompleted)
                                {
                                    currentState = 0;
                                    state = 0;
                                    awaiter = delayAwaiter;
                                    builder.AwaitUnsafeOnCompleted(ref delayAwaiter, ref this);
                                    return;
                                }
                            }
                            else
                            {
                                // Resuming after the delay: the saved awaiter is taken back and
                                // the field is cleared, so it does not hold onto the finished
                                // task, and the state returns to -1.
                                delayAwaiter = awaiter;
                                awaiter = default(ConfiguredTaskAwaitable.ConfiguredTaskAwaiter);
                                currentState = -1;
                                state = -1;
                            }
                            delayAwaiter.GetResult();
                            DialogExtensions2.Touch(control.Dispatcher);
                            // Each of these continue statements skips the rest of the pass and
                            // loops back to another delay. Only a closed chart ends the loop.
                            if (!control.fpsWatcher.IsReadyForDrawing)
                            {
                                continue;
                            }
                            if (control.isClosed)
                            {
                                break;
                            }
                            // A core that is not fully built yet, with no features, parameters or
                            // engine, is waited out rather than treated as an error.
                            if (control.Core?.features == null || control.Core.Parameters == null || control.Core.Engine == null)
                            {
                                continue;
                            }
                            // The pass goes on only when the mouse state reports IsBusy. Otherwise
                            // the recorded events are left in place for a later pass.
                            if (!control.Core.features.GetMouseState().IsBusy())
                            {
                                continue;
                            }
                            control.fpsWatcher.ResetNonInteractiveTimer();
                            bool needsFullRedraw = false;
                            bool needsRedraw = false;
                            bool newCandle = false;
                            bool candlesChanged = false;
                            bool crosshairLocked = false;
                            bool graphicsChanged = false;
                            bool needsInvalidate = false;
                            bool indicatorSelected = false;
                            if (control.Core.features.GetMouseState().IsResized())
                            {
                                control.Core.features.ResetViewport(true);
                            }
                            // The recorded change events are read and then cleared under the mouse
                            // state's SyncRoot. Events added by other threads during the scan are
                            // therefore either handled in this pass or kept for the next one,
                            // never lost in between.
                            lock (control.Core.features.GetMouseState().SyncRoot)
                            {
                                foreach (SyveFen.Chartingg.ChartControl.ChartChangedArgs change in control.Core.features.GetMouseState().ChangedEvents)
                                {
                                    // Candle collection changes and Graphics are checked first in
                                    // their own chain. The chain below still inspects the same
                                    // event, so one change may set flags in both chains.
                                    if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.CandlesAdded
                                        || change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.CandlesInserted
                                        || change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.CandlesRemoved
                                        || change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.CandlesCleared
                                        || change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.Reloaded)
                                    {
                                        candlesChanged = true;
                                    }
                                    else if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.Graphics)
                                    {
                                        graphicsChanged = true;
                                    }
                                    if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.OnQuote && control.Core.Parameters.CrosshairMode == PaintingMode.Locked)
                                    {
                                        crosshairLocked = true;
                                    }
                                    if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.Invalidate)
                                    {
                                        needsRedraw = true;
                                    }
                                    else if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.NewCandleHistory
                                        || change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.NewCandleStrategy)
                                    {
                                        newCandle = true;
                                        needsInvalidate = true;
                                    }
                                    else if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.UpdateCandleHistory)
                                    {
                                        // Updates to the last bar matter only when the newest bar
                                        // is on screen. For example, with 500 candles a
                                        // LastVisibleBarNumber of 499 triggers a redraw, while a
                                        // chart scrolled back to 450 ignores the update.
                                        if (control.Core.Parameters.LastVisibleBarNumber == control.Core.Engine.Candles.Count - 1)
                                        {
                                            needsRedraw = true;
                                        }
                                    }
                                    else if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.AddTickData)
                                    {
                                        needsRedraw = true;
                                    }
                                    else if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.UpdateCurrentCandle)
                                    {
                                        if (control.Core.Parameters.LastVisibleBarNumber == control.Core.Engine.Candles.Count - 1)
                                        {
                                            needsInvalidate = true;
                                        }
                                    }
                                    else if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.UpdateQuote)
                                    {
                                        needsInvalidate = true;
                                    }
                                    else if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.ChartTypeChanged)
                                    {
                                        // A chart type change to FootPrint needs a full redraw.
                                        // Any other target chart type only needs the layout
                                        // invalidated.
                                        if (control.Core.Parameters.BarsType == BarsType.FootPrint)
                                        {
                                            needsFullRedraw = true;
                                        }
                                        else
                                        {
                                            needsInvalidate = true;
                                        }
                                    }
                                    else if (change == SyveFen.Chartingg.ChartControl.ChartChangedArgs.SelectedIndicator)
                                    {
                                        indicatorSelected = true;
                                    }
                                    else if (change != SyveFen.Chartingg.ChartControl.ChartChangedArgs.None)
                                    {
                                        // Any change kind not named above, other than None, falls
                                        // back to a full redraw.
                                        needsFullRedraw = true;
                                    }
                                }
                                control.Core.features.GetMouseState().Reset();
                            }
                            // While the bar manager is hidden, nothing is drawn and the pending
                            // mark is dropped. The first visible pass after that forces
                            // candlesChanged and a full redraw, so the chart is rebuilt when it
                            // reappears.
                            if (!control.barManager.IsVisible)
                            {
                                control.isRedrawPending = false;
                                continue;
                            }
                            if (!control.isRedrawPending)
                            {
                                control.isRedrawPending = true;
                                candlesChanged = true;
                                needsFullRedraw = true;
                            }
                            control.UpdateMarketDepth();
                            // A candle change leads to a full redraw only when candles exist. A
                            // graphics change is handled only when no candle change came in the
                            // same pass, and it recalculates the layout before the full redraw.
                            if (candlesChanged)
                            {
                                if (control.Core.Engine.Candles.HasCandles)
                                {
                                    needsFullRedraw = true;
                                }
                            }
                            else if (graphicsChanged)
                            {
                                control.Core.RecalculateLayout();
                                needsFullRedraw = true;
                            }
                            // When the events produced no flag at all, for example only None or an
                            // UpdateCandleHistory for a bar that is scrolled out of view, the
                            // renderer is not touched.
                            if (!indicatorSelected && !needsFullRedraw && !needsRedraw && !newCandle && !crosshairLocked && !needsInvalidate)
                            {
                                continue;
                            }
                            // A full redraw takes priority over a layout redraw. For a pass with
                            // UpdateQuote and Invalidate, needsInvalidate and needsRedraw are set,
                            // so only the layout redraw flag is raised before the render is
                            // invalidated.
                            if (needsFullRedraw)
                            {
                                control.Core.features.SetFullRedrawPending(needsFullRedraw);
                            }
                            else if (needsInvalidate)
                            {
                                control.Core.features.SetLayoutRedrawPending(true);
                            }
                            // A second reset clears events recorded since the lock was released,
                            // since the render below already covers them.
                            control.Core.features.GetMouseState().Reset();
                            control.chartRenderer.InvalidateRender();
                        }
                        catch (Exception ex)
                        {
                            // Errors from one pass are logged with the exception text as the flood
                            // key, so repeated identical failures are not logged over and over.
                            // The loop then keeps running.
                            ErrorReporter reporter = new ErrorReporter();
                            reporter.owner = control;
                            reporter.message = string.Format(EmbeddedStringLoader.Lookup(1805283723), ex);
                            FloodProtector.NoFloodBy(reporter.message, reporter.Report, null);
                        }
                    }
                    catch (Exception e)
                    {
                        // Only an exception that escapes the logging path reaches this point. It
                        // ends the loop and is handed to the builder.
                        state = -2;
                        builder.SetException(e);
                        return;
                    }
                }
                // Reached only through the break on a closed chart. It marks the machine finished.
                state = -2;
                builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine d)
            {
                builder.SetStateMachine(d);
            }
        }

        /// <summary>
        /// History publishing state machine. State -1 means running, 0 means suspended on
        /// StartAsync, and -2 means done. The awaiter field holds the StartAsync awaiter across the
        /// suspension.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct CandlePublishStateMachine : IAsyncStateMachine
        {
            public int state;

            public AsyncVoidMethodBuilder builder;

            public Chart owner;

            public int barsRequested;

            public List<OBVENO.Types.Candle> candles;

            private TaskAwaiter awaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int currentState = state;
                Chart control = owner;
                try
                {
                    try
                    {
                        try
                        {
                            bool started = false;
                            TaskAwaiter startAwaiter = default(TaskAwaiter);
                            if (currentState != 0)
                            {
                                LoggerHelper.LogInfo(control, EmbeddedStringLoader.Lookup(1805283741), barsRequested);
                                control.AddEndUserLog(BRARIVIA.Localization.Strings.ChartStrategyStoppedOnHistoryDataReloaded);
                                // Each incoming candle is fed to UpdateCandleLevels before the
                                // existing candles are cleared and the series is rebuilt from this
                                // batch.
                                foreach (OBVENO.Types.Candle item in candles)
                                {
                                    control.Core.Engine.UpdateCandleLevels(item);
                                }
                                control.Core.Engine.Candles.Clear();
                                if (control.Core.Engine.isHistorical)
                                {
                                    // In historical mode, candles beginning at or after the time
                                    // frame's CustomEndDate are dropped. The batch then ends
                                    // before that bound.
                                    candles.RemoveAll((OBVENO.Types.Candle d) => d.BeginTime >= control.Core.Parameters.TimeFrame.CustomEndDate);
                                }
                                control.Core.Engine.CreateCandleSeries();
                                if (control.activeTemplate != null)
                                {
                                    // A pending template is applied to the parameters after the
                                    // series is recreated. It is cleared in the finally block
                                    // below once the run is not suspended.
                                    SettingsExtensions2.ApplyChartTemplate(control.Core.Parameters, control.activeTemplate);
                                }
                                if (!control.Core.Engine.HasMarketFeed())
                                {
                                    (control.Core.Engine.Series as CandleProviderAdapter)?.SetRequestId(barsRequested);
                                    // With no market feed, the price step comes from tick size
                                    // times chart scale. For example, a tick size of 0.25 and a
                                    // scale of 4 give a Step of 1.0.
                                    control.Core.Parameters.Step = control.Core.Engine.Instrument.TickSize * control.Core.Parameters.ChartScale;
                                    control.Core.Engine.Series.AddCandles(candles);
                                    // The engine's Candles reference is replaced with the series'
                                    // collection, so later reads see the candles just added.
                                    control.Core.Engine.Candles = control.Core.Engine.Series.OBVENOCandles;
                                    if (!control.Core.Engine.isHistorical && candles.Count > 0)
                                    {
                                        Thread.Sleep(3);
                                        // In live mode with a non-empty batch, the last candle's
                                        // LastTime is stored as pendingTickTime before the
                                        // instrument is subscribed. This ties incoming ticks to
                                        // where the history ends.
                                        control.Core.Engine.pendingTickTime = new DateTime?(candles[candles.Count - 1].LastTime);
                                        control.Core.Engine.SubscribeInstrument();
                                    }
                                }
                                else
                                {
                                    control.Core.Engine.LoadCandles(candles);
                                }
                                control.Core.Engine.SubscribeCandles();
                                if (control.Core.Engine.Candles.Count > 0)
                                {
                                    lock (control.Core.Engine.Candles.SyncRoot)
                                    {
                                        // The last close is read under the collection's SyncRoot.
                                        // It becomes the displayed price, and the view scrolls to
                                        // the newest bar.
                                        control.Core.Engine.scaledPrice = control.Core.Engine.Candles[control.Core.Engine.Candles.Count - 1].Close;
                                    }
                                    control.Core.Engine.lastPriceText = control.Core.Engine.FormatPrice((double)control.Core.Engine.scaledPrice);
                                    control.Core.Parameters.LastVisibleBarNumber = control.Core.Engine.Candles.Count - 1;
                                    // StartAsync is awaited without ConfigureAwait, so the rest
                                    // resumes on the captured context when there is one. A task
                                    // that is already complete skips the suspension.
                                    startAwaiter = control.StartAsync().GetAwaiter();
                                    if (!startAwaiter.IsCompleted)
                                    {
                                        currentState = 0;
                                        state = 0;
                                        awaiter = startAwaiter;
                                        builder.AwaitUnsafeOnCompleted(ref startAwaiter, ref this);
                                        return;
                                    }
                                    started = true;
                                }
                                else
                                {
                                    // With no candles, StartAsync is not run and started stays
                                    // false. Only the state text is set, and the common steps
                                    // below still run.
                                    control.SetState(EmbeddedStringLoader.Lookup(1805283959));
                                }
                            }
                            else
                            {
                                // Resuming after StartAsync: the saved awaiter is restored and
                                // cleared, the state returns to -1, and started is set so that the
                                // task's result and any exception are read.
                                startAwaiter = awaiter;
                                awaiter = default(TaskAwaiter);
                                currentState = -1;
                                state = -1;
                                started = true;
                            }
                            if (started)
                            {
                                // GetResult rethrows a failure from StartAsync, which the catch
                                // below logs, and the price range is then not updated.
                                startAwaiter.GetResult();
                                control.UpdatePriceRange();
                            }
                            // These steps run for both the empty and the non-empty batch: history
                            // is marked as received, a history redraw is flagged, drawing objects
                            // are refreshed, scrolling is capped at the last index, and a Reloaded
                            // draw is requested.
                            control.Core.Parameters.IsReceivedHistoryCandles = true;
                            control.Core.features.SetHistoryRedrawPending(true);
                            control.Core.Engine.DrawingObjects.UpdateAll(control.Core);
                            control.UpdateMaxScroll(control.Core.Engine.Candles.Count - 1, true);
                            control.Core.DrawNow(SyveFen.Chartingg.ChartControl.ChartChangedArgs.Reloaded);
                            // The compare-exchange succeeds only while lastClickIndex is 0, so
                            // OnHistoryLoaded runs once per chart, even if history is reloaded
                            // later or several loads race.
                            if (Interlocked.CompareExchange(ref control.lastClickIndex, 1, 0) == 0)
                            {
                                control.chartViewModel.OnHistoryLoaded();
                            }
                        }
                        catch (Exception ex)
                        {
                            LoggerHelper.LogError(control.chartViewModel, EmbeddedStringLoader.Lookup(1805283908), ex, true);
                        }
                    }
                    finally
                    {
                        // The finally block also runs when the method returns to wait on
                        // StartAsync. In that case the state is 0 and the template is kept until
                        // the resumed run finishes.
                        if (currentState < 0)
                        {
                            control.activeTemplate = null;
                        }
                    }
                    // The menu is re-enabled on the GUI after a finished run, whether it succeeded
                    // or its error was logged. It is not re-enabled while the run is suspended.
                    control.RunOnGui(control.EnableMenu);
                }
                catch (Exception e)
                {
                    state = -2;
                    builder.SetException(e);
                    return;
                }
                state = -2;
                builder.SetResult();
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine d)
            {
                builder.SetStateMachine(d);
            }
        }

        private sealed class GuiDispatchHelper
        {
            public Chart owner;

            public Action action;

            /// <summary>
            /// Skips the action once the owner is disposed, so work queued for the GUI does nothing
            /// after teardown.
            /// </summary>
            internal void InvokeIfAlive()
            {
                if (!owner.isDisposed)
                {
                    action();
                }
            }
        }

        private sealed class PositionPnlUpdater
        {
            public Chart owner;

            public Position position;

            /// <summary>
            /// Fills the chart trader's PnL, entry, flat and average price type from one position.
            /// Any exception is logged instead of thrown.
            /// </summary>
            internal void UpdatePnl()
            {
                ChartTraderViewModel chartTrader = owner.chartViewModel.ChartTrader;
                try
                {
                    // No position, or a volume of zero, counts as flat. All values are cleared and
                    // the price type falls back to Price.
                    if (position == null || position.Volume == decimal.Zero)
                    {
                        chartTrader.PnLValue = null;
                        chartTrader.EntryValue = null;
                        chartTrader.FlatValue = null;
                        chartTrader.AveragePriceValueType = PositionAveragePriceValueTypes.Price;
                        return;
                    }
                    SyveFen.ChartTradingSettings.PnlType pnLMode = owner.Core.tradingContext.TradingSettings.PnLMode;
                    switch (pnLMode)
                    {
                        // A mode not listed here leaves the PnL value, format and prefix as they
                        // were. The entry, flat and price type values below are still updated.
                        default:
                            break;
                        case SyveFen.ChartTradingSettings.PnlType.Money:
                            chartTrader.PnLValue = position.UnrealizedPnL;
                            chartTrader.PnLFormat = EmbeddedStringLoader.Lookup(1805258716);
                            chartTrader.PnLPrefix = position.GetCurrencyString();
                            break;
                        case SyveFen.ChartTradingSettings.PnlType.Ticks:
                            // Tick PnL divides by the absolute volume times the tick cost. For
                            // example, a PnL of 50 on a volume of -2 with a tick cost of 12.5
                            // gives 50 / 25 = 2 ticks.
                            chartTrader.PnLValue = position.UnrealizedPnL / (Math.Abs(position.Volume) * position.Security.TickCost);
                            chartTrader.PnLFormat = EmbeddedStringLoader.Lookup(1805283798);
                            chartTrader.PnLPrefix = string.Empty;
                            break;
                        case SyveFen.ChartTradingSettings.PnlType.Percent:
                            {
                                Portfolio portfolio = position.Portfolio;
                                // The available balance is used when present, otherwise the total
                                // balance. For example, a PnL of 250 on a balance of 10000 gives
                                // 2.5. A balance of zero or less shows 0 instead of dividing.
                                decimal balance = portfolio.BalanceAvailable ?? portfolio.Balance;
                                decimal value = ((balance > 0) ? (position.UnrealizedPnL * new decimal(100) / balance) : decimal.Zero);
                                chartTrader.PnLValue = value;
                                chartTrader.PnLPrefix = EmbeddedStringLoader.Lookup(1805320734);
                                chartTrader.PnLFormat = EmbeddedStringLoader.Lookup(1805283744);
                                break;
                            }
                        case SyveFen.ChartTradingSettings.PnlType.None:
                            chartTrader.PnLValue = null;
                            break;
                    }
                    chartTrader.EntryValue = position.AveragePrice;
                    chartTrader.FlatValue = position.Volume;
                    // A missing average price type becomes the enum's default value.
                    chartTrader.AveragePriceValueType = position.AveragePriceValueType.GetValueOrDefault();
                }
                catch (Exception e)
                {
                    LoggerHelper.LogError(owner.chartViewModel, EmbeddedStringLoader.Lookup(1805283757), e, true);
                }
            }
        }

        private sealed partial class PortfolioFilter
        {
            /// <summary>
            /// Carries the owning chart, a flag and a portfolio predicate together, so they can be
            /// used as one captured state.
            /// </summary>
            public Chart Owner;

            public bool KeepAccountId;

            public Func<Portfolio, bool> PortfolioFilter2;
        }
    }
}
