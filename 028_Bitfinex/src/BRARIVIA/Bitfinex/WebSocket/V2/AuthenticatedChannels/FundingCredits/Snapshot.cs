/*
 * Holds one funding credit record as plain settable properties on a BaseResponse, which is tagged
 * with a message channel type passed up through the constructor chain. The public constructor
 * fixes that tag to FundingCreditsSnapshot. The protected one lets a derived type reuse every
 * field under another channel type. Nothing here validates or converts values, so whatever fills
 * the properties decides their content.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingCredits
{
    using BRARIVIA.Bitfinex.SystemMessages;

    internal class Snapshot: BaseResponse
    {
        /// <summary>
        /// Chaining to the protected constructor keeps the FundingCreditsSnapshot tag in one place.
        /// </summary>
        public Snapshot() : this(MessageChannelTypes.FundingCreditsSnapshot)
        {
        }

        /// <summary>
        /// Derived types call this to keep all fields but report a different channel type to
        /// BaseResponse.
        /// </summary>
        protected Snapshot(MessageChannelTypes channelType) : base(channelType)
        {
        }

        #region Private Stuff

        private long id;
        private string symbol;
        private string side;
        /// <summary>
        /// The timestamp fields here are nullable, unlike the long fields of the FundingLoans
        /// snapshot, so an absent value can stay null instead of becoming zero.
        /// </summary>
        private long? mtsCreate;
        private long? mtsUpdate;
        private decimal amount;
        /// <summary>
        /// Typed as object so the flags value can be kept as received, without committing to a
        /// numeric or token type.
        /// </summary>
        private object flags;
        private string status;
        private decimal rate;
        private int period;
        private long? mtsOpening;
        private long? mtsLastPayout;
        /// <summary>
        /// Boolean options default to false, so any that are never assigned read as false rather
        /// than unknown.
        /// </summary>
        private bool notify;
        private bool hidden;
        private bool insure;
        private bool renew;
        private decimal rateReal;
        private bool noClose;
        /// <summary>
        /// Unlike the FundingLoans snapshot, credits also carry a position pair string, which stays
        /// null when not assigned.
        /// </summary>
        private string positionPair;

        #endregion

        #region Public Stuff

        public long Id
        {
            get { return this.id; }
            set { this.id = value; }
        }

        public string Symbol
        {
            get { return this.symbol; }
            set { this.symbol = value; }
        }

        public string Side
        {
            get { return this.side; }
            set { this.side = value; }
        }

        /// <summary>
        /// Exposes the mtsCreate field under a different name, so search for both when renaming.
        /// </summary>
        public long? MtsCreated
        {
            get { return this.mtsCreate; }
            set { this.mtsCreate = value; }
        }

        public long? MtsUpdate
        {
            get { return this.mtsUpdate; }
            set { this.mtsUpdate = value; }
        }

        public decimal Amount
        {
            get { return this.amount; }
            set { this.amount = value; }
        }

        public object Flags
        {
            get { return this.flags; }
            set { this.flags = value; }
        }

        public string Status
        {
            get { return this.status; }
            set { this.status = value; }
        }

        public decimal Rate
        {
            get { return this.rate; }
            set { this.rate = value; }
        }

        public int Period
        {
            get { return this.period; }
            set { this.period = value; }
        }

        public long? MtsOpening
        {
            get { return this.mtsOpening; }
            set { this.mtsOpening = value; }
        }

        public long? MtsLastPayout
        {
            get { return this.mtsLastPayout; }
            set { this.mtsLastPayout = value; }
        }

        public bool Notify
        {
            get { return this.notify; }
            set { this.notify = value; }
        }

        public bool Hidden
        {
            get { return this.hidden; }
            set { this.hidden = value; }
        }

        public bool Insure
        {
            get { return this.insure; }
            set { this.insure = value; }
        }

        public bool Renew
        {
            get { return this.renew; }
            set { this.renew = value; }
        }

        public decimal RateReal
        {
            get { return this.rateReal; }
            set { this.rateReal = value; }
        }

        public bool NoClose
        {
            get { return this.noClose; }
            set { this.noClose = value; }
        }

        public string PositionPair
        {
            get { return this.positionPair; }
            set { this.positionPair = value; }
        }

        #endregion
    }
}
