/*
 * Maps rows of instrument messages from JSON into the symbol and open interest. Null JSON values
 * are skipped during deserialization, so those properties keep their defaults, such as 0 for
 * OpenInterest.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

// ReSharper disable All

namespace BRARIVIA.Bitmex.WebSocket.V1.Instrument
{
    #pragma warning disable 1591
#pragma warning disable 8632
    internal class Data {
        [JsonProperty(PropertyName="symbol",NullValueHandling=NullValueHandling.Ignore)]
        public string Symbol { get; set; }
        [JsonProperty(PropertyName="openInterest",NullValueHandling=NullValueHandling.Ignore)]
        public decimal OpenInterest { get; set; }
    }
#pragma warning restore 8632
#pragma warning restore 1591
}
