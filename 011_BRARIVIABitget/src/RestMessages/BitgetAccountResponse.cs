/*
 * Wraps the REST account reply, whose data holds one AccountInstrument.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

public class BitgetAccountResponse : RestResponse
{
    [JsonProperty("data")]
    public AccountInstrument Data { get; set; }
}
