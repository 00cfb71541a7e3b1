/*
 * Maps account information requests to one path per API type (Spot, Margin or Futures) and throws
 * ArgumentOutOfRangeException for any other value.
 */
using System;
using BRARIVIA.Binance.Rest.Common;

#nullable enable

namespace BRARIVIA.Binance.Rest.Commands;

internal class GetSpotAccountInfo : BaseCommand<GetSpotAccountInfoResponse>
{
	public override string GetCommand(ApiTypes apiType)
	{
		return apiType switch
		{
			ApiTypes.Spot => "/api/v3/account",
			ApiTypes.Margin => "/sapi/v1/margin/account",
			ApiTypes.Futures => "/fapi/v2/account",
			_ => throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null)
		};
	}
}
