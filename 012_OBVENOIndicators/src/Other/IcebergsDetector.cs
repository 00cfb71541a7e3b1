/*
 * Tracks order-book price levels whose displayed volume reaches a threshold and estimates hidden
 * volume refilled at each level. A template Pattern vets every depth update, and once a level
 * qualifies, a clone of the template is kept per price in PatternEngine.ActivePatterns. Trades at
 * a tracked price add to that clone's running volume. A 50 ms timer then advances each clone's
 * state machine, comparing traded volume with the drop in displayed volume and logging any excess.
 * Clones that report an ended level are removed, which forces a chart redraw. OnRender draws a
 * coloured line and label for each tracked level, holding the same dictionary lock as the timer.
 */
using BRARIVIA.Attributes;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Tools;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Color = System.Drawing.Color;

namespace OBVENO.Indicators.Other;

[FeatureId("IcebergsDetectorTest")]
class IcebergsDetector : Indicator
{
    internal class Trigger
    {
        
    }

    /// <summary>
    /// Per-price state machine: Initializing until the level shows enough volume, then
    /// WaitingTrades until trades arrive, then CollectingTrades while trades keep coming.
    /// </summary>
    internal class Pattern
    {
        public enum States
        {
            Initializing,
            WaitingTrades,
            CollectingTrades
        }

        /// <summary>
        /// Entry threshold. In WaitingTrades, a level with no trades in a tick whose latest volume
        /// is below this ends the pattern.
        /// </summary>
        public decimal MinDepthVolume { get; set; } = 100;
        public States State;
        /// <summary>
        /// In CollectingTrades, a gap in trades longer than this sends the pattern back to
        /// WaitingTrades and adds its estimate to the total.
        /// </summary>
        public int MillisecondsToForget { get; set; } = 3000;

        /// <summary>
        /// Guards trade volume that OnNewTrades adds on the data thread while OnTimer reads it on
        /// the timer thread. MemberwiseClone copies the reference, so every clone shares this lock
        /// object with the template.
        /// </summary>
        private object _syncRoot = new();

        private DateTime _findTime;
        private decimal _baseVolumeMin;
        private decimal _baseVolumeMax;
        private DateTime _belowVolumeTime;
        private DateTime _lastTradeTime;

        /// <summary>
        /// Volume traded since the pattern entered CollectingTrades.
        /// </summary>
        private decimal _totalTradingVolume;
        /// <summary>
        /// Trades added since the last timer tick, reset when a CollectingTrades tick folds them
        /// into the total.
        /// </summary>
        private decimal _currentPeriodVolume;
        /// <summary>
        /// Estimate for the current cycle. _totalIcebergs sums the estimates of finished cycles.
        /// </summary>
        private decimal _icebergs;
        private decimal _totalIcebergs;

        private MarketDataArg _lastDepth;
        /// <summary>
        /// Snapshot taken on every WaitingTrades tick, so it lags _lastDepth by one tick.
        /// </summary>
        private MarketDataArg _lastSavedDepth;
        /// <summary>
        /// Baseline depth from before trades began; depthDiff is measured against it.
        /// </summary>
        private MarketDataArg _beforeIcebergDepth;

        /// <summary>
        /// Returns false when the level is empty, or while Initializing the level is below
        /// MinDepthVolume; PatternEngine drops the pattern on false. Example with MinDepthVolume
        /// 100: volume 150 while Initializing records base volumes, moves to WaitingTrades and
        /// returns true.
        /// </summary>
        public bool MarketDepthChanged(MarketDataArg depth)
        {
            _lastDepth = depth;

            // _lastDepth has already been updated, so even an empty update is what OnTimer
            // compares against.
            if (depth.Volume == 0)
                return false;
            
            if (State == States.Initializing)
            {
                if (depth.Volume >= MinDepthVolume)
                {
                    _findTime = DateTime.Now;
                    _baseVolumeMin = _baseVolumeMax = depth.Volume;
                    State = States.WaitingTrades;

                    return true;
                }

                return false;
            }

            return true;
        }

        public void OnNewTrades(MarketDataArg trade)
        {
            lock(_syncRoot)
                _currentPeriodVolume += trade.Volume;
        }

        /// <summary>
        /// Returns false only from WaitingTrades, when no trades arrived this tick and the latest
        /// depth is below MinDepthVolume; PatternEngine then removes the pattern.
        /// </summary>
        public bool OnTimer()
        {
            switch (State)
            {
                case States.Initializing:
                    return true;
                case States.WaitingTrades:
                    {
                        lock (_syncRoot)
                        {
                            if (_currentPeriodVolume > 0)
                            {
                                // On the first tick there is no snapshot yet, so the pattern keeps
                                // waiting. _currentPeriodVolume is not reset here, so those trades
                                // are counted once collecting starts.
                                if (_lastSavedDepth != null)
                                {
                                    State = States.CollectingTrades;
                                    // The previous tick's snapshot predates the trades, which
                                    // makes it the baseline.
                                    _beforeIcebergDepth = _lastSavedDepth;
                                }
                            }
                            else if (_lastDepth.Volume < MinDepthVolume)
                            {
                                if(_icebergs > 0)
                                    this.LogInfo($"Icebergs {_icebergs}");

                                State = States.Initializing;
                                return false;
                            }
                        }

                        // Сохраняем начальную поставленную заявку, если общее количество на рынке упадет меньше, чем этот объм,
                        // то значит вся заявка поглощена и отмена произведена
                        _lastSavedDepth = _lastDepth;

                        return true;
                    }
                case States.CollectingTrades:
                    {
                        lock (_syncRoot)
                        {
                            if (_currentPeriodVolume > 0)
                            {
                                // Folds this tick's trades into the running total, and stamps the
                                // time used by the forget timeout.
                                _totalTradingVolume += _currentPeriodVolume;
                                _currentPeriodVolume = 0;
                                _lastTradeTime = DateTime.Now;
                            }
                            else if((DateTime.Now - _lastTradeTime).TotalMilliseconds > MillisecondsToForget)
                            {
                                // Забыли про ордер
                                State = States.WaitingTrades;
                            }

                            // Если общее количество заявки уменьшилось меньше, чем пришло новых сделок,
                            // то значит тут добавился айсберг
                            var depthDiff = _beforeIcebergDepth.Volume - _lastDepth.Volume;

                            // Example: baseline 500 and now 450 gives depthDiff 50. With 120
                            // traded, the estimate is min(70, 120) = 70. If the level grew to 550,
                            // depthDiff is -50 and the Min caps the estimate at 120.
                            if (_totalTradingVolume > depthDiff)
                            {
                                _icebergs = Math.Min(_totalTradingVolume - depthDiff, _totalTradingVolume);
                                this.LogInfo($"Icebergs: {_icebergs}. Total vol {_totalTradingVolume}. Prev depth = {_beforeIcebergDepth.Volume}/{_beforeIcebergDepth.DataType}/{_beforeIcebergDepth.Time}. New depth = {_lastDepth.Volume}/{_lastDepth.DataType}/{_lastDepth.Time}");
                            }

                            // Runs in the same tick as the timeout, after one last estimate. It
                            // banks that estimate and clears the baseline and snapshot, so the
                            // next cycle takes fresh ones.
                            if (State == States.WaitingTrades)
                            {
                                _beforeIcebergDepth = _lastSavedDepth = null;
                                _totalTradingVolume = 0;
                                _totalIcebergs += _icebergs;
                                _icebergs = 0;
                            }
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return true;
        }

        /// <summary>
        /// Moves the template back to Initializing before copying it, so the template can vet the
        /// next price and the clone starts clean. The clone keeps the template's settings and
        /// counters.
        /// </summary>
        public Pattern ResetAndClone()
        {
            _findTime = default;
            State = States.Initializing;
            return (Pattern)MemberwiseClone();
        }

        /// <summary>
        /// Builds the state text, then appends the total and current estimates only when they are
        /// positive.
        /// </summary>
        public string GetLabel()
        {
            var label = "";

            switch (State)
            {
                case States.Initializing:
                    label = "Init.";
                    break;
                case States.WaitingTrades:
                    label = "Waiting for trades.";
                    break;
                case States.CollectingTrades:
                    label = "Collecting trades.";
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (_totalIcebergs > 0)
                label += $" Total icebergs:{_totalIcebergs}.";

            if (_icebergs > 0)
                label += $" Current icebergs:{_icebergs}.";

            return label;
        }
    }

    /// <summary>
    /// Maps price to Pattern. A price stays tracked until its pattern returns false from
    /// MarketDepthChanged or OnTimer.
    /// </summary>
    public class PatternEngine
    {
        /// <summary>
        /// Read by the render and timer threads under SyncRoot.
        /// </summary>
        public SyncDictionary<decimal, Pattern> ActivePatterns = new();

        /// <summary>
        /// Template supplied by the constructor. Its settings reach new patterns through
        /// ResetAndClone, so changes affect only levels tracked later.
        /// </summary>
        private readonly Pattern _pattern = new Pattern();

        public PatternEngine(Pattern pattern)
        {
            _pattern = pattern;
        }

        /// <summary>
        /// Example: a depth of 150 at an untracked price with threshold 100 makes the template
        /// return true. The template is then reset and cloned, and the clone gets the same depth
        /// and is stored in WaitingTrades. A tracked price whose update returns false is removed
        /// first, and the template then re-vets that same update.
        /// </summary>
        public void MarketDepthChanged(MarketDataArg depth)
        {
            if (ActivePatterns.TryGetValue(depth.Price, out var pattern))
            {
                if (!pattern.MarketDepthChanged(depth))
                {
                    ActivePatterns.RemoveWhere(t => t.Key == depth.Price);
                }
            }

            if (ActivePatterns.Any(t => t.Key == depth.Price))
                return;

            if (_pattern.MarketDepthChanged(depth))
            {
                var newPattern = _pattern.ResetAndClone();
                newPattern.MarketDepthChanged(depth);
                ActivePatterns[depth.Price] = newPattern;
            }
        }

        /// <summary>
        /// Trades at untracked prices are ignored.
        /// </summary>
        public void OnNewTrades(IEnumerable<MarketDataArg> trades)
        {
            foreach (var trade in trades)
            {
                if (ActivePatterns.TryGetValue(trade.Price, out var pattern))
                {
                    pattern.OnNewTrades(trade);
                }
            }
        }

        /// <summary>
        /// Keys are collected first and removed after the loop, so the dictionary is not changed
        /// while it is being enumerated. Returns true when anything was removed, which drives the
        /// redraw.
        /// </summary>
        public bool OnTimer()
        {
            var toRemove = new List<decimal>();
            lock (ActivePatterns.SyncRoot)
            {
                // Для всех обновляем, если вернули не тру то в список удаления
                foreach (var pattern in ActivePatterns)
                {
                    if (!pattern.Value.OnTimer())
                        toRemove.Add(pattern.Key);
                }
                ActivePatterns.RemoveWhere(t => toRemove.Contains(t.Key));
            }

            return toRemove.Any();
        }
    }

    #region Properties

    /// <summary>
    /// Forward to the template, so new values apply only to levels tracked afterwards.
    /// </summary>
    public decimal MinDepthVolume
    {
        get => _pattern.MinDepthVolume;
        set => _pattern.MinDepthVolume = value;
    }

    public int MillisecondsToForget
    {
        get => _pattern.MillisecondsToForget;
        set => _pattern.MillisecondsToForget = value;

    }

    #endregion
    
    /// <summary>
    /// These initializers set the defaults the indicator starts with, replacing the 3000 ms forget
    /// time declared on Pattern.
    /// </summary>
    private Pattern _pattern = new Pattern
    {
        MinDepthVolume = 100,
        MillisecondsToForget = 5000
    };
    private PatternEngine _patternEngine;
    private System.Threading.Timer _timer;

    public IcebergsDetector() : base(true)
    {
        _patternEngine = new PatternEngine(_pattern);

        DenyToChangePanel = true;
        DataSeries[0].IsHidden = true;

        ((ValueDataSeries)DataSeries[0]).VisualType = VisualMode.Dots;

        EnableCustomDrawing = true;
        Panel = "Chart";
        SubscribeToDrawingEvents(DrawingLayouts.Final);
    }

    /// <summary>
    /// Empty because all work comes from market-data callbacks and the timer, not from per-bar
    /// calculation.
    /// </summary>
    protected override void OnCalculate(int bar, decimal value)
    {
    }

    protected override void OnInitialize()
    {
        // Fires at once and then every 50 ms on a thread-pool thread, so OnTimer runs alongside
        // the data callbacks.
        _timer = new System.Threading.Timer(Timer, null, TimeSpan.Zero, TimeSpan.FromMilliseconds(50));
    }

    protected override void OnDispose()
    {
        // Null-conditional because OnInitialize may not have created the timer.
        _timer?.Dispose();
    }

    protected override void MarketDepthChanged(MarketDataArg depth)
    {
        _patternEngine.MarketDepthChanged(depth);
    }

    protected override void OnNewTrades(IEnumerable<MarketDataArg> trades)
    {
        _patternEngine.OnNewTrades(trades);
    }

    protected override void OnRender(RenderContext context, DrawingLayouts layout)
    {
        // Same lock as PatternEngine.OnTimer, so patterns are not removed mid-draw.
        lock (_patternEngine.ActivePatterns.SyncRoot)
        {
            foreach (var pattern in _patternEngine.ActivePatterns)
            {
                var price = pattern.Key;

                // Levels outside the visible price range are skipped.
                if (price > ChartInfo.PriceChartContainer.High ||
                    price < ChartInfo.PriceChartContainer.Low)
                    continue;
                
                var y = ChartInfo.PriceChartContainer.GetYByPrice(price, false);
                var state = pattern.Value.State;
                var label = pattern.Value.GetLabel();

                var color = Color.FromArgb(179, 129, 225);

                switch (state)
                {
                    case Pattern.States.Initializing:
                        break;
                    case Pattern.States.WaitingTrades:
                        color = Color.FromArgb(138, 38, 230);
                        break;
                    case Pattern.States.CollectingTrades:
                        color = Color.FromArgb(255, 1, 69);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                var pen = new RenderPen(color, 4f);

                // Full-width line at the level, with the label 20 px above it.
                context.DrawLine(pen, 0, y, ChartInfo.PriceChartContainer.Region.Width, y);
                context.DrawString(label, new RenderFont("Arial", 10), color, 0, y - 20);
            }
        }
    }

    /// <summary>
    /// Redraws only when a pattern was removed. State changes without a removal do not force a
    /// redraw here.
    /// </summary>
    private void Timer(object e)
    {
        var changed = _patternEngine.OnTimer();

        if (changed)
        {
            // Перерисовка
            RedrawChart(new RedrawArg(Container.Region) { ForceRedraw = true });
        }
    }
}
