namespace Utils.Common.Serialization
{
	/// <summary>
	/// Turns objects into bytes and back.
	/// </summary>
	public interface ISerializer
	{
		byte[] Serialize<T>(T value);

		T Deserialize<T>(byte[] data);

		/// <summary>An object as the given type (its own class or a base of it).</summary>
		byte[] Serialize(object value, System.Type type);

		object Deserialize(byte[] data, System.Type type);
	}
}
