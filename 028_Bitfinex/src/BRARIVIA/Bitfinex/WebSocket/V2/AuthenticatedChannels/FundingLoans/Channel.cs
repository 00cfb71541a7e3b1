using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingLoans
{
    /// <summary>
    /// The authenticated channel's FundingLoans messages: the snapshot ("fls"), new, update and close.
    /// </summary>
    internal class Channel : PrivateDataChannel<Update, Snapshot, ConverterUpdate, ConverterSnapshot>
    {
        public Channel() : base(MessageChannelTypes.FundingLoansSnapshot, MessageChannelTypes.FundingLoansUpdate, "fls", "fln", "flu", "flc")
        {
        }
    }

    /// <summary>
    /// One changed entry: the snapshot's fields under the update's channel type.
    /// </summary>
    internal class Update : Snapshot
    {
        public Update() : base(MessageChannelTypes.FundingLoansUpdate)
        {
        }
    }
}
