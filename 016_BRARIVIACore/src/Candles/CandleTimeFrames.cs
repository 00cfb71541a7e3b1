/*
 * Candle periods valued by their length in minutes; Weekly is 7 * 1440 = 10080, and Custom is -1.
 */
namespace BRARIVIA.Core.Candles;

public enum CandleTimeFrames
{
    Custom = -1,
    M1 = 1,
    M5 = 5,
    M10 = 10,
    M15 = 15,
    M30 = 30,
    M60 = 60,
    H4 = 4 * 60,
    Daily = 24 * 60,
    Weekly = 7 * Daily
}
