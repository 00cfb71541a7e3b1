/*
 * Byte kind of a server data stream; a different type from the Models.SubscriptionTypes flags.
 */
namespace BRARIVIA.Core.Server.MarketData;

public enum SubscriptionTypes : byte
{
    Trade = 0,
    BigTrade = 1,
    Candle = 2,
    VolumeCandle = 3,
    NULL_VALUE = 255
}
