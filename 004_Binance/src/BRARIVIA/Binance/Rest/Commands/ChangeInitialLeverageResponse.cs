/*
 * Holds the reply to a leverage change, registered on the ChangeInitialLeverage message channel
 * through the base constructor. It carries the leverage, the maximum notional value and the
 * symbol.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;

namespace BRARIVIA.Binance.Rest.Commands
{
  internal class ChangeInitialLeverageResponse : BaseRestResponse
  {
    public ChangeInitialLeverageResponse() : base(SystemMessages.MessageChannelTypes.ChangeInitialLeverage) { }

    /// <summary>
    /// This is a decimal, while the request sends an int?. On reading, Ignore skips a JSON null, so
    /// a null leaves this at 0.
    /// </summary>
    private decimal leverage;

    [DataMember(Order = 1)]
    [JsonProperty(PropertyName = "leverage", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Leverage
    {
      get { return leverage; }
      set { leverage = value; }
    }

    private decimal maxNotionalValue;

    [DataMember(Order = 2)]
    [JsonProperty(PropertyName = "maxNotionalValue", NullValueHandling = NullValueHandling.Ignore)]
    public decimal MaxNotionalValue
    {
      get { return maxNotionalValue; }
      set { maxNotionalValue = value; }
    }

    private string symbol;

    [DataMember(Order = 3)]
    [JsonProperty(PropertyName = "symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol
    {
      get { return symbol; }
      set { symbol = value; }
    }
  }
}
