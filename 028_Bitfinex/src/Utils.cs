/*
 * Turns incoming WebSocket JSON frames into typed response objects through a Json.NET converter,
 * and defines a small ticker record read from a fixed-length array. ReadJson sends arrays to
 * ReadArray and objects to ReadObject. Array frames are routed by their first number: zero goes to
 * the authenticated handlers, keyed by the second element, and any other number goes to the
 * handler recorded for that channel id. Object frames either confirm a subscription, which adds an
 * entry to _activeChannels, or are events such as unsubscribe, which removes it. Handlers must be
 * registered before frames arrive, since a failed lookup yields a not-parsed response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIVIA.Bitfinex.SystemMessages;
using BRARIVIA.Bitfinex.WebSocket.V2;
using BRARIVIA.Bitfinex.WebSocket.Common.Raw;
using Utils.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Keeps three lookup tables: handlers by channel name for subscriptions, handlers by key for
/// channel-zero frames, and handlers by the numeric id assigned when a subscription is confirmed;
/// the two IEnumerable views list the first two tables.
/// </summary>
internal sealed class ResponseJsonConverter : JsonConverter, IEnumerable<ChannelHandlerBase2>, IEnumerable<ChannelHandlerBase>
{
	/// <summary>
	/// When the second element of a channel-zero frame is one of these keys, a plain channel
	/// message is returned and no handler is looked up.
	/// </summary>
	private readonly HashSet<string> _authenticatedChannelIds = new HashSet<string>
	{
		ResourceStrings.LookupString(106669634),
		ResourceStrings.LookupString(106669641)
	};

	private readonly Dictionary<string, ChannelHandlerBase> _authenticatedChannels = new Dictionary<string, ChannelHandlerBase>();

	private readonly Dictionary<string, ChannelHandlerBase2> _channels = new Dictionary<string, ChannelHandlerBase2>();

	/// <summary>
	/// Only ReadPublicChannel adds to this map and only the unsubscribe event removes from it; an
	/// array frame whose id is missing here is not parsed.
	/// </summary>
	private readonly Dictionary<int, ChannelHandlerBase2> _activeChannels = new Dictionary<int, ChannelHandlerBase2>();

	/// <summary>
	/// The converter only reads, so serializing through it always throws.
	/// </summary>
	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException(ResourceStrings.LookupString(106668545));
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		if (reader == null)
		{
			throw new ArgumentNullException(ResourceStrings.LookupString(106669744));
		}
		if (objectType == null)
		{
			throw new ArgumentNullException(ResourceStrings.LookupString(106669733));
		}
		if (serializer == null)
		{
			throw new ArgumentNullException(ResourceStrings.LookupString(106669738));
		}
		// Any exception from the readers, including a failed ToObject conversion, is returned as
		// an exception response instead of reaching the serializer's caller.
		try
		{
			if (reader.TokenType != JsonToken.StartArray)
			{
				return ReadObject(reader);
			}
			return ReadArray(reader);
		}
		catch (Exception exception)
		{
			return BitfinexExtensions.ToExceptionResponse(ResourceStrings.LookupString(106669727), exception, existingValue, reader);
		}
	}

	private object ReadArray(JsonReader reader)
	{
		JArray jArray = JArray.Load(reader);
		// Only two- or three-element arrays count as frames, for example [5, [..]] or [5, "x",
		// [..]].
		if (jArray.Count != 2 && jArray.Count != 3)
		{
			return BitfinexExtensions.ToNotParsedResponse(ResourceStrings.LookupString(106669819), jArray);
		}
		int chanId = jArray.First.ToObject<int>();
		// Id 0 is reserved for authenticated traffic, which is routed by the string in the second
		// slot.
		if (chanId == 0)
		{
			return ReadAuthenticatedChannel(jArray);
		}
		return ReadChannel(chanId, jArray);
	}

	private object ReadChannel(int chanId, JArray jArray)
	{
		if (!_activeChannels.TryGetValue(chanId, out var handler))
		{
			return BitfinexExtensions.ToNotParsedResponse(ResourceStrings.LookupString(106669861) + chanId + ResourceStrings.LookupString(106669846), jArray);
		}
		// A three-element frame whose middle string equals this marker returns null, so the caller
		// gets no response object for it.
		if (jArray.Count == 3 && (string)jArray[1] == ResourceStrings.LookupString(106669090))
		{
			return null;
		}
		// The last element is the payload; a payload that is not an array is passed on as a
		// channel message string.
		JToken last = jArray.Last;
		if (last.Type != JTokenType.Array)
		{
			return BitfinexExtensions.ToChannelMessage(handler.ChannelName, chanId, last.ToObject<string>());
		}
		// Fetched from the handler by channel id before the payload is checked; ReadPublicChannel
		// stores one response per id through Store.
		BaseResponseRaw baseResponseRaw = handler.GetResponse(chanId);
		// An empty array payload such as [5, []] is reported as not parsed.
		if (last.First == null)
		{
			return BitfinexExtensions.ToNotParsedResponse(ResourceStrings.LookupString(106669861) + chanId + ResourceStrings.LookupString(106669839), jArray);
		}
		// A nested payload such as [[1,2],[3,4]] is read as an array of the handler's data type
		// and goes to the array factory; a flat one such as [1,2] is read as one row.
		if (last.First.Type == JTokenType.Array)
		{
			object rows = last.ToObject(handler.GetDataType().MakeArrayType(), handler.GetSerializer());
			return handler.GetArrayResponseFactory().Invoke(baseResponseRaw, rows);
		}
		object row = last.ToObject(handler.GetDataType(), handler.GetSerializer());
		return handler.GetResponseFactory().Invoke(baseResponseRaw, row);
	}

	private object ReadAuthenticatedChannel(JArray jArray)
	{
		string channelKey = (string)jArray[1];
		if (_authenticatedChannelIds.Contains(channelKey))
		{
			return BitfinexExtensions.ToChannelMessage(channelKey, ResourceStrings.LookupString(106669922));
		}
		if (!_authenticatedChannels.TryGetValue(channelKey, out var handler))
		{
			return BitfinexExtensions.ToNotParsedResponse(ResourceStrings.LookupString(106669918), jArray);
		}
		BaseResponse response;
		JToken last = jArray.Last;
		// When the key equals the handler's own channel name, the payload is read as the raw model
		// and passed to the main factory; any other key registered to this handler uses the model
		// type and the alternate factory.
		if (handler.GetChannelName() == channelKey)
		{
			object rawModel = last.ToObject(handler.GetRawModelType(), handler.GetSerializer());
			response = handler.GetMessageFactory().Invoke(channelKey, rawModel);
		}
		else
		{
			object model = last.ToObject(handler.GetModelType(), handler.GetSerializer());
			response = handler.GetAltMessageFactory().Invoke(channelKey, model);
		}
		return response;
	}

	private object ReadObject(JsonReader reader)
	{
		JObject jObject = JObject.Load(reader);
		// Objects carrying this field are subscription confirmations; objects without it are
		// treated as events.
		JToken jToken = jObject[ResourceStrings.LookupString(106670008)];
		if (jToken != null)
		{
			return ReadPublicChannel(jObject, jToken);
		}
		return ReadEvent(jObject);
	}

	private object ReadEvent(JObject jObject)
	{
		string eventName = (string)jObject[ResourceStrings.LookupString(106669994)];
		if (eventName == ResourceStrings.LookupString(106668539))
		{
			return jObject.ToObject<InfoWebResponse>();
		}
		if (eventName == ResourceStrings.LookupString(106669982))
		{
			return jObject.ToObject<PongResponse>();
		}
		if (eventName == ResourceStrings.LookupString(106669955))
		{
			ErrorResponse errorResponse = jObject.ToObject<ErrorResponse>();
			// RawResponse holds the whole original object as text.
			errorResponse.RawResponse = jObject.ToString();
			return errorResponse;
		}
		if (eventName == ResourceStrings.LookupString(106670071))
		{
			UnsubscribeResponse unsubscribeResponse = jObject.ToObject<UnsubscribeResponse>();
			// If the id is known, it is removed from both the handler and the active map; an
			// unknown id returns an error response and leaves every table unchanged.
			if (_activeChannels.TryGetValue(unsubscribeResponse.ChanId, out var handler))
			{
				handler.Remove(unsubscribeResponse.ChanId);
				_activeChannels.Remove(unsubscribeResponse.ChanId);
			}
			else
			{
				return BitfinexExtensions.ToErrorResponse(ResourceStrings.LookupString(106670052), jObject);
			}
			return unsubscribeResponse;
		}
		if (eventName == ResourceStrings.LookupString(106668757))
		{
			// The status field, compared through CompareInvariant to a fixed value, decides
			// between the success and failure response types.
			if (((string)jObject[ResourceStrings.LookupString(106674232)]).CompareInvariant(ResourceStrings.LookupString(106674219)))
			{
				return jObject.ToObject<BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.AuthOkResponse>();
			}
			return jObject.ToObject<BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.AuthFailureResponse>();
		}
		return BitfinexExtensions.ToNotParsedResponse(ResourceStrings.LookupString(106674194), jObject);
	}

	private object ReadPublicChannel(JObject jObject, JToken channelIdToken)
	{
		string key = (string)channelIdToken;
		if (!_channels.TryGetValue(key, out var handler))
		{
			return BitfinexExtensions.ToNotParsedResponse(ResourceStrings.LookupString(106669861) + key + ResourceStrings.LookupString(106669846), jObject);
		}
		// Each handler supplies its own response type. Its ChanId becomes the key in
		// _activeChannels, and a repeated id replaces the handler stored earlier.
		BaseResponseRaw subscribeResponse = (BaseResponseRaw)jObject.ToObject(handler.GetResponseType());
		_activeChannels[subscribeResponse.ChanId] = handler;
		handler.Store(subscribeResponse.ChanId, subscribeResponse);
		return subscribeResponse;
	}

	public override bool CanConvert(Type objectType)
	{
		// Only target types that derive from BaseResponse use this converter.
		return typeof(BaseResponse).IsAssignableFrom(objectType);
	}

	public IEnumerator<ChannelHandlerBase2> GetEnumerator()
	{
		return _channels.Values.GetEnumerator();
	}

	public void RegisterChannelHandler(ChannelHandlerBase2 message)
	{
		if (message == null)
		{
			throw new ArgumentNullException(ResourceStrings.LookupString(106674189));
		}
		// Dictionary.Add throws ArgumentException if the channel name is already registered.
		_channels.Add(message.ChannelName, message);
	}

	public void RegisterSystemHandler(ChannelHandlerBase message)
	{
		if (message == null)
		{
			throw new ArgumentException(ResourceStrings.LookupString(106670008));
		}
		// One handler can own several keys. A key that is already taken throws from Add, and any
		// keys this handler added before it stay registered.
		foreach (string key in message.GetKeys())
		{
			_authenticatedChannels.Add(key, message);
		}
	}

	IEnumerator<ChannelHandlerBase> IEnumerable<ChannelHandlerBase>.GetEnumerator()
	{
		return _authenticatedChannels.Values.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		// Non-generic enumeration yields the subscription handlers, not the system ones.
		return GetEnumerator();
	}
}
/// <summary>
/// Ticker snapshot read by position from an 11-element array: symbol, then bid, bid size, ask, ask
/// size, daily change, relative change, last price, volume, high and low.
/// </summary>
internal sealed class TickerData
{
	private string _symbol;

	private decimal _bid;

	private decimal _bidSize;

	private decimal _ask;

	private decimal _askSize;

	private decimal _dailyChange;

	private decimal _dailyChangeRelative;

	private decimal _lastPrice;

	private decimal _volume;

	private decimal _high;

	private decimal _low;

	public TickerData(JContainer jContainer)
	{
		if (jContainer == null)
		{
			throw new ArgumentNullException(ResourceStrings.LookupString(106668450));
		}
		// Any length other than 11 is rejected, and an element that cannot be converted to string
		// or decimal makes the Json.NET explicit conversion throw.
		if (jContainer.Count != 11)
		{
			throw new ArgumentOutOfRangeException(ResourceStrings.LookupString(106668439));
		}
		SetSymbol((string)jContainer[0]);
		SetBid((decimal)jContainer[1]);
		SetBidSize((decimal)jContainer[2]);
		SetAsk((decimal)jContainer[3]);
		SetAskSize((decimal)jContainer[4]);
		SetDailyChange((decimal)jContainer[5]);
		SetDailyChangeRelative((decimal)jContainer[6]);
		SetLastPrice((decimal)jContainer[7]);
		SetVolume((decimal)jContainer[8]);
		SetHigh((decimal)jContainer[9]);
		SetLow((decimal)jContainer[10]);
	}

	/// <summary>
	/// These accessors are plain get and set pairs with no validation, so values set later can
	/// differ from the parsed array.
	/// </summary>
	public string GetSymbol()
	{
		return _symbol;
	}

	public void SetSymbol(string value)
	{
		_symbol = value;
	}

	public decimal GetBid()
	{
		return _bid;
	}

	public void SetBid(decimal value)
	{
		_bid = value;
	}

	public decimal GetBidSize()
	{
		return _bidSize;
	}

	public void SetBidSize(decimal value)
	{
		_bidSize = value;
	}

	public decimal GetAsk()
	{
		return _ask;
	}

	public void SetAsk(decimal value)
	{
		_ask = value;
	}

	public decimal GetAskSize()
	{
		return _askSize;
	}

	public void SetAskSize(decimal value)
	{
		_askSize = value;
	}

	public decimal GetDailyChange()
	{
		return _dailyChange;
	}

	public void SetDailyChange(decimal value)
	{
		_dailyChange = value;
	}

	public decimal GetDailyChangeRelative()
	{
		return _dailyChangeRelative;
	}

	public void SetDailyChangeRelative(decimal value)
	{
		_dailyChangeRelative = value;
	}

	public decimal GetLastPrice()
	{
		return _lastPrice;
	}

	public void SetLastPrice(decimal value)
	{
		_lastPrice = value;
	}

	public decimal GetVolume()
	{
		return _volume;
	}

	public void SetVolume(decimal value)
	{
		_volume = value;
	}

	public decimal GetHigh()
	{
		return _high;
	}

	public void SetHigh(decimal value)
	{
		_high = value;
	}

	public decimal GetLow()
	{
		return _low;
	}

	public void SetLow(decimal value)
	{
		_low = value;
	}
}
