/*
 * How long an order stays active.
 */
namespace BRARIVIA.Bitmex.Rest.Enums
{
	internal enum OrderTimeInForce
    {
        GoodTillCancel,
        Day,
        ImmediateOrCancel,
        FillOrKill
    }
}
