/*
 * Describes a request that cancels an order, sent with HTTP DELETE and tagged as an order command.
 * It carries the symbol, the two order identifiers and a receive window, and maps the API type to
 * a path.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
  internal class CancelOrder : BaseCommand<CancelOrderResponse>
	{
    public CancelOrder()
      : base(HttpMethods.Delete, 1, true)
    {
      CommandType = CommandType.Order;
    }

    private string symbol;

    /// <summary>
    /// Each nullable property is marked NullValueHandling.Ignore, so any left unset is dropped from
    /// the JSON rather than sent as null.
    /// </summary>
    [DataMember(Order = 1)]
    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol
    {
      get { return symbol; }
      set { symbol = value; }
    }

    private long? orderId;

    [DataMember(Order = 2)]
    [JsonProperty(PropertyName = "orderId", NullValueHandling = NullValueHandling.Ignore)]
    public long? OrderId
    {
      get { return orderId; }
      set { orderId = value; }
    }

    private string originalClientOrderId;

    [DataMember(Order = 3)]
    [JsonProperty(PropertyName = "origClientOrderId", NullValueHandling = NullValueHandling.Ignore)]
    public string OriginalClientOrderId
    {
      get { return originalClientOrderId; }
      set { originalClientOrderId = value; }
    }

    private long? receiveWindow;

    [DataMember(Order = 5)]
    [JsonProperty(PropertyName = "recvWindow", NullValueHandling = NullValueHandling.Ignore)]
    public long? ReceiveWindow
    {
      get { return receiveWindow; }
      set { receiveWindow = value; }
    }

    /// <summary>
    /// Spot, Margin and Futures each map to their own path. Any other ApiTypes value throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public override string GetCommand(ApiTypes apiType)
    {
      switch (apiType)
      {
        case ApiTypes.Spot:
          return "/api/v3/order";
        case ApiTypes.Margin:
          return "/sapi/v1/margin/order";
        case ApiTypes.Futures:
          return "/fapi/v1/order";
        default:
          throw new ArgumentOutOfRangeException("apiType", apiType, null);
      }
    }
  }
}
