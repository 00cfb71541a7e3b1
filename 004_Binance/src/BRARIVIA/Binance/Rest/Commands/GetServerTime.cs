/*
 * Chooses the server time path per API type: Spot and Margin share one endpoint, Futures has its
 * own, and any other value throws ArgumentOutOfRangeException.
 */
using System;
using BRARIVIA.Binance.Rest.Common;

#nullable enable

namespace BRARIVIA.Binance.Rest.Commands;

internal class GetServerTime : BaseCommand<UserDataStreamIdResponse>
{
	#region Overrides of BaseCommand

	public override string GetCommand(ApiTypes apiType)
	{
		return apiType switch
		{
			ApiTypes.Spot or ApiTypes.Margin => "/api/v3/time",
			ApiTypes.Futures => "/fapi/v1/time",
			_ => throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null)
		};
	}

	#endregion
}
