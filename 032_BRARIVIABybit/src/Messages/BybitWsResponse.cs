/*
 * Reply to an op request, carrying a success flag, connection id and message, with the request
 * field kept as an untyped JObject.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRARIVIA.Bybit.Messages
{
    public class BybitWsResponse
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("conn_id")]
        public string ConnectionId { get; set; }

        [JsonProperty("ret_msg")]
        public string Message { get; set; }

        [JsonProperty("request")]
        public JObject Request { get; set; }

        public override string ToString()
        {
            return $"Success => {Success}. \r\nConnectionId => {ConnectionId}. \r\nMessage => {Message}";
        }
    }
}
