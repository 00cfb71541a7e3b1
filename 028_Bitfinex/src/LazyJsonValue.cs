/*
 * Parses the JSON payload into TValue on first request and keeps the result. An empty payload
 * gives null, and a null parse result is not kept, so the next call parses again.
 */
using Newtonsoft.Json;
using Utils.Common;

internal class LazyJsonValue<TValue> : ResponseData where TValue : class
{
    private volatile TValue value;

    public TValue GetValue()
    {
        if (StringExtensions.IsNullOrEmpty(GetJsonPayload()))
        {
            return null;
        }

        TValue result = value;
        if (result == null)
        {
            result = Deserialize(GetJsonPayload());
            value = result;
        }

        return result;
    }

    internal virtual TValue Deserialize(string json)
    {
        return JsonConvert.DeserializeObject<TValue>(json);
    }
}
