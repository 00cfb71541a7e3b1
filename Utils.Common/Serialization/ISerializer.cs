namespace Utils.Common.Serialization
{
	/// <summary>
	/// Turns objects into bytes and back.
	/// </summary>
	public interface ISerializer
	{
		byte[] Serialize<T>(T value);

		T Deserialize<T>(byte[] data);
	}
}
