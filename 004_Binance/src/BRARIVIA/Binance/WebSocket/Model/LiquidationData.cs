namespace BRARIVIA.Binance.WebSocket.Model
{
	using Newtonsoft.Json;
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Liquidation Order
	/// https://binance-docs.github.io/apidocs/futures/en/#liquidation-order-streams
	/// </summary>
	internal class LiquidationData
	{
		/// <summary>
		/// Type of the websocket event
		/// </summary>
		[DataMember(Order = 1)]
		[JsonProperty("e")]
		public string EventType { get; set; }

		/// <summary>
		/// Order time
		/// </summary>
		[DataMember(Order = 2)]
		[JsonProperty("E")]
		[JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
		public DateTime EventTime { get; set; }

		/// <summary>
		/// Order data
		/// </summary>
		[DataMember(Order = 3)]
		[JsonProperty("o")]
		public LiquidationInfo Data { get; set; }
	}
}
