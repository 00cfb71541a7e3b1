/*
 * Maps a balance-change push message: the constructor tags it with the BalanceModel channel, and
 * the keys "N" and "d" carry a sequence number and the delta.
 */
using Newtonsoft.Json;
using BRARIVIA.Bittrex.SystemMessages;

namespace BRARIVIA.Bittrex.SignalR.Model;

internal class BalanceModelResponse : BaseResponse
{
    public BalanceModelResponse() : base(MessageChanelTypes.BalanceModel)
    {
    }

    [JsonProperty(PropertyName = "N", NullValueHandling = NullValueHandling.Ignore)]
    public int Nounce { get; set; }

    [JsonProperty(PropertyName = "d", NullValueHandling = NullValueHandling.Ignore)]
    public BalanceDelta Delta { get; set; }
}
