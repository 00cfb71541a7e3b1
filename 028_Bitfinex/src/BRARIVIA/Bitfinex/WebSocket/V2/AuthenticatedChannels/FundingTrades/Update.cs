using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.FundingTrades
{
    /// <summary>
    /// One funding trade update: the snapshot's fields under the update's channel type.
    /// </summary>
    class Update : Snapshot
    {
        public Update() : base(MessageChannelTypes.FundingTradesUpdate)
        {
        }
    }
}
