/*
 * Mirrors one order object from JSON as 46 string properties, each a private field behind a plain
 * getter and setter and tied to a JSON key by its JsonProperty attribute. Newtonsoft.Json fills an
 * instance by calling the setters when deserializing and reads the getters when serializing, so
 * the attribute strings, not the C# names, decide which keys match. Nothing is parsed, validated
 * or shared between properties: numeric-looking values such as AccFillSz or Lever, flags and times
 * all arrive and leave as text, and any conversion falls to the caller.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes
{
    public class OkxOrder
    {
        /// <summary>
        /// Backing fields start as null and keep null when their key is missing or holds JSON null,
        /// and callers cannot tell those two cases apart from here; an empty string is stored
        /// unchanged.
        /// </summary>
        private string accFillSz;

        private string amendResult;

        private string avgPx;

        private string cTime;

        private string category;

        private string ccy;

        private string clOrdId;

        private string code;

        private string execType;

        private string fee;

        private string feeCcy;

        private string fillFee;

        private string fillFeeCcy;

        private string fillNotionalUsd;

        private string fillPx;

        private string fillSz;

        private string fillTime;

        private string instId;

        private string instType;

        private string lever;

        private string msg;

        private string notionalUsd;

        private string ordId;

        private string ordType;

        private string pnl;

        private string posSide;

        private string px;

        private string rebate;

        private string rebateCcy;

        private string reduceOnly;

        private string reqId;

        private string side;

        private string slOrdPx;

        private string slTriggerPx;

        private string slTriggerPxType;

        private string source;

        private string state;

        private string sz;

        private string tag;

        private string tdMode;

        private string tgtCcy;

        private string tpOrdPx;

        private string tpTriggerPx;

        private string tpTriggerPxType;

        private string tradeId;

        private string uTime;

        /// <summary>
        /// The quoted key is what binds, not the property name. Under Newtonsoft's default
        /// settings, unmatched JSON keys are ignored, so editing a quoted name makes that key
        /// vanish silently: the property stays null and nothing throws.
        /// </summary>
        [JsonProperty("accFillSz")]
        public string AccFillSz
        {
            get
            {
                return accFillSz;
            }
            set
            {
                accFillSz = value;
            }
        }

        [JsonProperty("amendResult")]
        public string AmendResult
        {
            get
            {
                return amendResult;
            }
            set
            {
                amendResult = value;
            }
        }

        /// <summary>
        /// As text, the value survives unrounded. A caller converting it should parse with decimal
        /// and the invariant culture, because under a culture that uses '.' as a group separator,
        /// "1234.5" parses as 12345.
        /// </summary>
        [JsonProperty("avgPx")]
        public string AvgPx
        {
            get
            {
                return avgPx;
            }
            set
            {
                avgPx = value;
            }
        }

        /// <summary>
        /// CTime, FillTime and UTime hold time values as strings. They only sort correctly as text
        /// when their lengths match, since "999" sorts after "1000", so they should be converted to
        /// integers before being compared or ordered.
        /// </summary>
        [JsonProperty("cTime")]
        public string CTime
        {
            get
            {
                return cTime;
            }
            set
            {
                cTime = value;
            }
        }

        [JsonProperty("category")]
        public string Category
        {
            get
            {
                return category;
            }
            set
            {
                category = value;
            }
        }

        [JsonProperty("ccy")]
        public string Ccy
        {
            get
            {
                return ccy;
            }
            set
            {
                ccy = value;
            }
        }

        /// <summary>
        /// ClOrdId, OrdId, ReqId and TradeId are stored exactly as given. Nothing here checks their
        /// format or uniqueness, so two instances may carry the same value.
        /// </summary>
        [JsonProperty("clOrdId")]
        public string ClOrdId
        {
            get
            {
                return clOrdId;
            }
            set
            {
                clOrdId = value;
            }
        }

        /// <summary>
        /// Code and Msg are plain strings like the rest. No property here turns them into a success
        /// or failure flag, so any such check is a string comparison made by the caller.
        /// </summary>
        [JsonProperty("code")]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        [JsonProperty("execType")]
        public string ExecType
        {
            get
            {
                return execType;
            }
            set
            {
                execType = value;
            }
        }

        /// <summary>
        /// Fee and FeeCcy are separate strings with no link kept between them. One may be set while
        /// the other is null, so read them together and handle each being missing.
        /// </summary>
        [JsonProperty("fee")]
        public string Fee
        {
            get
            {
                return fee;
            }
            set
            {
                fee = value;
            }
        }

        [JsonProperty("feeCcy")]
        public string FeeCcy
        {
            get
            {
                return feeCcy;
            }
            set
            {
                feeCcy = value;
            }
        }

        /// <summary>
        /// These pair up the same way as Fee and FeeCcy but come from different keys. Neither pair
        /// ever defaults to the other, so a null FillFee says nothing about Fee.
        /// </summary>
        [JsonProperty("fillFee")]
        public string FillFee
        {
            get
            {
                return fillFee;
            }
            set
            {
                fillFee = value;
            }
        }

        [JsonProperty("fillFeeCcy")]
        public string FillFeeCcy
        {
            get
            {
                return fillFeeCcy;
            }
            set
            {
                fillFeeCcy = value;
            }
        }

        [JsonProperty("fillNotionalUsd")]
        public string FillNotionalUsd
        {
            get
            {
                return fillNotionalUsd;
            }
            set
            {
                fillNotionalUsd = value;
            }
        }

        [JsonProperty("fillPx")]
        public string FillPx
        {
            get
            {
                return fillPx;
            }
            set
            {
                fillPx = value;
            }
        }

        [JsonProperty("fillSz")]
        public string FillSz
        {
            get
            {
                return fillSz;
            }
            set
            {
                fillSz = value;
            }
        }

        [JsonProperty("fillTime")]
        public string FillTime
        {
            get
            {
                return fillTime;
            }
            set
            {
                fillTime = value;
            }
        }

        /// <summary>
        /// InstId and InstType use the same keys as OiData's properties of those names, so both
        /// classes read those keys alike. Still, the two types share no base, and nothing converts
        /// one into the other.
        /// </summary>
        [JsonProperty("instId")]
        public string InstId
        {
            get
            {
                return instId;
            }
            set
            {
                instId = value;
            }
        }

        [JsonProperty("instType")]
        public string InstType
        {
            get
            {
                return instType;
            }
            set
            {
                instType = value;
            }
        }

        /// <summary>
        /// Lever is a string: a missing key gives null and a zero arrives as its text, so a numeric
        /// test needs a parse first.
        /// </summary>
        [JsonProperty("lever")]
        public string Lever
        {
            get
            {
                return lever;
            }
            set
            {
                lever = value;
            }
        }

        [JsonProperty("msg")]
        public string Msg
        {
            get
            {
                return msg;
            }
            set
            {
                msg = value;
            }
        }

        [JsonProperty("notionalUsd")]
        public string NotionalUsd
        {
            get
            {
                return notionalUsd;
            }
            set
            {
                notionalUsd = value;
            }
        }

        [JsonProperty("ordId")]
        public string OrdId
        {
            get
            {
                return ordId;
            }
            set
            {
                ordId = value;
            }
        }

        [JsonProperty("ordType")]
        public string OrdType
        {
            get
            {
                return ordType;
            }
            set
            {
                ordType = value;
            }
        }

        [JsonProperty("pnl")]
        public string Pnl
        {
            get
            {
                return pnl;
            }
            set
            {
                pnl = value;
            }
        }

        [JsonProperty("posSide")]
        public string PosSide
        {
            get
            {
                return posSide;
            }
            set
            {
                posSide = value;
            }
        }

        /// <summary>
        /// Px and Sz are bound to their own keys, apart from AvgPx, FillPx, AccFillSz and FillSz.
        /// The class never fills one from another, so a missing key leaves only that property null.
        /// </summary>
        [JsonProperty("px")]
        public string Px
        {
            get
            {
                return px;
            }
            set
            {
                px = value;
            }
        }

        [JsonProperty("rebate")]
        public string Rebate
        {
            get
            {
                return rebate;
            }
            set
            {
                rebate = value;
            }
        }

        /// <summary>
        /// Rebate and RebateCcy follow the same pairing rule as the fee properties: each is set or
        /// left null on its own.
        /// </summary>
        [JsonProperty("rebateCcy")]
        public string RebateCcy
        {
            get
            {
                return rebateCcy;
            }
            set
            {
                rebateCcy = value;
            }
        }

        /// <summary>
        /// ReduceOnly is text rather than bool, so testing it means an ordinal string comparison
        /// such as ReduceOnly == "true". A value with different casing would not match that test.
        /// </summary>
        [JsonProperty("reduceOnly")]
        public string ReduceOnly
        {
            get
            {
                return reduceOnly;
            }
            set
            {
                reduceOnly = value;
            }
        }

        [JsonProperty("reqId")]
        public string ReqId
        {
            get
            {
                return reqId;
            }
            set
            {
                reqId = value;
            }
        }

        [JsonProperty("side")]
        public string Side
        {
            get
            {
                return side;
            }
            set
            {
                side = value;
            }
        }

        /// <summary>
        /// SlOrdPx, SlTriggerPx and SlTriggerPxType, like the three Tp-prefixed properties below,
        /// are independent strings. Nothing checks that any of them are set together.
        /// </summary>
        [JsonProperty("slOrdPx")]
        public string SlOrdPx
        {
            get
            {
                return slOrdPx;
            }
            set
            {
                slOrdPx = value;
            }
        }

        [JsonProperty("slTriggerPx")]
        public string SlTriggerPx
        {
            get
            {
                return slTriggerPx;
            }
            set
            {
                slTriggerPx = value;
            }
        }

        [JsonProperty("slTriggerPxType")]
        public string SlTriggerPxType
        {
            get
            {
                return slTriggerPxType;
            }
            set
            {
                slTriggerPxType = value;
            }
        }

        [JsonProperty("source")]
        public string Source
        {
            get
            {
                return source;
            }
            set
            {
                source = value;
            }
        }

        /// <summary>
        /// State is free text and no enum limits its values, so a value the caller does not expect
        /// deserializes without error and must be handled where it is read.
        /// </summary>
        [JsonProperty("state")]
        public string State
        {
            get
            {
                return state;
            }
            set
            {
                state = value;
            }
        }

        [JsonProperty("sz")]
        public string Sz
        {
            get
            {
                return sz;
            }
            set
            {
                sz = value;
            }
        }

        [JsonProperty("tag")]
        public string Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        [JsonProperty("tdMode")]
        public string TdMode
        {
            get
            {
                return tdMode;
            }
            set
            {
                tdMode = value;
            }
        }

        /// <summary>
        /// This key is written TgtCcy with a capital T, and serialization emits it that way. When
        /// deserializing, Newtonsoft looks for an exact match first and then falls back to a
        /// case-insensitive one, so an incoming tgtCcy key also binds here.
        /// </summary>
        [JsonProperty("TgtCcy")]
        public string TgtCcy
        {
            get
            {
                return tgtCcy;
            }
            set
            {
                tgtCcy = value;
            }
        }

        [JsonProperty("tpOrdPx")]
        public string TpOrdPx
        {
            get
            {
                return tpOrdPx;
            }
            set
            {
                tpOrdPx = value;
            }
        }

        /// <summary>
        /// Read this together with TpOrdPx and TpTriggerPxType, and handle each of the three being
        /// null independently of the others.
        /// </summary>
        [JsonProperty("tpTriggerPx")]
        public string TpTriggerPx
        {
            get
            {
                return tpTriggerPx;
            }
            set
            {
                tpTriggerPx = value;
            }
        }

        [JsonProperty("tpTriggerPxType")]
        public string TpTriggerPxType
        {
            get
            {
                return tpTriggerPxType;
            }
            set
            {
                tpTriggerPxType = value;
            }
        }

        [JsonProperty("tradeId")]
        public string TradeId
        {
            get
            {
                return tradeId;
            }
            set
            {
                tradeId = value;
            }
        }

        /// <summary>
        /// To add a new key, add a field and a property with its own JsonProperty attribute.
        /// Without the attribute, Newtonsoft binds by the C# property name instead.
        /// </summary>
        [JsonProperty("uTime")]
        public string UTime
        {
            get
            {
                return uTime;
            }
            set
            {
                uTime = value;
            }
        }
    }
}
