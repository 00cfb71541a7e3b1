/*
 * Pairs each stream payload type with one MessageChannelTypes value. Every class derives from
 * WebSocketResponse of its payload and sets ChannelType in a parameterless constructor, so a
 * consumer of the queue can branch on the channel and know which payload it holds.
 */
using BRARIVIA.Binance.SystemMessages;
using BRARIVIA.Binance.WebSocket.Common;

namespace BRARIVIA.Binance.WebSocket.Model
{
    /// <summary>
    /// Stream messages on the connector's queue; each names its channel and carries its payload.
    /// </summary>
    internal sealed class TradeMessage : WebSocketResponse<TradeData>
    {
        /// <summary>
        /// ChannelType comes from the constructor and never from the payload, so even a message
        /// with a default payload reports Trade.
        /// </summary>
        public TradeMessage() => ChannelType = MessageChannelTypes.Trade;
    }

    internal sealed class DepthMessage : WebSocketResponse<DepthData>
    {
        public DepthMessage() => ChannelType = MessageChannelTypes.Depth;
    }

    internal sealed class BookTickerMessage : WebSocketResponse<BookTickerData>
    {
        public BookTickerMessage() => ChannelType = MessageChannelTypes.BookTicker;
    }

    internal sealed class MarkPriceMessage : WebSocketResponse<MarkData>
    {
        public MarkPriceMessage() => ChannelType = MessageChannelTypes.MarkPrice;
    }

    /// <summary>
    /// A forced liquidation order of the futures market.
    /// </summary>
    internal sealed class LiquidationMessage2 : WebSocketResponse<LiquidationData>
    {
        public LiquidationMessage2() => ChannelType = MessageChannelTypes.FuturesLiquidations;
    }

    internal sealed class SpotAccountUpdateResponse : WebSocketResponse<SpotAccountUpdate>
    {
        public SpotAccountUpdateResponse() => ChannelType = MessageChannelTypes.SpotAccountUpdate;
    }

    internal sealed class SpotPositionUpdateResponse : WebSocketResponse<SpotPositionUpdate>
    {
        public SpotPositionUpdateResponse() => ChannelType = MessageChannelTypes.SpotPositionUpdate;
    }
}
