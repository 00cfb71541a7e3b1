/*
 * Shared field set for order records. The protected constructor makes each subclass choose its own
 * channel type, as Snapshot and Update do.
 */
using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders;

internal class OrderResponseBase : BaseResponse
{
	protected OrderResponseBase(MessageChannelTypes channelType) : base(channelType)
	{
	}

	/// <summary>
	/// OrderId, Amount and Price are non-nullable, so they always hold a value. The other numeric
	/// fields may be null.
	/// </summary>
	public long OrderId { get; set; }

	public long? GroupId { get; set; }

	public long? ClientOrderId { get; set; }

	public string Symbol { get; set; }

	public long? MtsCreate { get; set; }

	public long? MtsUpdate { get; set; }

	public decimal Amount { get; set; }

	public decimal? AmountOriginal { get; set; }

	public string Type { get; set; }

	public string TypePrev { get; set; }

	public decimal Price { get; set; }

	public decimal? PriceAverage { get; set; }

	public decimal? PriceTrailing { get; set; }

	public decimal? PriceAuxiliaryLimit { get; set; }

	public long? PlacedId { get; set; }

	public string Notify { get; set; }

	public OrderFlags? Flags { get; set; }
}
