/*
 * Carries one Order as the read-only payload of an event.
 */
using OBVENO.DataFeedsCore;

internal sealed class OrderEventArgs : EventArgs
{
    private readonly Order _order;

    public OrderEventArgs(Order order)
    {
        _order = order;
    }

    public Order Order => _order;
}
