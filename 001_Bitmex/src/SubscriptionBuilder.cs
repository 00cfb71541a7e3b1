/*
 * Collects channels in the order they are added and builds a WebSocketRequest carrying the given
 * operation. Each argument is a channel's table name, plus a separator and the suffix when one was
 * given. AddChannel returns the builder so calls can be chained, and Build can be called again to
 * include channels added since.
 */
using System.Linq;
using System.Collections.Generic;
using BRARIVIA.Bitmex.WebSocket.Common;

sealed class SubscriptionBuilder
{
    private readonly RequestOperations _operation;
    private readonly string _suffix;

    private readonly List<TableConverterBase> _channels = new List<TableConverterBase>();

    public SubscriptionBuilder( RequestOperations operation, string suffix = null)
    {
        _operation = operation;
        _suffix = suffix;
    }

    public SubscriptionBuilder AddChannel< TChannel>( TChannel channel)
        where TChannel : TableConverterBase
    {
        _channels.Add(channel);
        return this;
    }

    public WebSocketRequest Build()
    {
        var webSocketRequest = new WebSocketRequest();

        webSocketRequest.Operation = _operation;
        webSocketRequest.Arguments = _channels.Select(GetChannelName).Cast< object>().ToArray();

        return webSocketRequest;
    }

    private string GetChannelName( TableConverterBase channel)
    {
        var tableName = channel.TableName;

        string s;
        // A null suffix gives the bare table name, while an empty suffix still appends the
        // separator.
        if (_suffix != null)
            s = StringTable.ls(-770916616) + _suffix;
        else
            s = string.Empty;

        return tableName + s;
    }
}
