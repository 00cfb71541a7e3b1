/*
 * Wraps the error object of a JSON reply, and a null Error is left out when serializing.
 */
using Newtonsoft.Json;

sealed class ErrorEnvelope
{
    private ErrorDetail _error;

    [JsonProperty(PropertyName = "error", NullValueHandling = NullValueHandling.Ignore)]
    public ErrorDetail Error
    {
        get {
            return _error;
        }

        set {
            _error = value;
        }
    }
}
