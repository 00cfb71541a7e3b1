/*
 * Order book snapshot request whose request weight follows the chosen depth limit. Spot and margin
 * share one path, while futures has its own.
 */
using System;
using Newtonsoft.Json;
using BRARIVIA.Binance.Common;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
	internal class GetDepthSnapshot : BaseCommand<GetDepthSnapshotResponse>
	{
		#region Properties

		/// <summary>
		/// Starts at Limit1000, but this assignment bypasses the property, so Weight stays at the
		/// constructor's 10 until Limit is set.
		/// </summary>
		private MarketDepthLimits _limit = MarketDepthLimits.Limit1000;

		[JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
		public string Symbol { get; set; }

		[JsonProperty(PropertyName = "limit", NullValueHandling = NullValueHandling.Ignore)]
		public MarketDepthLimits Limit
		{
			get => _limit;
			// Every set recomputes Weight from the new limit using the shared market data weight
			// table.
			set
			{
				_limit = value;
				Weight = BaseCommand.CommandsWeights.MarketDataEndpoints(_limit);
			}
		}

		#endregion

		public GetDepthSnapshot() : base(HttpMethods.Get, 10, false)
		{
		}

		public override string GetCommand(ApiTypes apiType)
		{
			switch (apiType)
			{
				case ApiTypes.Spot:
				case ApiTypes.Margin:
					// Unlike the other commands here, these paths carry no leading slash.
					return "api/v3/depth";

				case ApiTypes.Futures:
					return "fapi/v1/depth";

				default:
					throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
			}
		}
	}
}
