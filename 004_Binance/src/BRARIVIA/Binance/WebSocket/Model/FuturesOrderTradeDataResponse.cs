namespace BRARIVIA.Binance.WebSocket.Model
{
	using Newtonsoft.Json;
	using BRARIVIA.Binance.SystemMessages;
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Order trade data (Futures market)
	/// </summary>
	internal class FuturesOrderTradeDataResponse : BaseResponse
	{
		/// <summary>
		/// The channel is fixed to FuturesOrder here rather than read from the payload, so every
		/// instance is tagged the same way. The outer "T" is the transaction time and is separate
		/// from the "T" of the nested "o" object.
		/// </summary>
		public FuturesOrderTradeDataResponse() : base(MessageChannelTypes.FuturesOrder) { }

		/// <summary>
		/// Type of the websocket event
		/// </summary>
		[DataMember(Order = 1)]
		[JsonProperty(PropertyName = "e", NullValueHandling = NullValueHandling.Ignore)]
		public string EventType { get; set; }

		/// <summary>
		/// Event time
		/// </summary>
		[DataMember(Order = 2)]
		[JsonProperty(PropertyName = "E", NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
		public DateTime EventTime { get; set; }

		/// <summary>
		/// Transaction time
		/// </summary>
		[DataMember(Order = 3)]
		[JsonProperty(PropertyName = "T", NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
		public DateTime TimeStamp { get; set; }

		/// <summary>
		/// Order trade data
		/// </summary>
		[DataMember(Order = 4)]
		[JsonProperty(PropertyName = "o", NullValueHandling = NullValueHandling.Ignore)]
		public FuturesOrderTradeData OrderTradeData { get; set; }
	}
}
