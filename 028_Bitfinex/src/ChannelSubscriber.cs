/*
 * Ties a channel handler to one set of raw request, raw response, data and converter types. The
 * constructor passes the four type arguments to the base, builds a serializer that carries a new
 * TJsonConverter, and registers two message factories, one for array data and one for
 * single-object data. CreateRequest builds an empty request and lets the caller fill it.
 * Unsubscribe searches the stored subscriptions for a matching symbol and turns that entry's
 * channel key into an unsubscribe request.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.SystemMessages;
using BRARIVIA.Bitfinex.WebSocket.Common;
using BRARIVIA.Bitfinex.WebSocket.Common.Raw;
using BRARIVIA.Bitfinex.WebSocket.V2;
using Utils.Common;

internal abstract class ChannelSubscriber<TRequestRaw, TResponseRaw, TDeserialization, TJsonConverter> : ChannelHandlerBase2
    where TRequestRaw : BaseRequestRaw, new()
    where TResponseRaw : BaseResponseRaw, new()
    where TDeserialization : class
    where TJsonConverter : RecordConverter<TDeserialization>, new()
{
    /// <summary>
    /// Only messageChannelTypeObject reaches the base, so GetChannelType reports it;
    /// messageChannelTypeArray is used only by the array factory.
    /// </summary>
    protected ChannelSubscriber(
        MessageChannelTypes messageChannelTypeArray,
        MessageChannelTypes messageChannelTypeObject)
        : base(
            typeof(TRequestRaw),
            typeof(TResponseRaw),
            typeof(TDeserialization),
            typeof(TJsonConverter),
            messageChannelTypeObject)
    {
        // The serializer has to be set first, because the next line reads it back through
        // GetSerializer to add the converter.
        SetSerializer(new JsonSerializer());
        GetSerializer().Converters.Add(new TJsonConverter());

        SetArrayResponseFactory(BitfinexExtensions.CreateRawMessageFactory<TDeserialization[]>(typeof(DataWebSocketResponse<TDeserialization[]>), messageChannelTypeArray));
        SetResponseFactory(BitfinexExtensions.CreateRawMessageFactory<TDeserialization>(typeof(DataWebSocketResponse<TDeserialization>), messageChannelTypeObject));
    }

    public TRequestRaw CreateRequest(Action<TRequestRaw> actionVisitor)
    {
        if (actionVisitor == null)
        {
            throw new ArgumentNullException("actionVisitor");
        }
        // The new() constraint allows a request to be built without arguments; the visitor then
        // sets its fields before it is returned.
        var result = new TRequestRaw();
        actionVisitor(result);
        return result;
    }

    public UnsubscribeRequest Unsubscribe(string symbolCode)
    {
        if (symbolCode.IsNullOrEmpty())
        {
            throw new ArgumentNullException(nameof(symbolCode));
        }

        // Every stored value is cast to TResponseRaw and its SymbolCode is compared with
        // CompareInvariant against the requested symbol.
        var channels = GetPendingResponses()
            .Where(o => ((TResponseRaw)o.Value).SymbolCode.CompareInvariant(symbolCode))
            .ToArray();
        // Exactly one match is required. No match, or several subscriptions for the same symbol on
        // this channel, throws instead of picking one.
        if (channels.Length == 0)
        {
            throw new InvalidOperationException("Couldn't get a channel id by the symbol code - " + symbolCode + " - for the channel - " + ChannelName);
        }
        if (channels.Length > 1)
        {
            throw new InvalidOperationException("Get several channels by the symbol code - " + symbolCode + " - for the channel - " + ChannelName);
        }

        return new UnsubscribeRequest { ChannelId = channels[0].Key };
    }
}
