/*
 * Holds a spot account update on top of BaseUserData. It carries commission rates, trade, withdraw
 * and deposit permissions, the last update time, and the balance list.
 */
namespace BRARIVIA.Binance.WebSocket.Model
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    internal class SpotAccountUpdate : BaseUserData
    {
        /// <summary>
        /// The commission rates are int. A fractional JSON value would not fit, so the feed must
        /// send them as whole numbers.
        /// </summary>
        [DataMember(Order = 3)]
        [JsonProperty(PropertyName = "m")]
        public int MakerCommissionRate { get; set; }

        [DataMember(Order = 4)]
        [JsonProperty(PropertyName = "t")]
        public int TakerCommissionRate { get; set; }

        [DataMember(Order = 5)]
        [JsonProperty(PropertyName = "b")]
        public int BuyerCommissionRate { get; set; }

        [DataMember(Order = 6)]
        [JsonProperty(PropertyName = "s")]
        public int SellerCommissionRate { get; set; }

        [DataMember(Order = 7)]
        [JsonProperty(PropertyName = "T")]
        public bool CanTrade { get; set; }

        [DataMember(Order = 8)]
        [JsonProperty(PropertyName = "W")]
        public bool CanWithdraw { get; set; }

        [DataMember(Order = 9)]
        [JsonProperty(PropertyName = "D")]
        public bool CanDeposit { get; set; }

        /// <summary>
        /// Because nulls are ignored, a null "u" leaves LastAccountUpdate at default(DateTime),
        /// which is DateTime.MinValue, instead of running the converter.
        /// </summary>
        [DataMember(Order = 10)]
        [JsonProperty(PropertyName = "u", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(Utils.Common.Serialization.EpochTimeConverter))]
        public System.DateTime LastAccountUpdate { get; set; }

        /// <summary>
        /// Each "B" entry is read as a SpotBalanceData.
        /// </summary>
        [DataMember(Order = 10)]
        [JsonProperty(PropertyName = "B")]
        public List<SpotBalanceData> Balances { get; set; }
    }
}
