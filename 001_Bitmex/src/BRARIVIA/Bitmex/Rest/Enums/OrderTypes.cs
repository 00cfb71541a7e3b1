/*
 * Order kinds, covering market, limit, stop, touched and pegged orders.
 */
namespace BRARIVIA.Bitmex.Rest.Enums
{
	internal enum OrderTypes
    {
        Market,
        Limit,
        Stop,
        StopLimit,
        MarketIfTouched,
        LimitIfTouched,
        MarketWithLeftOverAsLimit,
        Pegged
    }
}
