/*
 * Builds Renko-style bricks from ticks, keeping a top and a bottom price band around the current
 * price. A tick that lands exactly on a band completes the current brick and shifts the bands, so
 * the next tick opens a new brick. A tick that jumps past a band opens a new brick at once. The
 * first tick, and the first tick of a new day, restart the bands from a snapped price.
 */
#nullable disable
using OBVENO.Types;

public sealed class RenkoBrickBuilder : CandleCreator
{
    /// <summary>
    /// Completed means the next tick must open a new brick; Forming means ticks still go into the
    /// current one.
    /// </summary>
    private enum BrickState
    {
        Completed = 0,
        Forming = 1
    }

    private BrickState _state;
    private readonly int _renkoSize;
    private int _topBand;
    private int _bottomBand;
    private readonly object _syncRoot = new object();

    public RenkoBrickBuilder(int renkoSize, decimal tickSize, InstrumentFeed instrumentFeed) : base(tickSize, instrumentFeed)
    {
        _renkoSize = renkoSize;
    }

    public override void OnTick(Tick tick)
    {
        try
        {
            lock (_syncRoot)
            {
                #region First Candle

                // _topBand 0 marks an unstarted builder. The bands are seeded from the
                // second-to-last candle, so seeding waits until it exists.
                if (_topBand == 0 && OBVENOCandles.Count >= 2)
                {
                    Candle previousCandle;

                    lock (OBVENOCandles.SyncRoot)
                    {
                        previousCandle = OBVENOCandles[OBVENOCandles.Count - 2];
                    }

                    // Example with size 10: an up candle closing at 100 gives top 110 and bottom
                    // 80, and a down one closing at 100 gives bottom 90 and top 120.
                    if (previousCandle.Close > previousCandle.Open)
                    {
                        _topBand = previousCandle.Close + _renkoSize;
                        _bottomBand = _topBand - 3 * _renkoSize;
                    }
                    else
                    {
                        _bottomBand = previousCandle.Close - _renkoSize;
                        _topBand = _bottomBand + 3 * _renkoSize;
                    }

                    _state = BrickState.Forming;
                    SetDirectionTopBands(OBVENOCandles.LastCandle.Close);
                }

                #endregion

                if (OBVENOCandles.HasCandles == false || IsNewDay(OBVENOCandles.LastCandle.BeginTime, tick.Time) == true)
                {
                    AddCandle(new Candle(tick.Time, 0));
                    OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = tick.Price;
                    ReplaceLastCandle(OBVENOCandles.LastCandle);
                    _state = BrickState.Forming;

                    // Snaps the price down to a multiple of the brick size and puts the bands one
                    // size either side. Example with size 10: price 1237 gives 1230, with top 1240
                    // and bottom 1220.
                    var half = tick.Price % _renkoSize;
                    var renko = half == _renkoSize ? tick.Price : tick.Price - half;
                    _topBand = renko + _renkoSize;
                    _bottomBand = renko - _renkoSize;
                }
                else
                {
                    if (_state == BrickState.Completed)
                    {
                        AddCandle(new Candle(tick.Time, 0));
                        OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = tick.Price;
                        ReplaceLastCandle(OBVENOCandles.LastCandle);
                        if (IsPriceOutsideBands(tick.Price) == true) SetTopLowBands(tick.Price);
                    }
                    else if (IsPriceOutsideBands(tick.Price) == true)
                    {
                        AddCandle(new Candle(tick.Time, 0));
                        OBVENOCandles.LastCandle.Close = OBVENOCandles.LastCandle.Open = OBVENOCandles.LastCandle.High = OBVENOCandles.LastCandle.Low = tick.Price;
                        ReplaceLastCandle(OBVENOCandles.LastCandle);
                        SetTopLowBands(tick.Price);
                    }

                    // Runs on every later tick, so a tick landing exactly on a band marks the
                    // brick completed, even when a new brick was just opened for that tick.
                    SetDirectionTopBands(tick.Price);
                }

                // The tick is folded into whichever candle is now last, whether new or current.
                OBVENOCandles.LastCandle.CalculateTick(tick);
                UpdateLastCandle(OBVENOCandles.LastCandle);
            }
        }
        catch
        {
        }
    }

    private void SetDirectionTopBands(int price)
    {
        if (price == _topBand || price == _bottomBand)
        {
            _state = BrickState.Completed;
            SetTopLowBands(price);
            return;
        }

        _state = BrickState.Forming;
    }

    private bool IsPriceOutsideBands(int price)
    {
        return price > _topBand || price < _bottomBand;
    }

    private void SetTopLowBands(int price)
    {
        var actualPrice = price;
        // Moves the bands in whole brick steps, at least one step, until the price is back inside,
        // keeping bottom 3 sizes below top. Example with size 10, top 110 and bottom 80: price 125
        // steps to top 120, then 130, ending with bottom 100. Price exactly 110 steps once, to top
        // 120 and bottom 90.
        if (actualPrice >= _topBand)
        {
            do
            {
                _topBand += _renkoSize;
                _bottomBand = _topBand - 3 * _renkoSize;
            } while (actualPrice > _topBand);
        }
        else
        {
            do
            {
                _bottomBand -= _renkoSize;
                _topBand = _bottomBand + 3 * _renkoSize;
            } while (actualPrice < _bottomBand);
        }
    }
}
