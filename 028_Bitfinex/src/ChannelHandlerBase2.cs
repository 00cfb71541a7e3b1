/*
 * Keeps the state behind one websocket channel handler. This is a map from an integer channel key
 * to the raw subscription response stored for it, together with the request, response, data and
 * converter types and the message channel type fixed at construction. Subclasses install a JSON
 * serializer and two response factories through the protected setters, and callers read them back
 * through the public getters. Store, Remove and GetResponse maintain the map, and
 * GetPendingResponses exposes it directly.
 */
using Newtonsoft.Json;
using BRARIVIA.Bitfinex.SystemMessages;
using System;
using System.Collections.Generic;
using BRARIVIA.Bitfinex.WebSocket.Common.Raw;
using Utils.Common.Logging;

internal abstract class ChannelHandlerBase2
{
    /// <summary>
    /// One entry per channel key; a later Store with the same key replaces the earlier value.
    /// </summary>
    private readonly Dictionary<int, BaseResponseRaw> _channels = new Dictionary<int, BaseResponseRaw>();
    private readonly Type _requestType;
    private readonly Type _responseType;
    private readonly Type _dataType;
    private readonly Type _converterType;
    private readonly MessageChannelTypes _messageChannelType;
    /// <summary>
    /// Stays null until a subclass calls SetSerializer, so GetSerializer returns null before then.
    /// </summary>
    private JsonSerializer _context;
    /// <summary>
    /// _f1 backs GetArrayResponseFactory and _f2 backs GetResponseFactory; both are null until the
    /// matching setter runs.
    /// </summary>
    private Func<BaseResponseRaw, object, BaseResponse> _f1;
    private Func<BaseResponseRaw, object, BaseResponse> _f2;

    public abstract string ChannelName { get; }

    protected ChannelHandlerBase2(
        Type requestType,
        Type responseType,
        Type dataType,
        Type converterType,
        MessageChannelTypes messageChannelType)
    {
        this._requestType = requestType;
        this._responseType = responseType;
        this._dataType = dataType;
        this._converterType = converterType;
        this._messageChannelType = messageChannelType;
    }

    public IEnumerable<KeyValuePair<int, BaseResponseRaw>> GetPendingResponses()
    {
        // Hands out the dictionary itself, not a snapshot, so calling Store or Remove while a
        // caller is still enumerating makes that enumeration throw.
        return this._channels;
    }

    public Type GetRequestType()
    {
        return this._requestType;
    }

    public Type GetResponseType()
    {
        return this._responseType;
    }

    public Type GetDataType()
    {
        return this._dataType;
    }

    public Type GetConverterType()
    {
        return this._converterType;
    }

    public MessageChannelTypes GetChannelType()
    {
        return this._messageChannelType;
    }

    public JsonSerializer GetSerializer()
    {
        return this._context;
    }

    protected void SetSerializer(JsonSerializer value)
    {
        this._context = value;
    }

    public Func<BaseResponseRaw, object, BaseResponse> GetArrayResponseFactory()
    {
        return this._f1;
    }

    protected void SetArrayResponseFactory(Func<BaseResponseRaw, object, BaseResponse> value)
    {
        this._f1 = value;
    }

    public Func<BaseResponseRaw, object, BaseResponse> GetResponseFactory()
    {
        return this._f2;
    }

    protected void SetResponseFactory(Func<BaseResponseRaw, object, BaseResponse> value)
    {
        this._f2 = value;
    }

    public void Store(int key, BaseResponseRaw value)
    {
        if (value == null)
        {
            throw new ArgumentNullException("value");
        }
        // A repeated key is not an error. The previous value is logged at debug level and then
        // overwritten, so Store(5, a) followed by Store(5, b) leaves b under key 5.
        if (this._channels.ContainsKey(key))
        {
            var prevChannel = this._channels[key];
            LoggerHelper.LogDebug(this, "Channel key {0} exists. Prev channel {1}. New channel {2}", key, prevChannel, value);
        }
        this._channels[key] = value;
    }

    public void Remove(int key)
    {
        // Removing a key that is not present does nothing and does not throw.
        this._channels.Remove(key);
    }

    public BaseResponseRaw GetResponse(int key)
    {
        if (this._channels.TryGetValue(key, out BaseResponseRaw result))
        {
            return result;
        }
        // An unknown key throws ArgumentException rather than returning null.
        throw new ArgumentException("Channel was not found for channel key: " + key, nameof(key));
    }
}
