/*
 * Request for the account's open orders on spot, margin or futures. The response is wrapped as an
 * order snapshot holding an OrderData array.
 */
using System;
using BRARIVIA.Binance.Rest.Common;
using BRARIVIA.Binance.Rest.Model.Order;
using Newtonsoft.Json;

namespace BRARIVIA.Binance.Rest.Commands
{
	internal class GetCurrentOpenOrders : BaseCommand<GetCurrentOpenOrdersResponse>
	{
		/// <summary>
		/// Each supported API type has its own path, and any other ApiTypes value throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public override string GetCommand(ApiTypes apiType)
		{
			switch (apiType)
			{
				case ApiTypes.Spot:
					return "/api/v3/openOrders";
				case ApiTypes.Margin:
					return "/sapi/v1/margin/openOrders";
				case ApiTypes.Futures:
					return "/fapi/v1/openOrders";
				default:
					throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
			}
		}
	}

	internal class GetCurrentOpenOrdersResponse : BaseRestResponse
	{
		public GetCurrentOpenOrdersResponse() : base(SystemMessages.MessageChannelTypes.OrderSnapshot, typeof(OrderData[])) { }

		/// <summary>
		/// Typed view over base.Data, whose expected type is set to OrderData[] in the constructor,
		/// so the cast matches what was deserialized.
		/// </summary>
		public OrderData[] Data
		{
			set => base.Data = value;
			get => (OrderData[])base.Data;
		}
	}
}
