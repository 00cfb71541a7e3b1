/*
 * Exchange information request. Spot and margin map to the same api/v3 path, futures maps to fapi,
 * and any other API type throws ArgumentOutOfRangeException.
 */
using System;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
	internal class GetExchangeInfo : BaseCommand<ExchangeInfoResponse>
	{
		public override string GetCommand(ApiTypes apiType)
		{
			switch (apiType)
			{
				case ApiTypes.Spot:
				case ApiTypes.Margin:
					return "/api/v3/exchangeInfo";
				case ApiTypes.Futures:
					return "/fapi/v1/exchangeInfo";
				default:
					throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
			}
		}
	}
}
