namespace Utils.Common.Serialization
{
	using System.Text;
	using Newtonsoft.Json;

	/// <summary>
	/// Objects as UTF-8 JSON.
	/// </summary>
	public class NewtonsoftJsonSerializer : ISerializer
	{
		public byte[] Serialize<T>(T value) => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value));

		public T Deserialize<T>(byte[] data) => JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));

		/// <summary>JSON text; with <paramref name="withTypes"/> it carries the .NET type names.</summary>
		public T Deserialize<T>(string json, bool withTypes) => json.Deserialize<T>(withTypes);

		/// <summary>JSON bytes in an encoding (null: UTF-8), with settings (null: the defaults).</summary>
		public T Deserialize<T>(byte[] data, Encoding encoding, JsonSerializerSettings settings) =>
			JsonConvert.DeserializeObject<T>((encoding ?? Encoding.UTF8).GetString(data), settings);
	}
}
