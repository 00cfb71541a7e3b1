namespace BRARIVIA.Binance.WebSocket.Model
{
	using BRARIVIA.Binance.Common;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Converters;
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Several wire keys differ only by case ("s"/"S", "l"/"L", "n"/"N", "x"/"X", "t"/"T").
	/// Newtonsoft tries an exact-case match first and then falls back to a case-insensitive one. So
	/// dropping one mapping of a pair would let its key fill the other property.
	/// NullValueHandling.Ignore makes a JSON null skip the property rather than fail on a
	/// non-nullable type. An absent key also leaves the property at its default, so Commission
	/// reads 0 and CommissionAsset null when no commission is sent. Only TimeInForce, AveragePrice
	/// and StopPrice can stay null. Enum members read through StringEnumConverter must match the
	/// wire strings, because an unmatched value fails the whole message. OriginalClientOrderId is
	/// never read from the stream; it keeps whatever the code assigns. BidNotional and AskNotional
	/// are held as strings, so nothing numeric is parsed from them here.
	/// </summary>
	internal class FuturesOrderTradeData : IOrderTradeData
	{
		/// <summary>
		/// Symbol of the order
		/// </summary>
		[DataMember(Order = 1)]
		[JsonProperty(PropertyName = "s", NullValueHandling = NullValueHandling.Ignore)]
		public string Symbol { get; set; }

		/// <summary>
		/// Client order id
		/// </summary>
		[DataMember(Order = 2)]
		[JsonProperty(PropertyName = "c", NullValueHandling = NullValueHandling.Ignore)]
		public string NewClientOrderId { get; set; }

		/// <summary>
		/// Original client order ID; This is the ID that should be replaced in a cancel request
		/// </summary>
		[JsonIgnore]
		public string OriginalClientOrderId { get; set; }

		/// <summary>
		/// Side of the order
		/// </summary>
		[DataMember(Order = 3)]
		[JsonProperty(PropertyName = "S", NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(StringEnumConverter))]
		public OrderSides Side { get; set; }

		/// <summary>
		/// Type of the order
		/// </summary>
		[DataMember(Order = 4)]
		[JsonProperty(PropertyName = "o", NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(StringEnumConverter))]
		public OrderTypes Type { get; set; }

		/// <summary>
		/// This can be either "GTC" (Good-'Til-Canceled), "IOC" (Immediate or Cancel), "FOK" (Fill or Kill), or "GTX" (Good-'Til-Crossing)
		/// </summary>
		[DataMember(Order = 5)]
		[JsonProperty(PropertyName = "f", NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(StringEnumConverter))]
		public TimeInForce? TimeInForce { get; set; }

		/// <summary>
		/// Quantity of the order
		/// </summary>
		[DataMember(Order = 6)]
		[JsonProperty(PropertyName = "q", NullValueHandling = NullValueHandling.Ignore)]
		public decimal Quantity { get; set; }

		/// <summary>
		/// Price of the order
		/// </summary>
		[DataMember(Order = 7)]
		[JsonProperty(PropertyName = "p", NullValueHandling = NullValueHandling.Ignore)]
		public decimal Price { get; set; }

		/// <summary>
		/// If the order is partially filled, the average filled price will be supplied
		/// </summary>
		[DataMember(Order = 8)]
		[JsonProperty(PropertyName = "ap", NullValueHandling = NullValueHandling.Ignore)]
		public decimal? AveragePrice { get; set; }

		/// <summary>
		/// Stop price of the order
		/// </summary>
		[DataMember(Order = 9)]
		[JsonProperty(PropertyName = "sp", NullValueHandling = NullValueHandling.Ignore)]
		public decimal? StopPrice { get; set; }

		/// <summary>
		/// Execution type of the order/trade event;
		/// See table: https://binance-docs.github.io/apidocs/futures/en/#event-order-update
		/// </summary>
		[DataMember(Order = 10)]
		[JsonProperty(PropertyName = "x", NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(StringEnumConverter))]
		public ExecutionTypes ExecutionType { get; set; }

		/// <summary>
		/// Status of the order (Filled, Canceled, Expired, etc.)
		/// </summary>
		[DataMember(Order = 11)]
		[JsonProperty(PropertyName = "X", NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(StringEnumConverter))]
		public OrderStatuses OrderStatus { get; set; }

		/// <summary>
		/// Unique ID of the order
		/// </summary>
		[DataMember(Order = 12)]
		[JsonProperty(PropertyName = "i", NullValueHandling = NullValueHandling.Ignore)]
		public long OrderId { get; set; }

		/// <summary>
		/// Quantity of the last filled trade (0 if no trade is filled)
		/// </summary>
		[DataMember(Order = 13)]
		[JsonProperty(PropertyName = "l", NullValueHandling = NullValueHandling.Ignore)]
		public decimal QuantityOfLastFilledTrade { get; set; }

		/// <summary>
		/// Accumulated quantity of filled trades of this order
		/// </summary>
		[DataMember(Order = 14)]
		[JsonProperty(PropertyName = "z", NullValueHandling = NullValueHandling.Ignore)]
		public decimal AccumulatedQuantityOfFilledTrades { get; set; }

		/// <summary>
		/// Price of last filled trade (0 if no trade is filled)
		/// </summary>
		[DataMember(Order = 15)]
		[JsonProperty(PropertyName = "L", NullValueHandling = NullValueHandling.Ignore)]
		public decimal PriceOfLastFilledTrade { get; set; }

		/// <summary>
		/// Commission, will not be returned if no commission
		/// </summary>
		[DataMember(Order = 16)]
		[JsonProperty(PropertyName = "n", NullValueHandling = NullValueHandling.Ignore)]
		public decimal Commission { get; set; }

		/// <summary>
		/// Asset which commission is based on, will not be returned if no commission
		/// </summary>
		[DataMember(Order = 17)]
		[JsonProperty(PropertyName = "N", NullValueHandling = NullValueHandling.Ignore)]
		public string CommissionAsset { get; set; }

		/// <summary>
		/// Time stamp of order update/trade event
		/// </summary>
		[DataMember(Order = 18)]
		[JsonProperty(PropertyName = "T", NullValueHandling = NullValueHandling.Ignore)]
		[JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
		public DateTime TimeStamp { get; set; }

		/// <summary>
		/// Trade ID (or -1, if order is not filled)
		/// </summary>
		[DataMember(Order = 19)]
		[JsonProperty(PropertyName = "t", NullValueHandling = NullValueHandling.Ignore)]
		public long TradeId { get; set; }

		/// <summary>
		/// Notional value of the best bid (or 0, if order is not filled)
		/// </summary>
		[DataMember(Order = 20)]
		[JsonProperty(PropertyName = "b", NullValueHandling = NullValueHandling.Ignore)]
		public string BidNotional { get; set; }

		/// <summary>
		/// Notional value of the best ask (or 0, if order is not filled)
		/// </summary>
		[DataMember(Order = 21)]
		[JsonProperty(PropertyName = "a", NullValueHandling = NullValueHandling.Ignore)]
		public string AskNotional { get; set; }

		/// <summary>
		/// Is this trade the maker side?
		/// </summary>
		[DataMember(Order = 22)]
		[JsonProperty(PropertyName = "m", NullValueHandling = NullValueHandling.Ignore)]
		public bool IsBuyerMaker { get; set; }

		/// <summary>
		/// Is this reduce only? 
		/// </summary>
		[DataMember(Order = 23)]
		[JsonProperty(PropertyName = "R", NullValueHandling = NullValueHandling.Ignore)]
		public bool IsReduceOnly { get; set; }

		/// <summary>
		/// Stop price working type
		/// </summary>
		[DataMember(Order = 24)]
		[JsonProperty(PropertyName = "wt", NullValueHandling = NullValueHandling.Ignore)]
		public string StopPriceWorkingType { get; set; }
	}
}
