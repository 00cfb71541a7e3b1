/*
 * Root of REST and WebSocket messages: the channel type is fixed at construction, and ToString
 * serializes the whole object, ChannelType included, to JSON.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitmex.SystemMessages;

public abstract class BaseResponse
{
    private readonly MessageChannelTypes _channelType;

    protected BaseResponse(MessageChannelTypes channelType)
    {
        _channelType = channelType;
    }

    public MessageChannelTypes ChannelType => _channelType;

    public override string ToString() => JsonConvert.SerializeObject(this);
}
