/*
 * Wraps the recent-rebate reply, telling the base class to expect a RebateRecentData array and
 * exposing that array typed.
 */
using BRARIVIA.Binance.Rest.Common;

#nullable enable

namespace BRARIVIA.Binance.Rest.Commands;

internal class GetRebateRecentResponse : BaseRestResponse
{
	public GetRebateRecentResponse() : base(SystemMessages.MessageChannelTypes.GetRebateRecentResponse, typeof(RebateRecentData[])) { }

	public RebateRecentData[]? Data
	{
		get => (RebateRecentData[]?)base.Data;
		set => base.Data = value;
	}
}
