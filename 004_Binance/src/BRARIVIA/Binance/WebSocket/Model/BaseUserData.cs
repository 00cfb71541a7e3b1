/*
 * Common header of user-data stream events. It maps the short keys e and E for JSON and sets
 * DataContract member order for contract-based serializers.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Utils.Common.Serialization;

namespace BRARIVIA.Binance.WebSocket.Model
{
    [DataContract]
    internal class BaseUserData
    {
        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "e")]
        public string EventType { get; set; }

        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "E")]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime EventTime { get; set; }
    }
}
