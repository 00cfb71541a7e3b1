namespace BRARIVIA.Binance.WebSocket.Common
{
    /// <summary>
    /// Which stream address a channel opens: the raw one (one stream, or the user data stream by
    /// its listen key) or the combined one (several streams, each message wrapped with its name).
    /// </summary>
    internal enum WebSocketChannelTypes
    {
        Control,
        Combined
    }
}
