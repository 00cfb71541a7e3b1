using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes
{
    /// <remarks>
    /// <see href="https://www.okx.com/docs-v5/en/#websocket-api-public-channel-block-tickers-channel">Block Tickers</see>
    /// </remarks>
    public class OkxTick
    {
        /// <summary>
        /// Exposed as Instrument, while the other push classes name the same "instId" key InstId.
        /// </summary>
        private string instId;

        /// <summary>
        /// Product ID, e.g. <see cref="OkxInstrumentType">BTC-USDT-SWAP</see>
        /// </summary>
        [JsonProperty("instId")]
        public string Instrument
        {
            get => this.instId;
            set => this.instId = value;
        }

        /// <summary>
        /// Trade IDs are not unique per order: several fills of one order share the order ID but
        /// carry different trade IDs.
        /// </summary>
        private string tradeId;

        /// <summary>
        /// Trade ID. Besides the chance of using the Trade ID itself directly, there are 2 other use cases:
        /// 1) If there are multiple fills for a single order, the trade ID will be different but the order ID will be the same;
        /// 2) If there is only one fill for an order, the trade ID will be the same as the order ID.
        /// </summary>
        [JsonProperty("tradeId")]
        public string TradeId
        {
            get => this.tradeId;
            set => this.tradeId = value;
        }

        private string px;

        /// <summary>
        /// <inheritdoc cref="OkxTrade.Px" path="summary" />
        /// </summary>
        [JsonProperty("px")]
        public string Price
        {
            get => this.px;
            set => this.px = value;
        }

        private string sz;

        /// <summary>
        /// <inheritdoc cref="OkxTrade.Sz" path="summary" />
        /// </summary>
        [JsonProperty("sz")]
        public string Size
        {
            get => this.sz;
            set => this.sz = value;
        }

        private string side;

        /// <summary>
        /// flow side
        /// </summary>
        [JsonProperty("side")]
        public string Side
        {
            get => this.side;
            set => this.side = value;
        }

        /// <summary>
        /// Bound to "ts" and exposed as Time, so its JSON name differs from the "cTime" key that
        /// the other classes also map to a time property.
        /// </summary>
        private string ts;

        /// <summary>
        /// datafeed generated time
        /// </summary>
        [JsonProperty("ts")]
        public string Time
        {
            get => this.ts;
            set => this.ts = value;
        }
    }
}
