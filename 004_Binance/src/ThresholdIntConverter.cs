/*
 * Json.NET converter for Int32 values. It writes each number raised to a threshold from a fixed
 * list and reads numbers back unchanged, with JSON null read as null.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;

internal sealed class ThresholdIntConverter : JsonConverter
{
    #region Fields

    [NotNull]
    private readonly Int32[] _values;

    #endregion

    #region Constructors

    public ThresholdIntConverter([NotNull] params Int32[] values)
    {
        _values = values;
    }

    #endregion

    #region Methods

    public override void WriteJson(JsonWriter writer, Object value, JsonSerializer serializer)
    {
        var timeSpanMs = (Int32)value;
        // Starts from the last threshold and takes the first one in list order that is not below
        // the value. With thresholds 100, 500, 1000, the value 300 is written as 500, 100 as 100,
        // and 2000 as 1000.
        var w = _values[_values.Length - 1];

        foreach (var valueMs in _values)
        {
            if (timeSpanMs <= valueMs)
            {
                w = valueMs;

                break;
            }
        }

        writer.WriteValue(w);
    }

    public override Object ReadJson(JsonReader reader, Type objectType, Object existingValue,
        JsonSerializer serializer)
    {
        return reader.Value == null ? (Int32?)null : Convert.ToInt32(reader.Value);
    }

    public override Boolean CanConvert(Type objectType)
    {
        return typeof(Int32).IsAssignableFrom(objectType);
    }

    #endregion
}
