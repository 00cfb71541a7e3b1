/*
 * Base for per-channel handlers. The constructor fixes the channel's name, lookup keys and four
 * associated types. Subclasses later supply a JSON serializer and two message factories through
 * protected setters. The serializer and factories stay null until the matching setter runs.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.SystemMessages;
using BRARIVIA.Bitfinex.WebSocket.Common.Raw;
using Utils.Common;

internal abstract class ChannelHandlerBase
{
    private readonly string[] channelNameAliases;
    private readonly string channelName;
    private readonly string[] identificators;
    private JsonSerializer? jsonSerializer;
    private Func<string, object, BaseResponse>? publicChannelFactoryWithData;
    private Func<string, object, BaseResponse>? privateChannelFactoryWithData;

    private readonly Type requestType;
    private readonly Type responseType;
    private readonly Type messageType;
    private readonly Type rawType;

    protected ChannelHandlerBase(Type requestType, Type responseType, Type messageType, Type rawType, string channelName, params string[] channelNameAliases)
    {
        if (channelName.IsNullOrWhiteSpace() && (channelNameAliases?.Length ?? 0) == 0)
            throw new ArgumentException(nameof(channelName));

        // Keys are the name plus the aliases, with duplicates removed and first occurrences kept.
        // Example: name "book" with aliases {"b", "book"} gives {"book", "b"}. A blank name uses
        // the aliases as given, and no aliases gives just {name}.
        var names = channelName.IsNullOrWhiteSpace()
            ? channelNameAliases
            : (channelNameAliases?.Length ?? 0) == 0
                ? new[] { channelName }
                : new[] { channelName }.Union(channelNameAliases ?? throw new ArgumentNullException(nameof(channelNameAliases))).ToArray();

        this.channelNameAliases = names;
        this.channelName = channelName;
        // Holds the aliases alone, without the channel name, for GetKeyParts.
        this.identificators = channelNameAliases;
        this.requestType = requestType;
        this.responseType = responseType;
        this.messageType = messageType;
        this.rawType = rawType;
    }

    /// <summary>
    /// Returns the stored array itself, so callers can change its elements.
    /// </summary>
    public String[] GetKeys()
    {
        return channelNameAliases;
    }

    public String GetChannelName()
    {
        return channelName;
    }

    public String[] GetKeyParts()
    {
        return identificators;
    }

    public JsonSerializer GetSerializer()
    {
        return jsonSerializer;
    }

    protected void SetSerializer(JsonSerializer jsonSerializer)
    {
        this.jsonSerializer = jsonSerializer;
    }

    public Func<string, object, BaseResponse> GetMessageFactory()
    {
        return publicChannelFactoryWithData;
    }

    protected void SetMessageFactory(Func<string, object, BaseResponse> publicChannelFactoryWithData)
    {
        this.publicChannelFactoryWithData = publicChannelFactoryWithData;
    }

    public Func<string, object, BaseResponse> GetAltMessageFactory()
    {
        return privateChannelFactoryWithData;
    }

    protected void SetAltMessageFactory(Func<string, object, BaseResponse> privateChannelFactoryWithData)
    {
        this.privateChannelFactoryWithData = privateChannelFactoryWithData;
    }

    /// <summary>
    /// Returns the constructor's first type argument, requestType.
    /// </summary>
    public Type GetModelType()
    {
        return requestType;
    }

    /// <summary>
    /// Returns the constructor's second type argument, responseType.
    /// </summary>
    public Type GetRawModelType()
    {
        return responseType;
    }

    /// <summary>
    /// Returns the constructor's third type argument, messageType.
    /// </summary>
    public Type GetResponseType()
    {
        return messageType;
    }

    /// <summary>
    /// Returns the constructor's fourth type argument, rawType.
    /// </summary>
    public Type GetErrorType()
    {
        return rawType;
    }
}
