/*
 * Extends Order2 with a long order id that is read from and written to JSON as "order_id".
 */
using Newtonsoft.Json;

internal class OrderResponse2 : Order2
{
    private long _id;

    [JsonProperty(PropertyName = "order_id", NullValueHandling = NullValueHandling.Ignore)]
    public long OrderId2
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }
}
