/*
 * Requests the status of one order by POST to "1/order/status" on the V1 channel, expecting an
 * OrderResponse. order_id is sent only when set.
 */
using Newtonsoft.Json;

internal sealed partial class OrderReferenceMessage : TypedMessage<OrderResponse>
{
    public OrderReferenceMessage() : base(true, "1/order/status", ChannelDescriptor.V1, HttpMethod.Post)
    {
    }

    private long? orderId;

    [JsonProperty(PropertyName = "order_id", NullValueHandling = NullValueHandling.Ignore)]
    public long? OrderId
    {
        get
        {
            return orderId;
        }
        set
        {
            orderId = value;
        }
    }
}
