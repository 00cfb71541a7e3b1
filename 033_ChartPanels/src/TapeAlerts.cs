/*
 * Formats signed levels as sign strings, merges signed levels, and turns a BigTrade into a
 * ValidationMessage for a smart tape alert type. An empty ValidationMessage means no alert. Bid,
 * Ask and cumulative alerts go through Match and IsMatch, which test a value against a range whose
 * zero upper bound means unbounded. The Best_* alerts compare the volumes of the trade's new best
 * quotes against yellowMin and yellowMax in the same way.
 */
using System;
using System.Linq;
using OBVENO.DataFeedsCore;
using OBVENO.Types;
using BRARIVIA.Platform.ViewModels.SmartTape;
using Utils.Common;

internal static class TapeAlerts
{
    /// <summary>
    /// Возвращает строку, состоящую из повторяющегося символа <see cref="char"/>.
    /// </summary>
    public static string FormatSign(int level)
    {
        if (level == 0)
        {
            return string.Empty;
        }

        var symbol = level > 0 ? '+' : '-';

        var count = level.Abs();

        // Up to ten steps are shown as repeated symbols, and larger magnitudes as the symbol
        // followed by the count: 3 gives "+++", -12 gives "-12".
        return count <= 10 
            ? Enumerable.Repeat(symbol, count).Join(string.Empty) 
            : $"{symbol}{count}";
    }

    /// <summary>
    /// Adds two levels only when they share a sign; a zero argument yields the other one, and
    /// opposite signs keep a: (2, 3) gives 5, (-2, -3) gives -5, (3, -2) gives 3.
    /// </summary>
    public static int CombineSigned(int a, int b)
    {
        if (a == 0) return b;

        if (b == 0) return a;

        if (a > 0 && b > 0) return b + a;

        if (a > 0 && b < 0) return a;

        if (a < 0 && b < 0) return b + a;

        if (a < 0 && b > 0) return a;

        return 0;
    }

    public static ValidationMessage BuildTapeAlert(
        this BigTrade trade,
        SmartTapeAlertType alertType,
        decimal gray,
        decimal yellowMin,
        decimal yellowMax,
        decimal bestAskMin,
        bool isPlaySoundAlerts)
    {
        // Zero for both yellow bounds means no alert is set up, so an empty message returns before
        // alertType is examined; an out-of-range type does not throw in that case.
        if (yellowMin == 0 && yellowMax == 0)
        {
            return new ValidationMessage();
        }

        // Проверяем сделку по условиям алерта.

        var type = trade.Direction;

        switch (alertType)
        {
            // Bid alerts react only to sell trades and Ask alerts only to buy trades; other
            // directions fall through to the empty message.
            case SmartTapeAlertType.Bid:
                if (type == TradeDirection.Sell)
                {
                    // Arguments land in Match as min = gray, minMinus = yellowMin, max = yellowMax
                    // and value = bestAskMin, so the range test is made on bestAskMin.
                    if (Match(trade, gray, yellowMin, yellowMax, bestAskMin, isPlaySoundAlerts, "Bid", out var alert))
                    {
                        return alert;
                    }
                }
                break;

            case SmartTapeAlertType.Ask:
                if (type == TradeDirection.Buy)
                {
                    if (Match(trade, gray, yellowMin, yellowMax, bestAskMin, isPlaySoundAlerts, "Ask", out var alert))
                    {
                        return alert;
                    }
                }
                break;

            case SmartTapeAlertType.CumulativeTrade:
                // Cumulative trades are tested in either direction and get no side prefix in the
                // text.
                if (Match(trade, gray, yellowMin, yellowMax, bestAskMin, isPlaySoundAlerts, string.Empty, out var alert1))
                {
                    return alert1;
                }
                break;

            case SmartTapeAlertType.Best_Ask:
                // A zero yellowMax removes the upper bound on the best-quote volume.
                if (trade.NewAsk.Volume >= yellowMin)
                {
                    if (trade.NewAsk.Volume <= yellowMax || yellowMax == 0M)
                    {
                        return new ValidationMessage($"Ask = {trade.NewAsk.Volume} >= {yellowMin}", isPlaySoundAlerts, ValidationMessage.Severity.AskBestAsk4);
                    }
                }
                break;

            case SmartTapeAlertType.Best_Bid:
                if (trade.NewBid.Volume >= yellowMin)
                {
                    if (trade.NewBid.Volume <= yellowMax || yellowMax == 0M)
                    {
                        return new ValidationMessage($"Bid = {trade.NewBid.Volume} >= {yellowMin}", isPlaySoundAlerts, ValidationMessage.Severity.BidBestBid2);
                    }
                }
                break;

            case SmartTapeAlertType.Best_BidAsk:
                // Both sides in range give the combined alert; otherwise the ask side is tried
                // alone, then the bid side. With yellowMin 100, yellowMax 0, ask 150 and bid 50,
                // the result is the Ask alert.
                if (trade.NewAsk.Volume >= yellowMin)
                {
                    if (trade.NewAsk.Volume <= yellowMax || yellowMax == 0M)
                    {
                        if (trade.NewBid.Volume >= yellowMin)
                        {
                            if (trade.NewBid.Volume <= yellowMax || yellowMax == 0M)
                            {
                                return new ValidationMessage($"Bid(best) >= {trade.NewBid.Volume} Ask(best) >= {trade.NewAsk.Volume} >= {yellowMin}", isPlaySoundAlerts, ValidationMessage.Severity.Bid_AskBestBid_Ask_9);
                            }
                        }
                    }
                }

                if (trade.NewAsk.Volume >= yellowMin)
                {
                    if (trade.NewAsk.Volume <= yellowMax || yellowMax == 0M)
                    {
                        return new ValidationMessage($"Ask = {trade.NewAsk.Volume} >= {yellowMin}", isPlaySoundAlerts, ValidationMessage.Severity.AskBestAsk4);
                    }
                }

                if (trade.NewBid.Volume >= yellowMin)
                {
                    if (trade.NewBid.Volume <= yellowMax || yellowMax == 0M)
                    {
                        return new ValidationMessage($"Bid = {trade.NewBid.Volume} >= {yellowMin}", isPlaySoundAlerts, ValidationMessage.Severity.BidBestBid2);
                    }
                }
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(alertType), alertType, string.Empty);
        }

        return new ValidationMessage();
    }

    private static bool Match(
        BigTrade trade,
        decimal min,
        decimal minMinus,
        decimal max,
        decimal value,
        bool isPlaySoundAlerts,
        string setting,
        out ValidationMessage alert)
    {
        if (!IsMatch(minMinus, max, value))
        {
            alert = null;

            return false;
        }

        string description;

        // A zero max leaves the upper bound out of the text: minMinus 100, min 5 and a Buy trade
        // give "100 >= 5 Buy".
        if (max == 0)
        {
            description = $"{minMinus} >= {min} {trade.Direction}";
        }
        else
        {
            description = $"{minMinus} >= {max} >= {min} {trade.Direction}";
        }

        // A non-blank setting is prefixed with a dash, as in "Bid-..."; every alert built here has
        // severity Bid1 whatever the side.
        if (!setting.IsNullOrWhiteSpace())
        {
            description = $"{setting}-{description}";
        }

        alert = new ValidationMessage(description, isPlaySoundAlerts, ValidationMessage.Severity.Bid1);

        return true;
    }

    private static bool IsMatch(decimal min, decimal max, decimal value)
    {
        // Value must be positive and at least min, and at most max unless max is zero: min 10, max
        // 0 and value 15 match, while value 0 never matches.
        var exceed = value > 0 && value >= min;

        return exceed && (value <= max || max == 0);
    }
}
