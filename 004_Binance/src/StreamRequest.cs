using System.Text;
using BRARIVIA.Binance.WebSocket.Common;

/// <summary>
/// A single raw stream: its path is the message the subscription builds, followed by what
/// AppendStreamPath adds.
/// </summary>
internal abstract class StreamRequest : SocketChannel
{
    protected StreamRequest() : base(WebSocketChannelTypes.Control)
    {
    }

    public abstract string BuildMessage();

    public override string GetStreamPath()
    {
        var builder = new StringBuilder(BuildMessage());
        AppendStreamPath(builder);
        return builder.ToString();
    }

    protected virtual void AppendStreamPath(StringBuilder builder)
    {
    }
}
