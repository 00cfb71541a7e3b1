/*
 * Maps one JSON position object onto a plain C# object through Newtonsoft.Json, with no logic
 * beyond storing what arrives. When Json.NET deserializes a payload, it finds each key named in a
 * JsonProperty attribute and calls the matching setter, which writes the raw text into a private
 * field. Callers then read the same text back through the getters. Every value is kept as a
 * string, so numbers, ratios and timestamps stay unparsed and must be converted by whoever
 * consumes them. When serializing, the same attributes decide which key each property is written
 * under.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes
{
    /// <summary>
    /// A mutable holder with a public parameterless constructor, which Json.NET needs to create it
    /// before filling properties. There is no validation, parsing or defaulting. Any key missing
    /// from a payload leaves its property null, and unknown keys in the payload are simply not
    /// mapped here.
    /// </summary>
    public class OkxPosition
    {
        /// <summary>
        /// Each private field is reached only through the one property that reads and writes it.
        /// Json.NET ignores private fields by default and works through the attributed public
        /// properties, so these fields carry no attributes.
        /// </summary>
        private string adl;

        private string availPos;

        private string avgPx;

        private string cTime;

        private string ccy;

        private string deltaBS;

        private string deltaPA;

        private string gammaBS;

        private string gammaPA;

        private string imr;

        private string instId;

        private string instType;

        private string interest;

        private string last;

        private string lever;

        private string liab;

        private string liabCcy;

        private string liqPx;

        private string markPx;

        private string margin;

        private string mgnMode;

        private string mgnRatio;

        private string mmr;

        private string notionalUsd;

        private string optVal;

        /// <summary>
        /// The field is named pushTime, but it is exposed through a property named pTime that reads
        /// the JSON key pTime. Field name, property name and key do not all line up.
        /// </summary>
        private string pushTime;

        private string pos;

        private string posCcy;

        private string posId;

        private string posSide;

        private string spotInUseAmt;

        private string spotInUseCcy;

        private string thetaBS;

        private string thetaPA;

        private string tradeId;

        private string uTime;

        private string upl;

        private string uplRatio;

        private string vegaBS;

        private string vegaPA;

        /// <summary>
        /// The string in each JsonProperty attribute, not the C# property name, fixes the JSON key.
        /// Renaming a property is harmless to the wire format, but editing an attribute string
        /// changes which key is read and written. On reading, Json.NET matches keys
        /// case-insensitively when no exact match exists.
        /// </summary>
        [JsonProperty("adl")]
        public string Adl
        {
            get
            {
                return this.adl;
            }
            set
            {
                this.adl = value;
            }
        }

        /// <summary>
        /// AvailPos is a separate key from pos further down. The two are stored independently, and
        /// nothing here relates one value to the other.
        /// </summary>
        [JsonProperty("availPos")]
        public string AvailPos
        {
            get
            {
                return this.availPos;
            }
            set
            {
                this.availPos = value;
            }
        }

        [JsonProperty("avgPx")]
        public string AvgPx
        {
            get
            {
                return this.avgPx;
            }
            set
            {
                this.avgPx = value;
            }
        }

        /// <summary>
        /// The property is named Time but is bound to the key cTime. A payload containing
        /// "cTime":"123" fills Time with the text "123", left as a string rather than converted to
        /// a date or number.
        /// </summary>
        [JsonProperty("cTime")]
        public string Time
        {
            get
            {
                return this.cTime;
            }
            set
            {
                this.cTime = value;
            }
        }

        [JsonProperty("ccy")]
        public string Ccy
        {
            get
            {
                return this.ccy;
            }
            set
            {
                this.ccy = value;
            }
        }

        /// <summary>
        /// The BS and PA pairs for delta, gamma, theta and vega are distinct keys with their own
        /// fields. Neither member of a pair is derived from the other.
        /// </summary>
        [JsonProperty("deltaBS")]
        public string DeltaBS
        {
            get
            {
                return this.deltaBS;
            }
            set
            {
                this.deltaBS = value;
            }
        }

        [JsonProperty("deltaPA")]
        public string DeltaPA
        {
            get
            {
                return this.deltaPA;
            }
            set
            {
                this.deltaPA = value;
            }
        }

        [JsonProperty("gammaBS")]
        public string GammaBS
        {
            get
            {
                return this.gammaBS;
            }
            set
            {
                this.gammaBS = value;
            }
        }

        [JsonProperty("gammaPA")]
        public string GammaPA
        {
            get
            {
                return this.gammaPA;
            }
            set
            {
                this.gammaPA = value;
            }
        }

        /// <summary>
        /// The property InitialMargin reads the key imr. Anyone searching payloads for the property
        /// name will not find it; the attribute holds the real key.
        /// </summary>
        [JsonProperty("imr")]
        public string InitialMargin
        {
            get
            {
                return this.imr;
            }
            set
            {
                this.imr = value;
            }
        }

        [JsonProperty("instId")]
        public string InstId
        {
            get
            {
                return this.instId;
            }
            set
            {
                this.instId = value;
            }
        }

        [JsonProperty("instType")]
        public string InstType
        {
            get
            {
                return this.instType;
            }
            set
            {
                this.instType = value;
            }
        }

        [JsonProperty("interest")]
        public string Interest
        {
            get
            {
                return this.interest;
            }
            set
            {
                this.interest = value;
            }
        }

        [JsonProperty("last")]
        public string Last
        {
            get
            {
                return this.last;
            }
            set
            {
                this.last = value;
            }
        }

        /// <summary>
        /// The property Leverage is bound to the key lever. For example, "lever":"10" sets Leverage
        /// to the text "10", and a caller needing arithmetic must parse it first.
        /// </summary>
        [JsonProperty("lever")]
        public string Leverage
        {
            get
            {
                return this.lever;
            }
            set
            {
                this.lever = value;
            }
        }

        [JsonProperty("liab")]
        public string Liab
        {
            get
            {
                return this.liab;
            }
            set
            {
                this.liab = value;
            }
        }

        /// <summary>
        /// LiabCcy is held separately from Ccy and PosCcy. The class copies each as it arrives and
        /// does not check them against one another.
        /// </summary>
        [JsonProperty("liabCcy")]
        public string LiabCcy
        {
            get
            {
                return this.liabCcy;
            }
            set
            {
                this.liabCcy = value;
            }
        }

        [JsonProperty("liqPx")]
        public string LiqPx
        {
            get
            {
                return this.liqPx;
            }
            set
            {
                this.liqPx = value;
            }
        }

        [JsonProperty("markPx")]
        public string MarkPx
        {
            get
            {
                return this.markPx;
            }
            set
            {
                this.markPx = value;
            }
        }

        [JsonProperty("margin")]
        public string Margin
        {
            get
            {
                return this.margin;
            }
            set
            {
                this.margin = value;
            }
        }

        /// <summary>
        /// MgnMode is kept as raw text. No set of allowed values is enforced here, so any string in
        /// the payload is accepted unchanged.
        /// </summary>
        [JsonProperty("mgnMode")]
        public string MgnMode
        {
            get
            {
                return this.mgnMode;
            }
            set
            {
                this.mgnMode = value;
            }
        }

        /// <summary>
        /// The property MarginRatio reads the key mgnRatio, while Margin above reads margin. These
        /// are separate keys backed by separate fields.
        /// </summary>
        [JsonProperty("mgnRatio")]
        public string MarginRatio
        {
            get
            {
                return this.mgnRatio;
            }
            set
            {
                this.mgnRatio = value;
            }
        }

        /// <summary>
        /// The property is named MaintenceMargin, spelled exactly that way, and is bound to the key
        /// mmr. Code elsewhere refers to this spelling, so a rename means updating those references
        /// too.
        /// </summary>
        [JsonProperty("mmr")]
        public string MaintenceMargin
        {
            get
            {
                return this.mmr;
            }
            set
            {
                this.mmr = value;
            }
        }

        [JsonProperty("notionalUsd")]
        public string NotionalUsd
        {
            get
            {
                return this.notionalUsd;
            }
            set
            {
                this.notionalUsd = value;
            }
        }

        [JsonProperty("optVal")]
        public string OptVal
        {
            get
            {
                return this.optVal;
            }
            set
            {
                this.optVal = value;
            }
        }

        /// <summary>
        /// The property pTime is lowercase and is backed by the field pushTime. Its key matches the
        /// property name, unlike most renamed members in this class.
        /// </summary>
        [JsonProperty("pTime")]
        public string pTime
        {
            get
            {
                return this.pushTime;
            }
            set
            {
                this.pushTime = value;
            }
        }

        [JsonProperty("pos")]
        public string Pos
        {
            get
            {
                return this.pos;
            }
            set
            {
                this.pos = value;
            }
        }

        [JsonProperty("posCcy")]
        public string PosCcy
        {
            get
            {
                return this.posCcy;
            }
            set
            {
                this.posCcy = value;
            }
        }

        [JsonProperty("posId")]
        public string PosId
        {
            get
            {
                return this.posId;
            }
            set
            {
                this.posId = value;
            }
        }

        /// <summary>
        /// PosSide is stored verbatim with no mapping to an enum. Comparisons against it are
        /// ordinal string comparisons done by callers.
        /// </summary>
        [JsonProperty("posSide")]
        public string PosSide
        {
            get
            {
                return this.posSide;
            }
            set
            {
                this.posSide = value;
            }
        }

        [JsonProperty("spotInUseAmt")]
        public string SpotInUseAmt
        {
            get
            {
                return this.spotInUseAmt;
            }
            set
            {
                this.spotInUseAmt = value;
            }
        }

        [JsonProperty("spotInUseCcy")]
        public string SpotInUseCcy
        {
            get
            {
                return this.spotInUseCcy;
            }
            set
            {
                this.spotInUseCcy = value;
            }
        }

        [JsonProperty("thetaBS")]
        public string ThetaBS
        {
            get
            {
                return this.thetaBS;
            }
            set
            {
                this.thetaBS = value;
            }
        }

        [JsonProperty("thetaPA")]
        public string ThetaPA
        {
            get
            {
                return this.thetaPA;
            }
            set
            {
                this.thetaPA = value;
            }
        }

        /// <summary>
        /// TradeId is text, so any leading zeros or very long identifiers survive unchanged.
        /// Converting it to a numeric type could lose them.
        /// </summary>
        [JsonProperty("tradeId")]
        public string TradeId
        {
            get
            {
                return this.tradeId;
            }
            set
            {
                this.tradeId = value;
            }
        }

        /// <summary>
        /// The property Utime reads the key uTime. As with Time, the value is kept as raw text with
        /// no conversion applied.
        /// </summary>
        [JsonProperty("uTime")]
        public string Utime
        {
            get
            {
                return this.uTime;
            }
            set
            {
                this.uTime = value;
            }
        }

        /// <summary>
        /// The property UnrealizedPl is bound to the key upl. UplRatio below keeps the abbreviated
        /// name, so the two related values use different naming styles.
        /// </summary>
        [JsonProperty("upl")]
        public string UnrealizedPl
        {
            get
            {
                return this.upl;
            }
            set
            {
                this.upl = value;
            }
        }

        [JsonProperty("uplRatio")]
        public string UplRatio
        {
            get
            {
                return this.uplRatio;
            }
            set
            {
                this.uplRatio = value;
            }
        }

        [JsonProperty("vegaBS")]
        public string VegaBS
        {
            get
            {
                return this.vegaBS;
            }
            set
            {
                this.vegaBS = value;
            }
        }

        /// <summary>
        /// VegaPA is the last mapped key. Adding a new payload field means adding a private field
        /// plus an attributed property in the same pattern; otherwise Json.NET will skip that key.
        /// </summary>
        [JsonProperty("vegaPA")]
        public string VegaPA
        {
            get
            {
                return this.vegaPA;
            }
            set
            {
                this.vegaPA = value;
            }
        }
    }
}
