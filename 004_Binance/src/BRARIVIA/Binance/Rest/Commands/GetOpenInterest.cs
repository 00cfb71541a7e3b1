/*
 * Open interest request for a futures symbol, sent as GET with weight 1 and the third base flag
 * false. It is marked as a common command type.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
	internal class GetOpenInterest : BaseCommand<GetOpenInterestResponse>
	{
		[DataMember(Order = 1)]
		[JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
		public string Symbol { get; set; }


		[DataMember(Order = 2)]
		[JsonProperty(PropertyName = "recvWindow", NullValueHandling = NullValueHandling.Ignore)]
		public long? ReceiveWindow { get; set; }


		public GetOpenInterest() : base(HttpMethods.Get, 1, false)
		{
			// Replaces whatever CommandType the base constructor assigned with Common.
			CommandType = CommandType.Common;
		}

		/// <summary>
		/// Futures maps to its path, and every other value throws from the discard arm.
		/// </summary>
		public override string GetCommand(ApiTypes apiType) => apiType switch
		{
			ApiTypes.Futures => "/fapi/v1/openInterest",

			_ => throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null)
		};
	}
}
