/*
 * Response tagged ChannelConnected that pairs a socket channel with a connected flag; the
 * constructor sets the flag, and SetIsConnected can change it afterwards.
 */
using BRARIVIA.Binance.SystemMessages;

internal sealed class ChannelConnectedResponse : BaseResponse
{
    private readonly SocketChannel _connection;
    private bool _isConnected;

    public ChannelConnectedResponse(SocketChannel connection, bool isConnected) : base(MessageChannelTypes.ChannelConnected)
    { 
        _connection = connection;
        SetIsConnected(isConnected);
    }
    
    public SocketChannel GetConnection() => _connection;
    
    public bool GetIsConnected() => _isConnected;

    public void SetIsConnected(bool value) => _isConnected = value;
}
