/*
 * Callbacks for sent, modified and canceled orders, each with optional TPlusLimits, and for closed
 * positions.
 */
using OBVENO.DataFeedsCore;

internal interface IOrderExecutionHandler
{
	void OnOrderSent(Order p0, TPlusLimits? limits);

	void OnOrderModified(Order p0, Order newOrder, TPlusLimits? limits);

	void OnOrderCanceled(Order p0, TPlusLimits? limits);

	void OnPositionClosed(Position p0);
}
