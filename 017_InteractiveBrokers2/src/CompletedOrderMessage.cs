/*
 * Reuses the order message's contract, order and state payload, only retagging it with the
 * CompletedOrder message type.
 */
#region using

using IBApi;
using BRARIVIA.InteractiveBrokers2;
using static BRARIVIA.InteractiveBrokers2.IbMessage.MessageTypes;

#endregion

internal sealed class CompletedOrderMessage : OrderMessage
{
	public CompletedOrderMessage(Contract contract, Order order, OrderState orderState) 
		: base(contract, order, orderState) => MessageType = CompletedOrder;
}
