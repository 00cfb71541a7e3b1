/*
 * Holds one 24-hour market summary as Json.NET reads it: each JsonProperty attribute binds a JSON
 * key to a property. Every property except TickSize simply reads or writes its private backing
 * field, with no checks. Keys missing from the payload leave members at their type default, so a
 * zero can mean either a real zero or an absent key.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    public class Market24h
    {
        /// <summary>
        /// Unlike the other numbers, this is nullable, so an absent tickSize stays null rather than
        /// zero. It is also the only decimal here, so it alone can hold a fraction.
        /// </summary>
        [JsonProperty("tickSize")]
        public decimal? TickSize { get; set; }

        /// <summary>
        /// The backing fields are integer types, so they can hold only whole numbers.
        /// </summary>
        private long close;
        /// <summary>
        /// fundingRate and predFundingRate are int rather than long, so they have the narrower
        /// range.
        /// </summary>
        private int fundingRate;
        private long high;
        private long indexPrice;
        private long low;
        private long markPrice;
        private long open;
        private long openInterest;
        private int predFundingRate;
        /// <summary>
        /// Stays null when the payload has no symbol key.
        /// </summary>
        private string symbol;
        private long timestamp;
        private long turnover;
        private long volume;

        /// <summary>
        /// The attribute string, not the property name, picks the JSON key. Renaming Close leaves
        /// binding unchanged, but editing the string changes which key fills it. This holds for
        /// every property here.
        /// </summary>
        [JsonProperty("close")]
        public long Close
        {
            get
            {
                return this.close;
            }
            set
            {
                this.close = value;
            }
        }

        [JsonProperty("fundingRate")]
        public int FundingRate
        {
            get
            {
                return this.fundingRate;
            }
            set
            {
                this.fundingRate = value;
            }
        }

        [JsonProperty("high")]
        public long High
        {
            get
            {
                return this.high;
            }
            set
            {
                this.high = value;
            }
        }

        [JsonProperty("indexPrice")]
        public long IndexPrice
        {
            get
            {
                return this.indexPrice;
            }
            set
            {
                this.indexPrice = value;
            }
        }

        [JsonProperty("low")]
        public long Low
        {
            get
            {
                return this.low;
            }
            set
            {
                this.low = value;
            }
        }

        [JsonProperty("markPrice")]
        public long MarkPrice
        {
            get
            {
                return this.markPrice;
            }
            set
            {
                this.markPrice = value;
            }
        }

        [JsonProperty("open")]
        public long Open
        {
            get
            {
                return this.open;
            }
            set
            {
                this.open = value;
            }
        }

        [JsonProperty("openInterest")]
        public long OpenInterest
        {
            get
            {
                return this.openInterest;
            }
            set
            {
                this.openInterest = value;
            }
        }

        [JsonProperty("predFundingRate")]
        public int PredFundingRate
        {
            get
            {
                return this.predFundingRate;
            }
            set
            {
                this.predFundingRate = value;
            }
        }

        [JsonProperty("symbol")]
        public string Symbol
        {
            get
            {
                return this.symbol;
            }
            set
            {
                this.symbol = value;
            }
        }

        /// <summary>
        /// Kept as a raw long; no unit or date conversion is applied here.
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp
        {
            get
            {
                return this.timestamp;
            }
            set
            {
                this.timestamp = value;
            }
        }

        [JsonProperty("turnover")]
        public long Turnover
        {
            get
            {
                return this.turnover;
            }
            set
            {
                this.turnover = value;
            }
        }

        /// <summary>
        /// Like every setter here, this assigns without validation, so odd values such as Low above
        /// High are stored as received.
        /// </summary>
        [JsonProperty("volume")]
        public long Volume
        {
            get
            {
                return this.volume;
            }
            set
            {
                this.volume = value;
            }
        }
    }
}
