/*
 * Builds candles from ticks, starting a new candle only when price leaves a band around the last
 * close. Each day waits for a start tick, opens a candle at that price, and sets bounds a trend
 * step away on both sides. A tick beyond a bound closes the current candle at the bound and opens
 * the next candle there. The bound in the direction of the move is then a trend step away, and the
 * opposite bound a reversal step away. Ticks inside the bounds are folded into the last candle,
 * all under one lock.
 */
using System;
using OBVENO.Types;

public sealed class TickCandleBuilder : CandleCreator
{
    /// <summary>
    /// Prices strictly beyond these thresholds close the current candle; both are rebuilt after
    /// every breakout.
    /// </summary>
    private int _upperBound;

    private int _lowerBound;

    public int period = 4;

    private readonly object _syncRoot = new object();

    /// <summary>
    /// On a new day, building waits for a tick whose price is a multiple of this value; 0 starts at
    /// the first tick.
    /// </summary>
    private int _startPriceMultiple = 4;

    private int _trendStep = 2;

    private int _reversalStep = 6;

    private bool _isFirstTick = true;

    /// <summary>
    /// Starts true but is cleared on every new day until a qualifying start tick arrives.
    /// </summary>
    private bool _isStarted = true;

    public TickCandleBuilder(int startPriceMultiple, int trendStep, int reversalStep, decimal tickSize, InstrumentFeed feed)
        : base(tickSize, feed)
    {
        _startPriceMultiple = startPriceMultiple;
        _trendStep = trendStep;
        _reversalStep = reversalStep;
    }

    public override void OnTick(Tick tick)
    {
        lock (_syncRoot)
        {
            // Until a tick qualifies, no candle is added for the day, so isNewDay stays true for
            // each following tick. For example, multiple 4 and ticks 101, 103, 104 start the day
            // at 104.
            bool isNewDay = OBVENOCandles.Count == 0 || IsNewDay(OBVENOCandles.LastCandle.BeginTime, tick.Time);

            if (isNewDay)
            {
                _isStarted = false;
            }

            if (!_isStarted)
            {
                if (_startPriceMultiple == 0)
                {
                    _isStarted = true;
                }
                else if (tick.Price % _startPriceMultiple == 0)
                {
                    _isStarted = true;
                }
            }

            if (!_isStarted)
            {
                return;
            }

            if (isNewDay)
            {
                AddCandle(new Candle(tick.Time, 0));

                Candle firstCandle = OBVENOCandles.LastCandle;
                int startPrice = tick.Price;
                firstCandle.Open = startPrice;
                firstCandle.Close = startPrice;
                firstCandle.Low = startPrice;
                firstCandle.High = startPrice;

                // For example, start price 100 with trend step 2 gives bounds 98 and 102, so a
                // tick must reach 103 or 97 to break out.
                _upperBound = tick.Price + _trendStep;
                _lowerBound = tick.Price - _trendStep;
                UpdateLastCandle(OBVENOCandles.LastCandle);
                return;
            }

            // This runs once per instance, on the first tick that is not a new-day tick and finds
            // at least two candles, because bounds are rebuilt from the candle before the last
            // one.
            if (_isFirstTick && OBVENOCandles.Count >= 2)
            {
                _isFirstTick = false;

                Candle previous;
                lock (OBVENOCandles.SyncRoot)
                {
                    previous = OBVENOCandles[OBVENOCandles.Count - 2];
                }

                int close = previous.Close;
                // A close equal to the open counts as a down candle.
                int direction = previous.Close > previous.Open ? 1 : -1;
                _upperBound = close + (direction > 0 ? _trendStep : _reversalStep);
                _lowerBound = close - (direction > 0 ? _reversalStep : _trendStep);
            }

            Candle lastCandle = OBVENOCandles.LastCandle;
            bool isAbove = tick.Price > _upperBound;
            bool isBelow = tick.Price < _lowerBound;

            if (isAbove | isBelow)
            {
                // The close is clamped to the bound, so any gap is not recorded. For example,
                // upper 102 and tick 105 close the candle at 102, and with steps 2 and 6 the new
                // bounds become 104 and 96.
                int price = isAbove ? Math.Min(tick.Price, _upperBound) : Math.Max(tick.Price, _lowerBound);
                int direction = isAbove ? 1 : -1;

                lastCandle.High = isAbove ? price : lastCandle.High;
                lastCandle.Low = isBelow ? price : lastCandle.Low;
                lastCandle.Close = price;

                _upperBound = price + (direction > 0 ? _trendStep : _reversalStep);
                _lowerBound = price - (direction > 0 ? _reversalStep : _trendStep);
                UpdateLastCandle(OBVENOCandles.LastCandle);

                AddCandle(new Candle(tick.Time, 0));
                Candle newCandle = OBVENOCandles.LastCandle;
                newCandle.CalculateTick(tick);
                // These assignments follow CalculateTick, so all four prices end up at the clamped
                // price, whatever the tick price was.
                newCandle.Open = price;
                newCandle.High = price;
                newCandle.Low = price;
                newCandle.Close = price;
                ReplaceLastCandle(OBVENOCandles.LastCandle);
                UpdateLastCandle(OBVENOCandles.LastCandle);
                return;
            }

            // Inside the bounds, the tick only updates the current candle and the bounds stay
            // unchanged.
            OBVENOCandles.LastCandle.CalculateTick(tick);
            UpdateLastCandle(OBVENOCandles.LastCandle);
        }
    }
}
