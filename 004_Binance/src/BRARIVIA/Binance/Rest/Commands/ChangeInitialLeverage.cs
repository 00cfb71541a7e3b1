/*
 * Describes an asynchronous POST request, tagged as a common command, that sets the leverage for
 * one symbol. Its path exists only for the futures API.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
  internal class ChangeInitialLeverage : AsyncBaseCommand<ChangeInitialLeverageResponse>
	{
    public ChangeInitialLeverage()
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
    /// This is a nullable int, so a leverage that is never set is left out of the request. A set
    /// value of 0 is still sent.
    /// </summary>
    private int? leverage;

    [DataMember(Order = 2)]
    [JsonProperty(PropertyName = "leverage", NullValueHandling = NullValueHandling.Ignore)]
    public int? Leverage
    {
      get { return leverage; }
      set { leverage = value; }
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
    /// Futures is the only supported case. Spot or Margin fall to the default branch and throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public override string GetCommand(ApiTypes apiType)
    {
      switch (apiType)
      {
        case ApiTypes.Futures:
          return "/fapi/v1/leverage";
        default:
          throw new ArgumentOutOfRangeException("apiType", apiType, null);
      }
    }
  }
}
