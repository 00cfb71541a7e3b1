using Newtonsoft.Json;

namespace OBVENO.Serializers
{
    /// <summary>
    /// Reads and writes JSON through a connector's converter: the converter takes the types it
    /// can convert, the serializer's defaults the rest.
    /// </summary>
    public static class JsonConverterExtensions
    {
        public static T DeserializeObject<T>(this JsonConverter converter, string json)
            => JsonConvert.DeserializeObject<T>(json, converter);

        public static string SerializeObject(this JsonConverter converter, object value)
            => JsonConvert.SerializeObject(value, converter);
    }
}
