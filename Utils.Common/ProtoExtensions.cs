namespace Utils.Common
{
	using System.IO;
	using ProtoBuf;

	public static class ProtoExtensions
	{
		/// <summary>
		/// The protobuf message held in the bytes.
		/// </summary>
		public static T DeserializeProto<T>(this byte[] data)
		{
			using var stream = new MemoryStream(data);
			return Serializer.Deserialize<T>(stream);
		}

		/// <summary>
		/// The message as protobuf bytes.
		/// </summary>
		public static byte[] SerializeProto<T>(this T message)
		{
			using var stream = new MemoryStream();
			Serializer.Serialize(stream, message);
			return stream.ToArray();
		}
	}
}
