using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingTrades
{
    /// <summary>
    /// Funding trade record. Fields after Symbol are nullable because the converter casts them as
    /// nullable, so a JSON null in any slot stays null.
    /// </summary>
    class Snapshot : BaseResponse
    {
        public Snapshot() : this(MessageChannelTypes.FundingTradesSnapshot)
        {
        }

        protected Snapshot(MessageChannelTypes channelType) : base(channelType)
        {
        }

        /// <summary>
        /// Trade database id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// The symbol of the currency pair of the trade
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// Millisecond time stamp
        /// </summary>
        public long? MtsCreate { get; set; }

        /// <summary>
        /// The offer id of the trade
        /// </summary>
        public long? OfferId { get; set; }

        /// <summary>
        /// The amount of the trade
        /// </summary>
        public decimal? Amount { get; set; }

        /// <summary>
        /// The rate of the trade
        /// </summary>
        public decimal? Rate { get; set; }

        /// <summary>
        /// The period of the funding typically in days
        /// </summary>
        public int? Period { get; set; }

        /// <summary>
        /// 0 = False; 1 = True
        /// </summary>
        public int? Maker { get; set; }
    }
}
