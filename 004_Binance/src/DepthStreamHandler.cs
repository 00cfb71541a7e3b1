/*
 * Subscription message whose stream path is the base path, then the stream name, then a fixed
 * suffix. SetStreamName must be called before the path is built.
 */
using System;
using System.Text;

using Utils.Common;

using BRARIVIA.Binance.WebSocket.Model;

internal sealed class DepthStreamHandler : SubscriptionMessage<bm, DepthMessage, DepthData>
{
    private string _streamName;

    public string GetStreamName() => _streamName;

    public void SetStreamName(string value) => _streamName = value;

    protected override void AppendStreamPath(StringBuilder builder)
    {
        // A null, empty or whitespace-only name throws before anything is appended to the builder.
        if (GetStreamName().IsNullOrWhiteSpace())
        {
            throw new ArgumentNullException(ResourceStrings.GetString(-1823746082));
        }

        base.AppendStreamPath(builder);

        builder.Append($"{GetStreamName()}{ResourceStrings.GetString(-1823746243)}");
    }
}
