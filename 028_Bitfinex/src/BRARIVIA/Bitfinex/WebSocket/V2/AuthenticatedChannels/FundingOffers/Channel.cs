using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingOffers
{
    /// <summary>
    /// The authenticated channel's FundingOffers messages: the snapshot ("fos"), new, update and close.
    /// </summary>
    internal class Channel : PrivateDataChannel<Update, Snapshot, ConverterUpdate, ConverterSnapshot>
    {
        public Channel() : base(MessageChannelTypes.FundingOffersSnapshot, MessageChannelTypes.FundingOffersUpdate, "fos", "fon", "fou", "foc")
        {
        }
    }

    /// <summary>
    /// One changed entry: the snapshot's fields under the update's channel type.
    /// </summary>
    internal class Update : Snapshot
    {
        public Update() : base(MessageChannelTypes.FundingOffersUpdate)
        {
        }
    }
}
