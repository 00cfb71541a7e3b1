using BRARIVIA.Bitfinex.SystemMessages;
using System;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingOffers
{
    /// <summary>
    /// One funding offer record; each property holds one field of the feed's offer message.
    /// </summary>
    class Snapshot : BaseResponse
    {
        public Snapshot() : this(MessageChannelTypes.FundingOffersSnapshot)
        {
        }

        protected Snapshot(MessageChannelTypes channelType) : base(channelType)
        {
        }

        /// <summary>
        /// Offer id, the only required identifier in this record.
        /// </summary>
        public long Id { get; set; }
        public string Symbol { get; set; }
        //Millisecond Time Stamp of creation
        public long MtsCreated { get; set; }
        //Millisecond Time Stamp of the update
        public long MsgUpdated { get; set; }
        //Amount the are left to trade
        public decimal Amount { get; set; }
        //Amount the were orginially submitted
        public decimal AmountOrig { get; set; }
        //LIMIT
        public string Type { get; set; }
        /// <summary>
        /// Typed as object, so whatever value is assigned is kept without conversion to a flag
        /// enum.
        /// </summary>
        public object Flags { get; set; }
        public string Status { get; set; }
        //Rate of the offer
        public decimal Rate { get; set; }
        //The time of the funding period
        public int Period { get; set; }
        //Is Notification Enabled
        public bool Notify { get; set; }
        //Does it get hidden from the Order Book
        public bool Hidden { get; set; }
        //Has Insurance been Enabled
        public bool Insure { get; set; }
        //Does the offer automatically renew
        public bool Renew { get; set; }
        //Real Rate
        public decimal RateReal { get; set; }
    }
}
