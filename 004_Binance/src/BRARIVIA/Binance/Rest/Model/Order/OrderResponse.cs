/*
 * The same order model with an added transactTime. That field goes through EpochTimeConverter and
 * keeps the default DateTime when absent or null.
 */
using Newtonsoft.Json;
using BRARIVIA.Binance.Common;
using System;
using Utils.Common.Serialization;

namespace BRARIVIA.Binance.Rest.Model.Order
{
    internal class OrderResponse : OrderData
    {
        private DateTime _transactTime;

        [JsonProperty(PropertyName = "transactTime", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(EpochTimeConverter))]
        public DateTime TransactTime { get => _transactTime; set => _transactTime = value; }
    }
}
