/*
 * Turns aggregated volume candles into a synthetic tick-by-tick trade stream. GenerateTrades
 * yields each candle's trades from GetTrades. GetTrades sorts cloned price levels by price, emits
 * a trade at the open price, walks the levels with GetIndexElement for the middle trades, and ends
 * on the close price. Each BuildTrade call uses up one tick and part of one side's volume on the
 * cloned level it is given. GetIndexElement reads those remaining tick counts to pick the next
 * level, so the two must alternate in this order.
 */
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common;
using Utils.Common.Collections;

internal sealed class TradeGenerator
{
    /// <summary>
    /// Seeded from the millisecond part of the current time, so the seed lies in 0–999 and trade
    /// volumes vary between runs.
    /// </summary>
    private readonly Random _rnd = new Random((DateTime.Now.Millisecond));

    public IEnumerable<Trade> GenerateTrades(IEnumerable<VolumeCandle> sourceCandles)
    {
        foreach (VolumeCandle candle in sourceCandles)
            foreach (Trade trade in GetTrades(candle))
                yield return trade;
    }

    private IEnumerable<Trade> GetTrades(VolumeCandle candle)
    {
        // Levels are sorted ascending by price, so a step of ±1 in the index moves one price
        // level; BuildTrade mutates these clones.
        PriceInfo[] ordered = candle.PriceInfos.OrderBy(x => x.Price).Select(x => x.Clone()).ToArray();
        // Smallest volume step; if GetDigits returns 2, this is 0.01, and every generated volume
        // is a whole multiple of it.
        decimal minVolume = (decimal) Math.Pow(10, -candle.Volume.GetDigits());
        int startIndex = ordered.BinarySearchIndexOfKey(x => x.Price, candle.OpenPrice, Comparer<decimal>.Default);
        int endIndex = ordered.BinarySearchIndexOfKey(x => x.Price, candle.ClosePrice, Comparer<decimal>.Default);
        int ticks = candle.Ticks;
        TimeSpan span = TimeSpan.FromMinutes(1);
        // One minute split evenly across the candle's ticks; for example, 60 ticks gives
        // 600,000,000 / 60 = 10,000,000 TimeSpan ticks, one second between trades.
        long spanElement = span.Ticks / ticks;
        // When the candle closes higher the walk starts downward, away from the close, and the
        // reverse when it does not.
        int iterationDirection = candle.ClosePrice > candle.OpenPrice ? -1 : 1;
        DateTime createTime = candle.OpenTime;
        int index = startIndex;
        yield return BuildTrade(candle.Contract, createTime, ordered[index], minVolume);

        if (candle.Ticks == 1)
            yield break;

        // Yields ticks − 2 middle trades, so with the opening and closing trades a candle with
        // Ticks ≥ 2 produces exactly Ticks trades.
        for (int i = 2; i <= ticks - 1; i++)
        {
            createTime = createTime.AddTicks(spanElement);
            index = GetIndexElement(ordered, index, endIndex, ref iterationDirection);

            PriceInfo priceInfo = ordered[index];
            yield return BuildTrade(candle.Contract, createTime, priceInfo, minVolume);
        }

        // The closing trade reuses the last middle trade's time instead of advancing it.
        index = endIndex;
        yield return BuildTrade(candle.Contract, createTime, ordered[index], minVolume);
    }

    /// <summary>
    /// Steps from startIndex in iterationDirection and reverses at the array ends until it lands on
    /// a level with ticks left, then returns that index. The direction is passed by ref so the next
    /// call continues the same sweep.
    /// </summary>
    private int GetIndexElement(PriceInfo[] sequence, int startIndex, int target, ref int iterationDirection)
    {
        while (true)
        {
            if (sequence.Length == 1)
                return startIndex;
            int tmpIndex = startIndex + iterationDirection;
            if (tmpIndex < 0 || tmpIndex >= sequence.Length)
            {
                iterationDirection = -iterationDirection;
                tmpIndex = startIndex + iterationDirection;
            }

            PriceInfo tmpInfo = sequence[startIndex];
            if (startIndex != target)
            {
                if (tmpInfo.Ticks == 1)
                {
                    // A level on its last tick at either array edge is stayed on; elsewhere the
                    // direction is turned away from the target.
                    if (startIndex == 0 || startIndex == sequence.Length - 1)
                        tmpIndex = startIndex;
                    else
                    {
                        if (startIndex > target)
                            iterationDirection = 1;
                        else if (startIndex < target)
                            iterationDirection = -1;
                        else
                            throw new Exception("Неожиданное");
                        // If the next level in that direction has no ticks left, reverse and stay
                        // on the current level for this pass.
                        if (sequence[startIndex + iterationDirection].Ticks == 0)
                        {
                            iterationDirection = -iterationDirection;
                            tmpIndex = startIndex;
                        }
                        else
                        {
                            tmpIndex = startIndex + iterationDirection;
                        }
                    }
                }
            }

            if (tmpIndex == target)
            {
                PriceInfo tmpInfo2 = sequence[tmpIndex];

                // A target with one tick left is stepped onto and passed over, keeping that tick
                // for the closing trade that GetTrades builds at endIndex.
                if (tmpInfo2.Ticks == 1)
                {
                    startIndex = tmpIndex;
                    continue;
                }

                // With two ticks left at the target, search the opposite way from startIndex for
                // the nearest level with ticks; if one is found, jump there and reverse the
                // direction.
                if (tmpInfo2.Ticks == 2)
                {
                    int oldIndex = startIndex;

                    while (true)
                    {
                        int tmp = oldIndex - iterationDirection;
                        if (tmp < 0 || tmp >= sequence.Length)
                            break;
                        if (sequence[tmp].Ticks != 0)
                        {
                            iterationDirection = -iterationDirection;
                            tmpIndex = tmp;
                            break;
                        }
                        oldIndex = tmp;
                    }
                }

            }

            if (startIndex != tmpIndex && startIndex != target)
            {
                if (tmpInfo.Ticks > sequence[tmpIndex].Ticks)
                    tmpIndex = startIndex;
            }


            if (sequence[tmpIndex].Ticks != 0)
            {
                return tmpIndex;
            }


            startIndex = tmpIndex;
        }
    }

    private Trade BuildTrade(Contract contract, DateTime createTime, PriceInfo tmp, decimal minVolume)
    {
        TradeDirections direction = TradeDirections.Between;
        int s = tmp.Ticks;
        int ele = 0;
        if (tmp.AskVolume > decimal.Zero)
            ele++;
        if (tmp.BidVolume > decimal.Zero)
            ele++;
        if (tmp.BetweenVolume > decimal.Zero)
            ele++;
        // When one tick remains, or the remaining ticks equal the number of non-empty sides, the
        // trade takes the chosen side's whole volume so that side is emptied.
        bool sorl = s == 1 || s == ele;


        // Upper bound in minVolume units, twice the level's average volume per remaining tick;
        // Volume 10, Ticks 5 and minVolume 1 give 4, so Next(1, 4) yields 1 to 3 units.
        decimal o = tmp.Volume / tmp.Ticks * 2 / minVolume;
        decimal maxVolume = o > int.MaxValue ? int.MaxValue : o;
        decimal volume = _rnd.Next(1, (int)maxVolume) * minVolume;

        // The trade takes the side with the most remaining volume. Ties go to between or sell.
        if (tmp.AskVolume > tmp.BidVolume)
        {
            if (tmp.AskVolume > tmp.BetweenVolume)
            {
                direction = TradeDirections.Buy;
                if (volume > tmp.AskVolume || sorl)
                    volume = tmp.AskVolume;
                tmp.AskVolume -= volume;
            }
            else
            {
                direction = TradeDirections.Between;
                if (volume > tmp.BetweenVolume || sorl)
                    volume = tmp.BetweenVolume;
                tmp.BetweenVolume -= volume;
            }
        }
        else if (tmp.BidVolume > tmp.BetweenVolume)
        {
            direction = TradeDirections.Sell;
            if (volume > tmp.BidVolume || sorl)
                volume = tmp.BidVolume;
            tmp.BidVolume -= volume;
        }
        else
        {
            direction = TradeDirections.Between;
            if (volume > tmp.BetweenVolume || sorl)
                volume = tmp.BetweenVolume;
            tmp.BetweenVolume -= volume;
        }

        // Each trade uses up one tick of the level, and GetIndexElement reads that count to choose
        // where to go next.
        tmp.Ticks -= 1;

        return new Trade
        {
            Contract = contract,
            Time = createTime,
            Direction = direction,
            Price = tmp.Price,
            Volume = volume
        };
    }
}
