/*
 * Carries one market's summary snapshot as read from JSON by Newtonsoft.Json: price range, last
 * price, volumes, best bid and ask, open order counts and the previous-day figure. Each key is the
 * property name through nameof, so renaming a property breaks the mapping. Decimals keep prices
 * exact rather than binary-rounded. A null or absent value leaves 0 or DateTime.MinValue.
 */
using System;
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class MarketSummaryResult
    {
        [JsonProperty(PropertyName = nameof (MarketName), NullValueHandling = NullValueHandling.Ignore)]
        public string MarketName { get; set; }

        [JsonProperty(PropertyName = nameof (High), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal High { get; set; }

        [JsonProperty(PropertyName = nameof (Low), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Low { get; set; }

        [JsonProperty(PropertyName = nameof (Volume), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Volume { get; set; }

        /// <summary>
        /// Last and PrevDay are stored as sent; no change between them is computed here.
        /// </summary>
        [JsonProperty(PropertyName = nameof (Last), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Last { get; set; }

        [JsonProperty(PropertyName = nameof (BaseVolume), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal BaseVolume { get; set; }

        [JsonProperty(PropertyName = nameof (TimeStamp), NullValueHandling = NullValueHandling.Ignore)]
        public DateTime TimeStamp { get; set; }

        [JsonProperty(PropertyName = nameof (Bid), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Bid { get; set; }

        [JsonProperty(PropertyName = nameof (Ask), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal Ask { get; set; }

        /// <summary>
        /// A count beyond Int32 range makes Newtonsoft.Json throw while reading the whole object.
        /// </summary>
        [JsonProperty(PropertyName = nameof (OpenBuyOrders), NullValueHandling = NullValueHandling.Ignore)]
        public int OpenBuyOrders { get; set; }

        [JsonProperty(PropertyName = nameof (OpenSellOrders), NullValueHandling = NullValueHandling.Ignore)]
        public int OpenSellOrders { get; set; }

        [JsonProperty(PropertyName = nameof (PrevDay), NullValueHandling = NullValueHandling.Ignore)]
        public Decimal PrevDay { get; set; }

        [JsonProperty(PropertyName = nameof (Created), NullValueHandling = NullValueHandling.Ignore)]
        public DateTime Created { get; set; }

        /// <summary>
        /// Stays null when absent, whereas the value-type fields fall back to zero.
        /// </summary>
        [JsonProperty(PropertyName = nameof (DisplayMarketName), NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayMarketName { get; set; }
    }
}
