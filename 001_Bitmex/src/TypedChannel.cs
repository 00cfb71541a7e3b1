/*
 * Base for table channels that gives TableConverterBase the request, subscription-result and
 * TResponse types, plus a new default JsonSerializer for each instance.
 */
using BRARIVIA.Bitmex.SystemMessages;
using BRARIVIA.Bitmex.WebSocket.Common;
using Newtonsoft.Json;

abstract class TypedChannel< TResponse> : TableConverterBase
    where TResponse : BaseResponse
{
    protected TypedChannel() : base( typeof (WebSocketRequest),  typeof (SubscriptionResultMessage),  typeof (TResponse))
    {
        SetSerializer(new JsonSerializer());
    }
}
