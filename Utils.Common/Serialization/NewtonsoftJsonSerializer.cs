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
	}
}
