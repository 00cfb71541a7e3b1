/// <summary>
/// Event properties of a subscription click: the product's marketing key.
/// </summary>
internal sealed class SubscriptionKey<T>
{
	public SubscriptionKey(T key)
	{
		Key = key;
	}

	public T Key { get; }
}
