/*
 * Describes an asynchronous POST request, tagged as a common command, that changes the margin on a
 * position for one symbol. It is routed only to the futures API.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BRARIVIA.Binance.Common;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
  internal class ChangeIsolatedMargin : AsyncBaseCommand<ChangeIsolatedMarginResponse>
	{
    public ChangeIsolatedMargin()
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
    /// This JsonProperty sets no NullValueHandling and the property has no DataMember. Whether a
    /// null side is written therefore depends on the serializer's defaults. StringEnumConverter
    /// writes the enum member's name instead of its number.
    /// </summary>
    private PositionSides? positionSide;

    [JsonProperty(PropertyName = "positionSide")]
    [JsonConverter(typeof(StringEnumConverter))]
    public PositionSides? PositionSide
    {
      get { return positionSide; }
      set { positionSide = value; }
    }

    /// <summary>
    /// Amount is a non-nullable decimal, so Ignore never takes effect and the field is always
    /// serialized, as 0 when unset. It is written through DecimalStringConverter.
    /// </summary>
    private decimal amount;

    [DataMember(Order = 2)]
    [JsonProperty(PropertyName = "amount", NullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(DecimalStringConverter))]
    public decimal Amount
    {
      get { return amount; }
      set { amount = value; }
    }

    /// <summary>
    /// This is a plain int, so it is always sent, as 0 unless the caller sets it.
    /// </summary>
    private int type;

    [DataMember(Order = 3)]
    [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
    public int Type
    {
      get { return type; }
      set { type = value; }
    }

    private long? receiveWindow;

    [DataMember(Order = 4)]
    [JsonProperty(PropertyName = "recvWindow", NullValueHandling = NullValueHandling.Ignore)]
    public long? ReceiveWindow
    {
      get { return receiveWindow; }
      set { receiveWindow = value; }
    }

    /// <summary>
    /// Any API type other than Futures throws ArgumentOutOfRangeException.
    /// </summary>
    public override string GetCommand(ApiTypes apiType)
    {
      switch (apiType)
      {
        case ApiTypes.Futures:
          return "/fapi/v1/positionMargin";
        default:
          throw new ArgumentOutOfRangeException("apiType", apiType, null);
      }
    }
  }
}
