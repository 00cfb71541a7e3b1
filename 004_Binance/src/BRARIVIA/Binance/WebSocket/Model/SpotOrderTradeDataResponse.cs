namespace BRARIVIA.Binance.WebSocket.Model;

using Binance.Common;
using Communication;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SystemMessages;
using System;
using System.Runtime.Serialization;
using Utils.Common.Extensions;
using Utils.Common.Serialization;

// Spot
//                         {
//                         "e": "executionReport",        // Event type
//                         "E": 1499405658658,            // Event time
//                         "s": "ETHBTC",                 // Symbol
//                         "c": "mUvoqJxFIILMdfAW5iGSOW", // Client order ID
//                         "S": "BUY",                    // Side
//                         "o": "LIMIT",                  // Order type
//                         "f": "GTC",                    // Time in force
//                         "q": "1.00000000",             // Order quantity
//                         "p": "0.10264410",             // Order price
//                         "P": "0.00000000",             // Stop price
//                         "F": "0.00000000",             // Iceberg quantity
//                         "g": -1,                       // OrderListId
//                         "C": null,                     // Original client order ID; This is the ID of the order being canceled
//                         "x": "NEW",                    // Current execution type
//                         "X": "NEW",                    // Current order status
//                         "r": "NONE",                   // Order reject reason; will be an error code.
//                         "i": 4293153,                  // Order ID
//                         "l": "0.00000000",             // Last executed quantity
//                         "z": "0.00000000",             // Cumulative filled quantity
//                         "L": "0.00000000",             // Last executed price
//                         "n": "0",                      // Commission amount
//                         "N": null,                     // Commission asset
//                         "T": 1499405658657,            // Transaction time
//                         "t": -1,                       // Trade ID
//                         "w": true,                     // Is the order on the book?
//                         "m": false,                    // Is this trade the maker side?
//                         "M": false,                    // Ignore
//                         "O": 1499405658657,            // Order creation time
//                         "Z": "0.00000000",             // Cumulative quote asset transacted quantity
//                         "Y": "0.00000000"              // Last quote asset transacted quantity (i.e. lastPrice * lastQty),
//                         "Q": "0.00000000"              // Quote Order Quantity
//                         }

internal class SpotOrderTradeDataResponse : BaseResponse, IOrderTradeData
{
    /// <summary>
    /// The parameterless constructor is the one Json.NET calls when it builds this object from the
    /// stream. The SpotOrder channel tag is therefore fixed before any payload field is read. The
    /// tag does not depend on the "e" event type in the message.
    /// </summary>
    public SpotOrderTradeDataResponse() : base(MessageChannelTypes.SpotOrder) { }

    #region Properties

    [JsonProperty(PropertyName = "e", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 1)]
    public string EventType { get; set; }

    /// <summary>Event time</summary>

    [JsonProperty(PropertyName = "E", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(EpochTimeConverter))]
    [DataMember(Order = 2)]
    public DateTime EventTime { get; set; }

    /// <summary>Symbol</summary>

    [JsonProperty(PropertyName = "s", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 3)]
    public string Symbol { get; set; }

    /// <summary>Client order id</summary>

    [JsonProperty(PropertyName = "c", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 4)]
    public string NewClientOrderId { get; set; }

    /// <summary>Order Side</summary>

    [JsonProperty(PropertyName = "S", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    [DataMember(Order = 5)]
    public OrderSides Side { get; set; }

    /// <summary>Order Type</summary>

    [JsonProperty(PropertyName = "o", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    [DataMember(Order = 6)]
    public OrderTypes Type { get; set; }

    /// <summary>Time in force</summary>

    [JsonProperty(PropertyName = "f", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    [DataMember(Order = 7)]
    public TimeInForce? TimeInForce { get; set; }

    /// <summary>Quantity</summary>

    [JsonProperty(PropertyName = "q", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 8)]
    public decimal Quantity { get; set; }

    /// <summary>Price</summary>

    [JsonProperty(PropertyName = "p", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 9)]
    public decimal Price { get; set; }

    /// <summary>Stop price</summary>

    [JsonProperty(PropertyName = "P", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 10)]
    public decimal? StopPrice { get; set; }

    /// <summary>Iceberg quantity</summary>

    [JsonProperty(PropertyName = "F", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 11)]
    public decimal IcebergQuantity { get; set; }

    /// <summary>OrderListId</summary>
    /// <remarks>Ignore</remarks>

    [JsonProperty(PropertyName = "g", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 12)]
    public string GIgnore { get; set; }

    /// <summary>Original Client order Id</summary>
    /// <remarks>Original Client order Id; This is the ID of the order being canceled</remarks>

    [JsonProperty(PropertyName = "C", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 13)]
    public string OriginalClientOrderId { get; set; }

    /// <summary>Execution Type</summary>

    [JsonProperty(PropertyName = "x", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    [DataMember(Order = 14)]
    public ExecutionTypes ExecutionType { get; set; }

    /// <summary>Order Status</summary>

    [JsonProperty(PropertyName = "X", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    [DataMember(Order = 15)]
    public OrderStatuses OrderStatus { get; set; }

    /// <summary>Order Reject Reason</summary>
    /// <remarks>will be an error code</remarks>

    [JsonProperty(PropertyName = "r", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    [DataMember(Order = 16)]
    public OrderRejectReasons OrderRejectReason { get; set; }

    /// <summary>OrderId</summary>

    [JsonProperty(PropertyName = "i", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 17)]
    public long OrderId { get; set; }

    /// <summary>Quantity of last filled trade</summary>

    [JsonProperty(PropertyName = "l", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 18)]
    public decimal QuantityOfLastFilledTrade { get; set; }

    /// <summary>Accumulated quantity of filled trades on this order</summary>

    [JsonProperty(PropertyName = "z", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 19)]
    public decimal AccumulatedQuantityOfFilledTrades { get; set; }

    /// <summary>Price of last filled trade</summary>
    [JsonProperty(PropertyName = "L", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 20)]
    public decimal PriceOfLastFilledTrade { get; set; }

    /// <summary>Commission Amount</summary>

    [JsonProperty(PropertyName = "n", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 22)]
    public decimal Commission { get; set; }

    /// <summary>Asset on which commission taken</summary>

    [JsonProperty(PropertyName = "N", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 23)]
    public string CommissionAsset { get; set; }

    /// <summary>TimeStamp or Transaction Time</summary>

    [JsonProperty(PropertyName = "T", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(EpochTimeConverter))]
    [DataMember(Order = 24)]
    public DateTime TimeStamp { get; set; }

    /// <summary>TradeId, -1 if the trade was not executed</summary>

    [JsonProperty(PropertyName = "t", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 25)]
    public long TradeId { get; set; }

    /// <summary>Is the order on the book</summary>

    [JsonProperty(PropertyName = "w", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 26)]
    public bool IsOrderWorking { get; set; }

    /// <summary>Is the buyer the market maker</summary>
    [JsonProperty(PropertyName = "m", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 27)]
    public bool IsBuyerMaker { get; set; }

    /// <summary>Ignore</summary>

    [JsonProperty(PropertyName = "M", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 28)]
    public bool IsIgnored { get; set; }

    /// <summary>Order creation time</summary>

    [JsonProperty(PropertyName = "O", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(EpochTimeConverter))]
    [DataMember(Order = 29)]
    public DateTime CreationTime { get; set; }

    /// <summary>Accumulated quantity of assets transacted in this trade (if trade happened)</summary>

    [JsonProperty(PropertyName = "Z", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 30)]
    public decimal CumulativeQuantity { get; set; }

    /// <summary>Quantity of quote asset transacted in this trade (if trade happened)</summary>

    [JsonProperty(PropertyName = "Y", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 31)]
    public decimal LastQuoteQuantity { get; set; }

    /// <summary>Quote Order Quantity</summary>

    [JsonProperty(PropertyName = "Q", NullValueHandling = NullValueHandling.Ignore)]
    [DataMember(Order = 32)]
    public decimal QuoteOrderQuantity { get; set; }

    #endregion
}
