namespace BRARIVIA.Plaza2
{
    /// <summary>
    /// What the connector does with the data of an instrument key: hold it back (Pending), pass it on
    /// (Subscribed) or drop it (Ignored).
    /// </summary>
    internal enum SubscriptionState
    {
        Pending,
        Subscribed,
        Ignored,
    }
}
