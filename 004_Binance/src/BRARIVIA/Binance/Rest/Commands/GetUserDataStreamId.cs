/*
 * Resolves the user data stream path for each API type: Spot and Margin use userDataStream paths,
 * Futures uses listenKey, and other values throw ArgumentOutOfRangeException.
 */
using System;
using BRARIVIA.Binance.Rest.Common;

#nullable enable

namespace BRARIVIA.Binance.Rest.Commands;

internal class GetUserDataStreamId : BaseCommand<UserDataStreamIdResponse>
{
	#region Overrides of BaseCommand

	public override string GetCommand(ApiTypes apiType)
	{
		return apiType switch
		{
			ApiTypes.Spot => "/api/v3/userDataStream",
			ApiTypes.Margin => "/sapi/v1/userDataStream",
			ApiTypes.Futures => "/fapi/v1/listenKey",
			_ => throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null)
		};
	}

	#endregion
}
