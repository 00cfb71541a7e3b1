using OBVENO.DataFeedsCore;

namespace BRARIVIA.Bitget;

/// <summary>
/// The connector's order books (the platform's <see cref="OBVENO.DataFeedsCore.Dom.DomBuilder"/>), which also starts a
/// security's book on the exchange: it subscribes the security's book channel on the stream it is given.
/// </summary>
public class DomBuilder : OBVENO.DataFeedsCore.Dom.DomBuilder
{
    private readonly Func<object, Task> _send;

    public DomBuilder(Func<object, Task> send)
    {
        _send = send;
    }

    /// <summary>Subscribes the book of <paramref name="security"/>; its updates come on the stream.</summary>
    public Task StartDom(Security security)
    {
        BeginChanges(security.Code);
        return _send(new WsMessages.WsRequest
        {
            Operation = "subscribe",
            Args = new object[] { new WsMessages.ChannelInfo(BitgetConstants.ProductType, BitgetWsSocketClient.WsDepth, security.Code) }
        });
    }
}
