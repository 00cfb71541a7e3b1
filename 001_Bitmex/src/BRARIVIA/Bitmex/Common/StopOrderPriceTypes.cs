/*
 * Price sources that a stop order can trigger from.
 */
namespace BRARIVIA.Bitmex.Common
{
	public enum StopOrderPriceTypes
	{
		MarkPrice,
		LastPrice,
		IndexPrice
	}
}
