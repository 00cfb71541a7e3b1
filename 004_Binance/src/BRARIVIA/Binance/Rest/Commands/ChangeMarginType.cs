/*
 * Describes an asynchronous POST request, tagged as a common command, that sets the margin type of
 * a symbol on the futures API.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
  internal class ChangeMarginType : AsyncBaseCommand<ChangeMarginTypeResponse>
	{
    public ChangeMarginType()
      : base(HttpMethods.Post, 1, true)
    {
      CommandType = CommandType.Common;
    }

    private string symbol;

    [DataMember(Order = 1)]
    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol
    {
      get { return symbol; }
      set { symbol = value; }
    }

    /// <summary>
    /// This is a free-form string with no check or enum converter, so whatever the caller assigns
    /// is sent as-is. A null is omitted from the JSON.
    /// </summary>
    private string marginType;

    [DataMember(Order = 2)]
    [JsonProperty(PropertyName = "marginType", NullValueHandling = NullValueHandling.Ignore)]
    public string MarginType
    {
      get { return marginType; }
      set { marginType = value; }
    }

    private long? receiveWindow;

    [DataMember(Order = 3)]
    [JsonProperty(PropertyName = "recvWindow", NullValueHandling = NullValueHandling.Ignore)]
    public long? ReceiveWindow
    {
      get { return receiveWindow; }
      set { receiveWindow = value; }
    }

    /// <summary>
    /// Only Futures has a path. Any other value throws ArgumentOutOfRangeException.
    /// </summary>
    public override string GetCommand(ApiTypes apiType)
    {
      switch (apiType)
      {
        case ApiTypes.Futures:
          return "/fapi/v1/marginType";
        default:
          throw new ArgumentOutOfRangeException("apiType", apiType, null);
      }
    }
  }
}
