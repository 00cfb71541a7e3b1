/*
 * Builds candles from trades against a price band held in _lockedMin and _lockedMax, in steps of
 * Range, which is the contract tick size times the period. A session change centres a band two
 * Range wide. A break outside the band shifts it and sets it to three Range wide. GetIsNewSession
 * moves between InRange and Trend phases, and in the InRange phase it returns true for every
 * trade.
 */
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles.Creators;

public sealed class BtkCandleCreator : TradesCandleCreator
{
    private enum BtkPhase
    {
        InRange,
        Trend
    }

    private readonly decimal _rangeSize;
    private decimal _lockedMax;
    private decimal _lockedMin;
    private bool _reInit;
    private BtkPhase _state;

    public BtkCandleCreator(Contract contract, int period) : base(contract)
    {
        // For example, a tick size of 0.25 and a period of 4 give a Range of 1.0.
        _rangeSize = contract.TickSize * period;

        MaxCandles = 3;
    }

    public decimal Range => _rangeSize;

    protected override bool GetIsNewSession(VolumeCandle lastCandle, Trade trade)
    {
        CheckIfReInitNeeded(lastCandle);

        if (IsNewSession(lastCandle.OpenTime, trade.Time))
        {
            _state = BtkPhase.Trend;

            // Subtracting the remainder puts the middle on a multiple of Range for positive
            // prices. For example, with Range 0.5 and price 101.3, the remainder is 0.3, the
            // middle is 101.0 and the band runs from 100.5 to 101.5.
            var mod = trade.Price % Range;

            var newMiddle = mod == Range ? trade.Price : trade.Price - mod;

            _lockedMax = newMiddle + Range;
            _lockedMin = newMiddle - Range;

            return true;
        }

        var result = false;

        // In the InRange phase every trade gets true. In Trend, only a trade outside the band gets
        // true. IsInRange is true when the price is above _lockedMax or below _lockedMin.
        if (_state == BtkPhase.InRange)
        {
            if (IsInRange(trade.Price))
            {
                LockRange(trade.Price);
            }

            result = true;
        }
        else
        {
            if (IsInRange(trade.Price))
            {
                LockRange(trade.Price);

                result = true;
            }
        }

        // A trade landing exactly on a band edge switches to InRange and shifts the band. Any
        // other trade leaves the phase at Trend.
        CheckIfLocked(trade.Price);

        return result;
    }

    private void CheckIfReInitNeeded(VolumeCandle lastCandle)
    {
        if (!_reInit)
        {
            return;
        }

        _reInit = false;

        if (Candles.Count <= 1)
        {
            return;
        }

        var candle = Candles[Candles.Count - 2];

        if (candle.ClosePrice > candle.OpenPrice)
        {
            _lockedMax = candle.ClosePrice + Range;
            _lockedMin = _lockedMax - 3 * Range;
        }
        else
        {
            _lockedMin = candle.ClosePrice - Range;
            _lockedMax = _lockedMin + 3 * Range;
        }

        _state = BtkPhase.Trend;

        CheckIfLocked(lastCandle.ClosePrice);
    }

    private void CheckIfLocked(decimal price)
    {
        if (price == _lockedMax || price == _lockedMin)
        {
            _state = BtkPhase.InRange;

            LockRange(price);
        }
        else
        {
            _state = BtkPhase.Trend;
        }
    }

    private bool IsInRange(decimal price)
    {
        return price > _lockedMax || price < _lockedMin;
    }

    private void LockRange(decimal price)
    {
        // Moves the band at least one step and keeps it three Range wide. For example, with Range
        // 0.5, a max of 101.5 and price 102.2, the max goes to 102.0 and then to 102.5, and the
        // min becomes 101.0.
        if (price >= _lockedMax)
        {
            do
            {
                _lockedMax += Range;
                _lockedMin = _lockedMax - 3 * Range;
            } while (price > _lockedMax);
        }
        else
        {
            do
            {
                _lockedMin -= Range;
                _lockedMax = _lockedMin + 3 * Range;
            } while (price < _lockedMin);
        }
    }
}
