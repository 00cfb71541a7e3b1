namespace Utils.Common.Network.Serialization
{
	using System.Collections.Generic;

	/// <summary>
	/// Turns messages into the bytes of one network message, and one network message back into
	/// messages.
	/// </summary>
	public interface INetworkSerializer<T>
	{
		byte[] Serialize(T message);

		IEnumerable<T> Deserialize(byte[] data);
	}
}
