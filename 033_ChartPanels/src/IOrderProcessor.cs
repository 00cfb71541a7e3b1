/*
 * Tracks a pending-order flag and either changes an order's price or returns an Order built with a
 * new price.
 */
using OBVENO.DataFeedsCore;

public interface IOrderProcessor
{
	bool IsOrderPending();

	void SetOrderPending(bool p0);

	void ModifyOrderPrice(Order p0, decimal p1);

	Order CloneOrderWithPrice(Order p0, decimal p1);
}
