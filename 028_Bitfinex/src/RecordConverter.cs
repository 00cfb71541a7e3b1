using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Reads a record from a JSON array.
/// </summary>
/// <typeparam name="T">The record type.</typeparam>
internal abstract class RecordConverter<T> : JsonConverter where T : class
{
	/// <summary>
	/// Creates a record from a JSON array.
	/// </summary>
	/// <param name="array">The JSON array.</param>
	/// <returns>The record.</returns>
	public abstract object CreateRecord(JArray array);

	/// <inheritdoc />
	public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
	{
		throw new NotSupportedException("Writing is not supported.");
	}

	/// <inheritdoc />
	public override object ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
	{
		if (reader == null)
		{
			throw new ArgumentNullException(nameof(reader));
		}

		if (objectType == null)
		{
			throw new ArgumentNullException(nameof(objectType));
		}

		if (serializer == null)
		{
			throw new ArgumentNullException(nameof(serializer));
		}

		// Records arrive as positional JSON arrays. A JSON object or a scalar at this position
		// makes JArray.Load throw before any record is built.
		JArray array = JArray.Load(reader);
		if (array == null)
		{
			throw new ArgumentNullException(nameof(array));
		}

		// An empty array has no fields to read, so it is rejected here rather than left to fail on
		// an index inside CreateRecord.
		if (array.Count == 0)
		{
			throw new IndexOutOfRangeException($"Unexpected empty array: {reader.Value}");
		}

		// Any failure inside CreateRecord, whether a bad index or a bad cast, is rethrown as
		// InvalidCastException. The original error is kept as the inner exception and the array
		// text goes into the message.
		try
		{
			return CreateRecord(array);
		}
		catch (Exception e)
		{
			throw new InvalidCastException($"Cannot create {typeof(T).FullName} from {array}", e);
		}
	}

	/// <inheritdoc />
	public override bool CanConvert(Type objectType)
	{
		if (objectType == null)
		{
			throw new ArgumentNullException(nameof(objectType));
		}

		// This also matches types derived from T, not only T itself.
		return typeof(T).IsAssignableFrom(objectType);
	}

	/// <summary>
	/// Reads an optional decimal value from a JSON array.
	/// </summary>
	/// <param name="array">The JSON array.</param>
	/// <param name="index">The element index.</param>
	/// <returns>The value, or <see langword="null"/> if the element is empty.</returns>
	protected decimal? ReadNullableDecimal(JArray array, int index)
	{
		// The value goes through double before decimal, so it can lose precision beyond about 15
		// significant digits. A JSON null yields null, while an index past the end throws.
		double? value = (double?)array[index];
		if (!value.HasValue)
		{
			return null;
		}

		return (decimal)value.Value;
	}
}
