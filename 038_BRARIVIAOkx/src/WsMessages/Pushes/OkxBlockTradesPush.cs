using System;
using OBVENO.DataFeedsCore;
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes
{
    /// <remarks>
    /// <see href="https://www.okx.com/docs-v5/en/#websocket-api-public-channel-block-trades-channel">Block Trades</see>
    /// </remarks>
    public class OkxTrade
    {
        /// <summary>
        /// Each instance is one leg of a block trade and is filled from the "legs" array of
        /// OkxTradesBlock.
        /// </summary>
        private string px;

        /// <summary>
        /// <inheritdoc cref="Trade.Price" path="summary" />
        /// </summary>
        [JsonProperty("px")]
        public string Px
        {
            get => this.px;
            set => this.px = value;
        }

        private string sz;

        /// <summary>
        /// Trade quantity
        /// </summary>
        [JsonProperty("sz")]
        public string Sz
        {
            get => this.sz;
            set => this.sz = value;
        }

        private string instId;

        /// <summary>
        /// Instrument ID, e.g. <see cref="OkxInstrumentType">BTC-USDT-SWAP</see>
        /// </summary>
        [JsonProperty("instId")]
        public string InstId
        {
            get => this.instId;
            set => this.instId = value;
        }

        /// <summary>
        /// Kept as raw text; turning it into the platform's side value is left to the caller.
        /// </summary>
        private string side;

        /// <summary>
        /// <inheritdoc cref="Trade.Side" path="summary" />
        /// </summary>
        [JsonProperty("side")]
        public string Side
        {
            get => this.side;
            set => this.side = value;
        }

        /// <summary>
        /// Held as text, so its sign and its currency in FeeCcy must be read together by the
        /// caller.
        /// </summary>
        private string fee;

        /// <summary>
        /// <inheritdoc cref="Trade.Commission" path="summary" />
        /// </summary>
        [JsonProperty("fee")]
        public string Fee
        {
            get => this.fee;
            set => this.fee = value;
        }

        private string feeCcy;

        /// <summary>
        /// Fee currency
        /// </summary>
        [JsonProperty("feeCcy")]
        public string FeeCcy
        {
            get => this.feeCcy;
            set => this.feeCcy = value;
        }

        /// <summary>
        /// This ID names the leg's trade and is separate from BlockTdId on the enclosing block.
        /// </summary>
        private string tradeId;

        /// <summary>
        /// Represents the trade, which settle a block trade request (RFQ).
        /// </summary>
        [JsonProperty("tradeId")]
        public string TradeId
        {
            get => this.tradeId;
            set => this.tradeId = value;
        }

        /// <summary>
        /// Bound to lowercase "tgtCcy", unlike the capitalised key used in OkxStopOrder.
        /// </summary>
        private string tgtCcy;

        /// <summary>
        /// <see cref="OkxTargetCurrency"/>
        /// </summary>
        [JsonProperty("tgtCcy")]
        public string TgtCcy
        {
            get => this.tgtCcy;
            set => this.tgtCcy = value;
        }
    }


    /// <remarks>
    /// <see href="https://www.okx.com/docs-v5/en/#websocket-api-public-channel-block-trades-channel">Block Trades</see>
    /// </remarks>
    public class OkxTradesBlock
    {
        /// <summary>
        /// Milliseconds since the Unix epoch held as text; it must be parsed as a long.
        /// </summary>
        private string cTime;

        /// <summary>
        /// Creation time.
        /// Milliseconds in Unix timestamps
        /// </summary>
        [JsonProperty("cTime")]
        public string CTime
        {
            get => this.cTime;
            set => this.cTime = value;
        }

        private string rfqId;

        /// <summary>
        /// Request for quote ID.
        /// </summary>
        [JsonProperty("rfqId")]
        public string RfqId
        {
            get => this.rfqId;
            set => this.rfqId = value;
        }

        private string clRfqId;

        /// <summary>
        /// User-defined ID for RFQs.
        /// </summary>
        [JsonProperty("clRfqId")]
        public string ClRfqId
        {
            get => this.clRfqId;
            set => this.clRfqId = value;
        }

        private string quoteId;

        /// <summary>
        /// Quote order ID.
        /// </summary>
        [JsonProperty("quoteId")]
        public string QuoteId
        {
            get => this.quoteId;
            set => this.quoteId = value;
        }

        private string clQuoteId;

        /// <summary>
        /// User-defined ID for the quote order.
        /// </summary>
        [JsonProperty("clQuoteId")]
        public string ClQuoteId
        {
            get => this.clQuoteId;
            set => this.clQuoteId = value;
        }

        private string blockTdId;

        /// <summary>
        /// Block trade ID.
        /// </summary>
        [JsonProperty("blockTdId")]
        public string BlockTdId
        {
            get => this.blockTdId;
            set => this.blockTdId = value;
        }

        /// <summary>
        /// Its meaning depends on whether the block came from an RFQ or from a quote order.
        /// </summary>
        private string tTraderCode;

        /// <summary>
        /// The trader code of the taker in RFQ / The trader code of the seller in quote.
        /// </summary>
        [JsonProperty("tTraderCode")]
        public string TTraderCode
        {
            get => this.tTraderCode;
            set => this.tTraderCode = value;
        }

        private string mTraderCode;

        /// <summary>
        /// The trader code of the marker in RFQ.
        /// - For a rfq order: The trader code of the dealer (market maker).
        /// - For a quote order: The trader code of the buyer.
        /// </summary>
        [JsonProperty("mTraderCode")]
        public string MTraderCode
        {
            get => this.mTraderCode;
            set => this.mTraderCode = value;
        }

        /// <summary>
        /// Stays null if the push has no "legs" key, so iterating over it must check for null
        /// first.
        /// </summary>
        private OkxTrade[] legs;

        /// <summary>
        /// Array of legs
        /// </summary>
        [JsonProperty("legs")]
        public OkxTrade[] Trades
        {
            get => this.legs;
            set => this.legs= value;
        }
    }
}
