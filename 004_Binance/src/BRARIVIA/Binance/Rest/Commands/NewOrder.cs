/*
 * Describes one order-placement request as JSON-mapped properties and resolves its route for each
 * API type. Each property is written under the exchange's parameter name. Nullable values that are
 * null are dropped, so only the options a caller supplies are sent. The constructor fixes the HTTP
 * method to POST and tags the command as an order. GetCommand then picks one of three routes.
 */
namespace BRARIVIA.Binance.Rest.Commands;

using System;
using System.Runtime.Serialization;

using Common;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using BRARIVIA.Binance.Common;

internal class NewOrder : BaseCommand<OrderRestResponse>
{
    public NewOrder() : base(HttpMethods.Post, 1, true)
    {
        // CommandType is not among the base constructor arguments, so it is assigned after the
        // base call.
        CommandType = CommandType.Order;
    }

    [DataMember(Order = 1)]
    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol { get; set; }

    /// <summary>
    /// Side is a non-nullable enum, so NullValueHandling.Ignore never drops it. An unset Side is
    /// still sent, carrying the enum's zero value through StringEnumConverter.
    /// </summary>
    [DataMember(Order = 2)]
    [JsonProperty(PropertyName = "side", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    public OrderSides Side { get; set; }

    [DataMember(Order = 3)]
    [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    public OrderTypes Type { get; set; }

    [DataMember(Order = 4)]
    [JsonProperty(PropertyName = "timeInForce", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    public TimeInForce? TimeInForce { get; set; }

    /// <summary>
    /// Quantity is a non-nullable decimal, so it is always written, as 0 when unset. Price below is
    /// nullable and is left out when null.
    /// </summary>
    [DataMember(Order = 5)]
    [JsonProperty(PropertyName = "quantity", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(DecimalStringConverter))]
    public decimal Quantity { get; set; }

    [DataMember(Order = 6)]
    [JsonProperty(PropertyName = "price", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(DecimalStringConverter))]
    public decimal? Price { get; set; }

    [DataMember(Order = 7)]
    [JsonProperty(PropertyName = "newClientOrderId", NullValueHandling = NullValueHandling.Ignore)]
    public string NewClientOrderId { get; set; }

    [DataMember(Order = 8)]
    [JsonProperty(PropertyName = "stopPrice", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(DecimalStringConverter))]
    public decimal? StopPrice { get; set; }


    [DataMember(Order = 9)]
    [JsonProperty("icebergQty", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(DecimalStringConverter))]
    public decimal? IcebergQuantity { get; set; }

    /// <summary>
    /// Like Side and Type, this non-nullable enum is always serialized, so every request carries a
    /// response type even if the caller never sets one.
    /// </summary>
    [DataMember(Order = 10)]
    [JsonProperty("newOrderRespType", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    public NewOrderResponseTypes NewOrderResponseType { get; set; }

    [DataMember(Order = 11)]
    [JsonProperty(PropertyName = "recvWindow", NullValueHandling = NullValueHandling.Ignore)]
    public long? ReceiveWindow { get; set; }


    /// <summary>
    /// The remaining options are nullable and are omitted when null, so spot requests that leave
    /// them unset carry no margin or futures fields.
    /// </summary>
    [DataMember(Order = 12)]
    [JsonProperty("sideEffectType", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    public SideEffectTypes? SideEffectType { get; set; }

    [DataMember(Order = 13)]
    [JsonProperty("isIsolated", NullValueHandling = NullValueHandling.Ignore)]
    public bool? IsIsolated { get; set; }

    [DataMember(Order = 14)]
    [JsonProperty("reduceOnly", NullValueHandling = NullValueHandling.Ignore)]
    public bool? ReduceOnly { get; set; }

    [DataMember(Order = 15)]
    [JsonProperty("workingType", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    public StopPriceTriggerPriceType? StopPriceTriggerPriceType { get; set; }

    public override string GetCommand(ApiTypes apiType)
    {
        switch (apiType)
        {
            case ApiTypes.Spot: return "api/v3/order";
            case ApiTypes.Margin: return "sapi/v1/margin/order";
            case ApiTypes.Futures: return "fapi/v2/order";
            // Any other ApiTypes value, including an undefined cast integer, throws instead of
            // returning a route.
            default: throw new ArgumentOutOfRangeException(nameof(apiType), apiType, null);
        }
    }
}
