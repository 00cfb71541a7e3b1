using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Wallets
{
    /// <summary>
    /// The authenticated channel's wallets: the snapshot ("ws") and the update of one wallet.
    /// </summary>
    internal class Channel : PrivateDataChannel<Update, Update, ConverterUpdate, ConverterUpdate>
    {
        public Channel() : base(MessageChannelTypes.WalletsSnapshot, MessageChannelTypes.WalletsUpdate, "ws", "wu")
        {
        }
    }
}
