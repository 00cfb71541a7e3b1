namespace Utils.Common.Serialization
{
	using System;
	using Newtonsoft.Json;

	/// <summary>
	/// Values as JSON text and back.
	/// </summary>
	public static class JsonExtensions
	{
		/// <param name="withTypes">Write the .NET type names where the declared type does not tell.</param>
		public static string Serialize<T>(this T value, bool withTypes) => JsonConvert.SerializeObject(value, Settings(withTypes));

		/// <param name="withTypes">Read the .NET type names that <see cref="Serialize{T}"/> wrote.</param>
		public static T Deserialize<T>(this string json, bool withTypes) => JsonConvert.DeserializeObject<T>(json, Settings(withTypes));

		/// <summary>
		/// As JSON text without type names.
		/// </summary>
		public static string Serialize<T>(this T value) => value.Serialize(false);

		public static T Deserialize<T>(this string json) => json.Deserialize<T>(false);

		/// <summary>
		/// As JSON text of the given type, the value's runtime type where it is a derived one.
		/// </summary>
		public static string Serialize<T>(this T value, Type type, bool withTypes) => JsonConvert.SerializeObject(value, type, Settings(withTypes));

		public static T Deserialize<T>(this string json, Type type, bool withTypes) => (T)JsonConvert.DeserializeObject(json, type, Settings(withTypes));

		private static JsonSerializerSettings Settings(bool withTypes) => new JsonSerializerSettings
		{
			TypeNameHandling = withTypes ? TypeNameHandling.Auto : TypeNameHandling.None
		};
	}
}
