/*
 * Holds one funding loan record as settable properties on a BaseResponse, which is tagged with a
 * message channel type. The public constructor fixes the tag to FundingLoansSnapshot, and the
 * protected one lets a derived type keep the fields under another type. The FundingLoans converter
 * in this namespace fills it by position from a JArray. It leaves Insure untouched, so Insure
 * keeps its default false.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingLoans
{
    using BRARIVIA.Bitfinex.SystemMessages;

    internal class Snapshot: BaseResponse
    {
        /// <summary>
        /// Chaining to the protected constructor keeps the FundingLoansSnapshot tag in one place.
        /// </summary>
        public Snapshot() : this(MessageChannelTypes.FundingLoansSnapshot)
        {
        }

        /// <summary>
        /// Passes a caller-chosen channel type to BaseResponse so a derived record can share every
        /// field.
        /// </summary>
        protected Snapshot(MessageChannelTypes channelType) : base(channelType)
        {
        }

        #region Private Stuff

        private long id;
        private string symbol;
        private string side;
        /// <summary>
        /// Timestamps are plain long here, so zero is the only unset value, unlike the nullable
        /// ones in the FundingCredits snapshot. The converter casts to long and throws on a null
        /// element instead of storing null.
        /// </summary>
        private long mtsCreate;
        private long mtsUpdate;
        private decimal amount;
        /// <summary>
        /// Holds whatever object the converter assigns, which is the unconverted JToken from the
        /// array.
        /// </summary>
        private object flags;
        private string status;
        private decimal rate;
        private int period;
        private long mtsOpening;
        private long mtsLastPayout;
        /// <summary>
        /// These booleans come from integer elements in the array, and only 1 maps to true.
        /// </summary>
        private bool notify;
        private bool hidden;
        private bool insure;
        private bool renew;
        private decimal rateReal;
        private bool noClose;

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
        public long MtsCreated
        {
            get { return this.mtsCreate; }
            set { this.mtsCreate = value; }
        }

        public long MtsUpdate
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

        public long MtsOpening
        {
            get { return this.mtsOpening; }
            set { this.mtsOpening = value; }
        }

        public long MtsLastPayout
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

        #endregion
    }
}
