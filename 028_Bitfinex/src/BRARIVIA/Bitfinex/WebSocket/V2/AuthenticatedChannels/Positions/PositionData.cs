/*
 * Common field set for position records. The protected constructor lets each subclass pass its own
 * channel type, and only Amount is a non-nullable number, so every other numeric field may be
 * null.
 */
using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Positions;

internal class PositionData : BaseResponse
{
	protected PositionData(MessageChannelTypes channelType) : base(channelType)
	{
	}

	public string Symbol { get; set; }

	public string Status { get; set; }

	public decimal Amount { get; set; }

	public decimal? BasePrice { get; set; }

	public decimal? MarginFunding { get; set; }

	public int? MarginFundingType { get; set; }

	public decimal? ProfitLoss { get; set; }

	public decimal? ProfitLossPercentage { get; set; }

	public decimal? LiquidationPrice { get; set; }

	public decimal? Leverage { get; set; }
}
