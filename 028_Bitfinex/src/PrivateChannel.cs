using Newtonsoft.Json;
using BRARIVIA.Bitfinex.SystemMessages;
using BRARIVIA.Bitfinex.WebSocket.Common;

/// <summary>
/// Represents a WebSockets private data channel.
/// </summary>
/// <typeparam name="TRecord">The record type.</typeparam>
/// <typeparam name="TConverter">The converter that creates the records.</typeparam>
internal abstract class PrivateChannel<TRecord, TConverter> : ChannelHandlerBase
	where TRecord : class
	where TConverter : RecordConverter<TRecord>, new()
{
	/// <summary>
	/// Initializes a new instance of the <see cref="PrivateChannel{TRecord, TConverter}"/> class.
	/// </summary>
	/// <param name="channel">The channel type.</param>
	/// <param name="event_">The event name.</param>
	protected PrivateChannel(MessageChannelTypes channel, string event_)
		: base(typeof(TRecord), null, typeof(TConverter), null, null, new[] { event_ })
	{
		// The serializer must exist before the converter is added to it, because GetSerializer()
		// returns whatever was set here.
		SetSerializer(new JsonSerializer());
		// TConverter is the only converter registered, so private records are read only through
		// its CreateRecord over a JSON array.
		GetSerializer().Converters.Add(new TConverter());
		SetMessageFactory(null);
		// Private data is built by the alternate factory alone. The primary factory is cleared
		// just before, so private messages are never routed through it.
		SetAltMessageFactory(BitfinexExtensions.CreateMessageFactory<TRecord>(typeof(PrivateDataWebSocketResponse<TRecord>), channel));
	}
}
