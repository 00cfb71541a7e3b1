namespace Utils.Common.Serialization
{
	/// <summary>
	/// Values as JSON text and back, by the name the connectors call.
	/// </summary>
	public static class SerializerExtensions
	{
		public static string Serialize<T>(T value, bool withTypes) => value.Serialize(withTypes);

		public static T Deserialize<T>(string json, bool withTypes) => json.Deserialize<T>(withTypes);
	}
}
