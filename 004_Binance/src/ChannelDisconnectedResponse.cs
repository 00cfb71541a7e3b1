/*
 * Signals that a socket channel has closed. It is tagged with the ChannelDisconnected message type
 * and carries that channel plus whether reconnecting is allowed, both fixed at construction and
 * read back through the two getters.
 */
using BRARIVIA.Binance.SystemMessages;

/// <inheritdoc />
/// <summary>
///     Is going to raise when some communication channel is closed
/// </summary>
internal sealed class ChannelDisconnectedResponse : BaseResponse
{
    #region Fields

    private readonly SocketChannel _source;

    private readonly bool _reconnectAllowed;

    #endregion

    #region Constructor

    public ChannelDisconnectedResponse(SocketChannel source, bool reconnectAllowed)
        : base(MessageChannelTypes.ChannelDisconnected)
    {
        _source = source;
        _reconnectAllowed = reconnectAllowed;
    }

    #endregion

    #region Methods

    public SocketChannel GetConnection()
    {
        return _source;
    }

    public bool GetReconnectAllowed()
    {
        return _reconnectAllowed;
    }

    #endregion
}
