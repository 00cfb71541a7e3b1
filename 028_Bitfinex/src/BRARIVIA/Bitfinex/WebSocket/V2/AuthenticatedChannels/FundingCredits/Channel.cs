using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingCredits
{
    /// <summary>
    /// The authenticated channel's FundingCredits messages: the snapshot ("fcs"), new, update and close.
    /// </summary>
    internal class Channel : PrivateDataChannel<Update, Snapshot, ConverterUpdate, ConverterSnapshot>
    {
        public Channel() : base(MessageChannelTypes.FundingCreditsSnapshot, MessageChannelTypes.FundingCreditsUpdate, "fcs", "fcn", "fcu", "fcc")
        {
        }
    }

    /// <summary>
    /// One changed entry: the snapshot's fields under the update's channel type.
    /// </summary>
    internal class Update : Snapshot
    {
        public Update() : base(MessageChannelTypes.FundingCreditsUpdate)
        {
        }
    }
}
