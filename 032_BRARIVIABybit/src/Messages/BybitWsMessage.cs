/*
 * Generic envelope for pushed WebSocket data, mapping topic, type and data through Newtonsoft; the
 * caller picks T to match the topic's payload.
 */
using Newtonsoft.Json;
using Utils.Common;

namespace BRARIVIA.Bybit.Messages
{
    public class BybitWsMessage<T>
    {
        [JsonProperty("topic")]
        public string Topic { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("data")]
        public T Data { get; set; }

        public override string ToString()
        {
            var sb = new System.Text.StringBuilder("WS Message");
            sb.AppendLine();
            sb.AppendLine($"Topic => {Topic}");
            sb.AppendLine($"Type  => {Type}");
            // Data is formatted through the ArrayToString extension, as in the REST response.
            sb.AppendLine($"Data  => {Data.ArrayToString()}");
            sb.AppendLine("==================");

            return sb.ToString();
        }
    }
}
