using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Trade
{
    /// <summary>
    /// The authenticated channel's trade executions ("te").
    /// </summary>
    internal class ChannelTe : PrivateChannel<UpdateTe, ConverterTe>
    {
        public ChannelTe() : base(MessageChannelTypes.MyTradeTe, "te")
        {
        }
    }

    /// <summary>
    /// The authenticated channel's trade updates with their fees ("tu").
    /// </summary>
    internal class ChannelTu : PrivateChannel<UpdateTu, ConverterTu>
    {
        public ChannelTu() : base(MessageChannelTypes.MyTradeTu, "tu")
        {
        }
    }
}
