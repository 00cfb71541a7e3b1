namespace Utils.Common.Serialization
{
	/// <summary>
	/// Values as JSON text and back, by the name the connectors call.
	/// </summary>
	public static class SerializerExtensions
	{
		/// <summary>
		/// The program's serializer, set once its container is built.
		/// </summary>
		public static ISerializer Serializer { get; set; }

		public static string Serialize<T>(T value, bool withTypes) => value.Serialize(withTypes);

		public static T Deserialize<T>(string json, bool withTypes) => json.Deserialize<T>(withTypes);

		/// <summary>
		/// The value as the serializer writes it, read as UTF-8 text.
		/// </summary>
		public static string SerializeAsString<T>(this ISerializer serializer, T value) =>
			System.Text.Encoding.UTF8.GetString(serializer.Serialize(value));

		/// <summary>
		/// Reads a value from text that <see cref="SerializeAsString{T}"/> wrote.
		/// </summary>
		public static T Deserialize<T>(this ISerializer serializer, string data) =>
			serializer.Deserialize<T>(System.Text.Encoding.UTF8.GetBytes(data));

		/// <summary>
		/// As <see cref="SerializeAsString{T}(ISerializer, T)"/>; withTypes writes JSON with the value's type name, so that
		/// a value kept as an interface or base type reads back as its own class.
		/// </summary>
		public static string SerializeAsString<T>(this ISerializer serializer, T value, bool withTypes) =>
			withTypes ? value.Serialize(typeof(T), true) : serializer.SerializeAsString(value);

		/// <summary>
		/// Reads a value from text that <see cref="SerializeAsString{T}(ISerializer, T, bool)"/> wrote with the same flag.
		/// </summary>
		public static T Deserialize<T>(this ISerializer serializer, string data, bool withTypes) =>
			withTypes ? data.Deserialize<T>(typeof(T), true) : serializer.Deserialize<T>(data);

		/// <summary>
		/// Writes a value as the given type, for callers that know the type only at run time.
		/// </summary>
		public static byte[] Serialize(this ISerializer serializer, object value, System.Type type) =>
			(byte[])SerializeMethod.MakeGenericMethod(type).Invoke(serializer, new[] { value });

		/// <summary>
		/// Reads a value of the given type; with no data the default value is returned, and with an error handler a
		/// failure is reported to it and gives the default value too.
		/// </summary>
		public static object Deserialize(this ISerializer serializer, byte[] data, System.Type type, object defaultValue = null, System.Action<System.Exception> onError = null)
		{
			if (data == null || data.Length == 0)
				return defaultValue;
			try
			{
				return DeserializeMethod.MakeGenericMethod(type).Invoke(serializer, new object[] { data });
			}
			catch (System.Reflection.TargetInvocationException e) when (onError != null)
			{
				onError(e.InnerException ?? e);
				return defaultValue;
			}
		}

		/// <summary>
		/// Reads a value as <see cref="Settings.SettingsGroup"/> reads its files: <paramref name="prepareData"/> is given
		/// the stored text first; data that cannot be read goes to <paramref name="onError"/>: handled, it gives the
		/// default value, else (or with no handler) the error is thrown.
		/// </summary>
		public static T Deserialize<T>(this ISerializer serializer, byte[] data, DeserializeErrorEventHandler onError, PrepareDataEventHandler prepareData)
		{
			try
			{
				if (prepareData != null)
					data = prepareData(data.GetString()).ToBytes();
				return serializer.Deserialize<T>(data);
			}
			catch (System.Exception exception) when (onError != null)
			{
				var args = new DeserializeErrorEventArgs(exception);
				onError(args);
				if (!args.Handled)
					throw;
				return default;
			}
		}

		private static readonly System.Reflection.MethodInfo SerializeMethod = typeof(ISerializer).GetMethod(nameof(ISerializer.Serialize), 1, new[] { System.Type.MakeGenericMethodParameter(0) });

		private static readonly System.Reflection.MethodInfo DeserializeMethod = typeof(ISerializer).GetMethod(nameof(ISerializer.Deserialize), 1, new[] { typeof(byte[]) });
	}
}
