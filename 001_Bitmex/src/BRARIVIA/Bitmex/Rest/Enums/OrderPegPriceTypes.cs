/*
 * Reference prices that a pegged order can follow.
 */
namespace BRARIVIA.Bitmex.Rest.Enums
{
	internal enum OrderPegPriceTypes
    {
        LastPeg,
        MidPricePeg,
        MarketPeg,
        PrimaryPeg,
        TrailingStopPeg
    }
}
