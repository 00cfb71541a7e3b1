/*
 * Deserialization shape for one futures position entry, mapping JSON fields onto decimal, bool and
 * enum properties. The position side is read from its enum name through StringEnumConverter. The
 * isolated flag can be filled from either the "isolated" or the "marginType" field.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BRARIVIA.Binance.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
	internal class FuturesPositionData
	{
		[JsonProperty(PropertyName = "symbol")] public string Symbol { get; set; }

		[JsonProperty(PropertyName = "leverage")]
		public decimal Leverage { get; set; }

		[JsonProperty(PropertyName = "isolated")]
		public bool Isolated { get; set; }

		[JsonProperty(PropertyName = "unrealizedProfit")]
		public decimal UnrealizedProfit { get; set; }

		[JsonProperty(PropertyName = "entryPrice")]
		public decimal EntryPrice { get; set; }

		[JsonProperty(PropertyName = "positionAmt")]
		public decimal PositionAmt { get; set; }

		[JsonProperty(PropertyName = "markPrice")]
		public decimal MarkPrice { get; set; }

		[JsonProperty(PropertyName = "initialMargin")]
		public decimal? InitialMargin { get; set; }

		[JsonProperty(PropertyName = "liquidationPrice")]
		public decimal LiquidationPrice { get; set; }

		[JsonProperty(PropertyName = "maintMargin")]
		public decimal? MaintMagrin { get; set; }

		[JsonProperty(PropertyName = "isolatedWallet")]
		public decimal IsolatedWallet { get; set; }

		[JsonProperty(PropertyName = "positionSide")]
		[JsonConverter(typeof(StringEnumConverter))]
		public PositionSides PositionSide { get; set; }

		[JsonProperty(PropertyName = "marginType")]
		public string MarginType
		{
			get => Isolated ? "isolated" : "cross";
			set => Isolated = value == "isolated";
		}
	}
}
