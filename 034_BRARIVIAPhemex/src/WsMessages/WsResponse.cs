/*
 * Generic websocket reply envelope that Newtonsoft.Json fills from the "id", "error" and "result"
 * fields. T is the shape of the result payload.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages
{
    public class WsResponse<T> : IConvertibleData
    {
        [JsonProperty("id")] public long Id { get; set; }
        /// <summary>
        /// Stays null when the reply carries no "error" object.
        /// </summary>
        [JsonProperty("error")] public WsError Error { get; set; }
        [JsonProperty("result")] public T Result { get; set; }

        public class WsError
        {
            [JsonProperty("code")] public int Code { get; set; }
            [JsonProperty("message")] public string Message { get; set; }
        }
    }
}
