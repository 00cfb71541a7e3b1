/// <summary>
/// The reply to an order request, read from its JSON when first asked for.
/// </summary>
internal sealed class OrderResponse : LazyJsonValue<OrderResponse2>
{
}

/// <summary>
/// The reply to <see cref="OrderRequest2"/>, read from its JSON when first asked for.
/// </summary>
internal sealed class ba : LazyJsonValue<Order2>
{
}
