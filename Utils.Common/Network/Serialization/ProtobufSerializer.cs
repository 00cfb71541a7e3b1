/*
 * Turns each message into one protobuf-encoded byte array and back with protobuf-net, with no
 * length prefix or other framing.
 */
namespace Utils.Common.Network.Serialization
{
	using System.Collections.Generic;
	using System.IO;
	using ProtoBuf;

	/// <summary>
	/// One protobuf message for each network message.
	/// </summary>
	public class ProtobufSerializer<T> : INetworkSerializer<T>
	{
		public byte[] Serialize(T message)
		{
			using var stream = new MemoryStream();
			Serializer.Serialize(stream, message);
			return stream.ToArray();
		}

		public IEnumerable<T> Deserialize(byte[] data)
		{
			using var stream = new MemoryStream(data);
			// The iterator decodes only when enumerated, and yields exactly one message.
			yield return Serializer.Deserialize<T>(stream);
		}
	}
}
