/*
 * Defines the shared base for WebSocket stream channels. Each subclass supplies a stream path and
 * a parser for raw messages, while the base holds the channel type, an optional JSON converter,
 * and an API type and base address that are set after construction. The connection URI and the API
 * type stamped onto parsed responses both come from those later-set values, so they must be
 * assigned before the channel is used.
 */
using System;
using Newtonsoft.Json;
using BRARIVIA.Binance;
using BRARIVIA.Binance.SystemMessages;
using BRARIVIA.Binance.WebSocket.Common;
using Utils.Common;

internal abstract class SocketChannel
{
    private readonly JsonConverter _converter;
    private readonly WebSocketChannelTypes _channelType;
    private ApiTypes _apiType;
    private string _baseAddress;

    public abstract string GetStreamPath();

    protected abstract BaseResponse ParseResponse(string message);

    protected SocketChannel(WebSocketChannelTypes channelType, JsonConverter converter = null)
    {
        _converter = converter;
        _channelType = channelType;
    }

    protected JsonConverter GetConverter()
    {
        return _converter;
    }

    public Uri GetUri()
    {
        // Joins the base address, a fixed separator and the subclass's stream path, so
        // SetBaseAddress must run first.
        return new Uri(GetBaseAddress() + ResourceStrings.GetString(-1823748513) + GetStreamPath());
    }

    public WebSocketChannelTypes GetChannelType()
    {
        return _channelType;
    }

    public ApiTypes GetApiType()
    {
        return _apiType;
    }

    public void SetApiType(ApiTypes apiType)
    {
        _apiType = apiType;
    }

    public string GetBaseAddress()
    {
        return _baseAddress;
    }

    public void SetBaseAddress(string baseAddress)
    {
        _baseAddress = baseAddress;
    }

    /// <summary>
    /// Rejects whitespace-only text as well as null before the subclass parses it.
    /// </summary>
    public BaseResponse Parse(string message)
    {
        if (StringExtensions.IsNullOrWhiteSpace(message))
            throw new ArgumentNullException(ResourceStrings.GetString(-1823746173));

        var response = ParseResponse(message);
        // A subclass may return null for messages it ignores; null passes through without an API
        // type.
        if (response != null)
            response.ApiType = GetApiType();

        return response;
    }
}
