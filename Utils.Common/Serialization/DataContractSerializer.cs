namespace Utils.Common.Serialization
{
	using System.IO;
	using System.Runtime.Serialization;

	/// <summary>
	/// Objects as data-contract XML; a derived class may hand in a surrogate provider.
	/// </summary>
	public class DataContractSerializer : ISerializer
	{
		public byte[] Serialize<T>(T value)
		{
			using var stream = new MemoryStream();
			// The root contract comes from T, not from the value's run-time type, so a derived
			// instance needs to be a known type of T.
			CreateSerializer(typeof(T)).WriteObject(stream, value);
			return stream.ToArray();
		}

		public T Deserialize<T>(byte[] data)
		{
			using var stream = new MemoryStream(data);
			// The stream is read with T's contract, so data written for another root type does not
			// load as T.
			return (T)CreateSerializer(typeof(T)).ReadObject(stream);
		}

		public byte[] Serialize(object value, System.Type type)
		{
			using var stream = new MemoryStream();
			CreateSerializer(type).WriteObject(stream, value);
			return stream.ToArray();
		}

		/// <summary>
		/// For types known only at run time; it behaves like the generic overloads.
		/// </summary>
		public object Deserialize(byte[] data, System.Type type)
		{
			using var stream = new MemoryStream(data);
			return CreateSerializer(type).ReadObject(stream);
		}

		/// <summary>The surrogate provider used for each (de)serialization; null: none.</summary>
		protected virtual ISerializationSurrogateProvider GetSerializationSurrogateProvider() => null;

		/// <summary>
		/// A new serializer is built for every call, so a provider from
		/// GetSerializationSurrogateProvider applies from the next call on.
		/// </summary>
		private System.Runtime.Serialization.DataContractSerializer CreateSerializer(System.Type type)
		{
			var serializer = new System.Runtime.Serialization.DataContractSerializer(type);
			var provider = GetSerializationSurrogateProvider();
			if (provider != null)
				serializer.SetSerializationSurrogateProvider(provider);
			return serializer;
		}
	}
}
