using System;
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes
{
    /// <remarks>
    /// Doc: <see href="https://www.okx.com/docs-v5/en/#websocket-api-private-channel-algo-orders-channel">Algo Orders channel</see>
    /// </remarks>
    public class OkxStopOrder
    {
        /// <summary>
        /// Every field is kept as the raw JSON text, so numbers, flags and timestamps still need
        /// parsing by the caller, and a key missing from the push leaves its property null.
        /// </summary>
        private string instType;

        /// <summary>
        /// Type of product: <see cref="OkxInstType"/>
        /// </summary>
        [JsonProperty("instType")]
        public string InstType
        {
            get => this.instType;
            set => this.instType = value;
        }

        /// <summary>
        /// The JSON names this class binds to are set by the JsonProperty attributes, not by the
        /// property names, so a property can be renamed without changing the wire mapping.
        /// </summary>
        private string instId;

        /// <summary>
        /// Format must be like this: <see cref="OkxInstrumentType"/>
        /// </summary>
        [JsonProperty("instId")]
        public string InstId
        {
            get => this.instId;
            set => this.instId = value;
        }

        private string ordId;

        /// <summary>
        /// Order ID
        /// </summary>
        [JsonProperty("ordId")]
        public string OrdId
        {
            get => this.ordId;
            set => this.ordId = value;
        }

        private string ccy;

        /// <summary>
        /// Currency in which the order is denominated
        /// </summary>
        [JsonProperty("ccy")]
        public string Ccy
        {
            get => this.ccy;
            set => this.ccy = value;
        }

        private string clOrdId;

        /// <summary>
        /// Client Order ID as assigned by the client
        /// </summary>
        [JsonProperty("clOrdId")]
        public string ClOrdId
        {
            get => this.clOrdId;
            set => this.clOrdId = value;
        }

        private string algoId;

        /// <summary>
        /// Algo ID
        /// </summary>
        [JsonProperty("algoId")]
        public string AlgoId
        {
            get => this.algoId;
            set => this.algoId = value;
        }

        /// <summary>
        /// The "px" key is exposed as Price here, while OkxTrade exposes the same key as Px, so
        /// code reading both types must use different property names.
        /// </summary>
        private string px;

        /// <summary>
        /// Order price for trigger orders
        /// </summary>
        [JsonProperty("px")]
        public string Price
        {
            get => this.px;
            set => this.px = value;
        }

        private string sz;

        /// <summary>
        /// Quantity to buy or sell
        /// </summary>
        [JsonProperty("sz")]
        public string Size
        {
            get => this.sz;
            set => this.sz = value;
        }

        private string tdMode;

        /// <summary>
        /// Trade mode: <see cref="OkxTradeMode"/>
        /// </summary>
        [JsonProperty("tdMode")]
        public string TdMode
        {
            get => this.tdMode;
            set => this.tdMode = value;
        }

        /// <summary>
        /// The attribute binds to "TgtCcy" with a capital T, unlike the lowercase "tgtCcy" used by
        /// OkxTrade and the camel-case keys elsewhere in this class.
        /// </summary>
        private string tgtCcy;

        /// <summary>
        /// <see cref="OkxTargetCurrency"/>
        /// </summary>
        [JsonProperty("TgtCcy")]
        public string TgtCcy
        {
            get => this.tgtCcy;
            set => this.tgtCcy = value;
        }

        /// <summary>
        /// Kept as a string, so an empty value stays empty text rather than becoming zero.
        /// </summary>
        private string notionalUsd;

        /// <summary>
        /// <see cref="OkxInstrumentType.Swap"/>, always Empty
        /// </summary>
        [JsonProperty("notionalUsd")]
        public string NotionalUsd
        {
            get => this.notionalUsd;
            set => this.notionalUsd = value;
        }

        private string ordType;

        /// <summary>
        /// Order type: <see cref="OkxOrderType"/>
        /// </summary>
        [JsonProperty("ordType")]
        public string OrdType
        {
            get => this.ordType;
            set => this.ordType = value;
        }

        private string side;


        /// <summary>
        /// Order side: <see cref="OkxOrderSide"/>
        /// </summary>
        [JsonProperty("side")]
        public string Side
        {
            get => this.side;
            set => this.side = value;
        }

        private string posSide;

        /// <summary>
        /// Position side: <see cref="OkxPositionSide"/>
        /// </summary>
        [JsonProperty("posSide")]
        public string PosSide
        {
            get => this.posSide;
            set => this.posSide = value;
        }

        /// <summary>
        /// Arrives as text rather than a bool, so the caller must parse it before testing it.
        /// </summary>
        private string reduceOnly;

        /// <summary>
        /// Whether the order can only reduce (can only НЕ increase) the position size
        /// </summary>
        [JsonProperty("reduceOnly")]
        public string ReduceOnly
        {
            get => this.reduceOnly;
            set => this.reduceOnly = value;
        }

        private string state;
        /// <summary>
        /// Current order state: <see cref="OkxOrderState"/>
        /// </summary>
        [JsonProperty("state")]
        public string State
        {
            get => this.state;
            set => this.state = value;
        }

        /// <summary>
        /// The range check on leverage is not enforced here; any text from the push is stored as it
        /// is.
        /// </summary>
        private string lever;

        /// <summary>
        /// Leverage, from 0.01 to 125. Use with margin mode.
        /// </summary>
        [JsonProperty("lever")]
        public string Lever
        {
            get => this.lever;
            set => this.lever = value;
        }
        private string tpTriggerPx;

        /// <summary>
        /// Take-profit trigger price
        /// If you fill in this parameter, you should also fill in the take-profit order price.
        /// If the take-profit order price is not filled in, the order will be placed at market price.
        /// If 'tpTriggerPx' is not pass, other take-profit params will not be passed either.
        /// </summary>
        [JsonProperty("tpTriggerPx")]
        public string TpTriggerPx
        {
            get => this.tpTriggerPx;
            set => this.tpTriggerPx = value;
        }
        private string tpTriggerPxType;

        /// <summary>
        /// Take-profit trigger price type: <see cref="OkxTriggerPriceType"/>
        /// If you fill in this parameter, you should also fill in the take-profit order price.
        /// </summary>
        [JsonProperty("tpTriggerPxType")]
        public string TpTriggerPxType
        {
            get => this.tpTriggerPxType;
            set => this.tpTriggerPxType = value;
        }

        /// <summary>
        /// A value of "-1" is a marker for a market-price take-profit rather than a real price, so
        /// it must be checked for before the text is treated as a price.
        /// </summary>
        private string tpOrdPx;

        /// <summary>
        /// Take-profit order price
        /// If you fill in this parameter, you should also fill in the take-profit trigger price.
        /// If the take-profit trigger price is not filled in, the order will be placed at market price.
        /// If the price is -1, the take-profit will be executed at the market price.
        /// </summary>
        [JsonProperty("tpOrdPx")]
        public string TpOrdPx
        {
            get => this.tpOrdPx;
            set => this.tpOrdPx = value;
        }

        private string slTriggerPx;

        /// <summary>
        /// Stop-loss trigger price.
        /// If you fill in this parameter, you should also fill in the stop-loss order price.
        /// If the stop-loss order price is not filled in, the order will be placed at market price.
        /// If 'slTriggerPx' is not pass, other stop-loss params will not be passed either.
        /// </summary>
        [JsonProperty("slTriggerPx")]
        public string SlTriggerPx
        {
            get => this.slTriggerPx;
            set => this.slTriggerPx = value;
        }

        private string slTriggerPxType;

        /// <summary>
        /// Stop-loss trigger price type: <see cref="OkxTriggerPriceType"/>
        /// If you fill in this parameter, you should also fill in the stop-loss order price.
        /// </summary>
        [JsonProperty("slTriggerPxType")]
        public string SlTriggerPxType
        {
            get => this.slTriggerPxType;
            set => this.slTriggerPxType = value;
        }

        private string triggerPx;

        /// <summary>
        /// Trigger price.
        /// </summary>
        [JsonProperty("triggerPx")]
        public string TriggerPx
        {
            get => this.triggerPx;
            set => this.triggerPx = value;
        }

        private string triggerPxType;

        /// <summary>
        /// Trigger price type: <see cref="OkxTriggerPriceType"/>
        /// </summary>
        [JsonProperty("triggerPxType")]
        public string TriggerPxType
        {
            get => this.triggerPxType;
            set => this.triggerPxType = value;
        }

        private string ordPx;

        /// <summary>
        /// Order price used after trigger.
        /// </summary>
        [JsonProperty("ordPx")]
        public string OrdPx
        {
            get => this.ordPx;
            set => this.ordPx = value;
        }

        private string actualSz;

        /// <summary>
        /// Actual order quantity when the order is triggered.
        /// </summary>
        [JsonProperty("actualSz")]
        public string ActualSz
        {
            get => this.actualSz;
            set => this.actualSz = value;
        }

        private string actualPx;

        /// <summary>
        /// Actual order price when the order is triggered.
        /// </summary>
        [JsonProperty("actualPx")]
        public string ActualPx
        {
            get => this.actualPx;
            set => this.actualPx = value;
        }

        private string tag;

        /// <summary>
        /// Order tag
        /// </summary>
        [JsonProperty("tag")]
        public string Tag
        {
            get => this.tag;
            set => this.tag = value;
        }

        /// <summary>
        /// Can be empty for two-way take-profit and stop-loss orders, so a parser mapping this to a
        /// side must allow for no value.
        /// </summary>
        private string actualSide;

        /// <summary>
        /// Actual trigger Side.
        /// 'buy', 'sell'
        /// When you place twoway TP/SL(ordType: conditional), the return value is “”. Because two-way stop loss, take profit both are included in the request
        /// </summary>
        [JsonProperty("actualSide")]
        public string ActualSide
        {
            get => this.actualSide;
            set => this.actualSide = value;
        }

        /// <summary>
        /// Milliseconds since the Unix epoch held as text; for example "1597026383085" must be
        /// parsed as a long, since it is too large for an int.
        /// </summary>
        private string triggerTime;

        /// <summary>
        /// Timestamp of when the order is triggered. Unix timestamp format in milliseconds.
        /// E.g. ‘1597026383085’
        /// </summary>
        [JsonProperty("triggerTime")]
        public string TriggerTime
        {
            get => this.triggerTime;
            set => this.triggerTime = value;
        }

        /// <summary>
        /// Bound to "cTime" but exposed as Time, while OkxTradesBlock exposes the same key as
        /// CTime.
        /// </summary>
        private string cTime;

        /// <summary>
        /// Creation time. Unix timestamp format in milliseconds.
        /// E.g. ‘1597026383085’
        /// </summary>
        [JsonProperty("cTime")]
        public string Time
        {
            get => this.cTime;
            set => this.cTime = value;
        }

        /// <summary>
        /// As with tpOrdPx, "-1" means execution at market price, not a literal price.
        /// </summary>
        private string slOrdPx;

        /// <summary>
        /// Stop-loss order price.
        /// If the stop-loss order price is -1, stop-loss will be executed at the market price. 
        /// </summary>
        [JsonProperty("slOrdPx")]
        public string SlOrdPx
        {
            get => this.slOrdPx;
            set => this.slOrdPx = value;
        }
    }
}
