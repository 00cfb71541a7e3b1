/*
 * Defines two message kinds: TextMessage, holding a non-null string with a caller-chosen type tag,
 * and OpenOrderMessage, which adds an order id to the contract, order and order state passed to
 * its OrderMessage base and is tagged OpenOrder.
 */
using System;
using BRARIVIA.InteractiveBrokers2;

internal sealed class TextMessage : IbMessage
{
	public TextMessage(string message, IbMessage.MessageTypes messageType)
	{
		// Null is rejected with an exception; an empty string is accepted.
		if (message == null)
		{
			throw new ArgumentException("message");
		}
		this._message = message;
		base.MessageType = messageType;
	}

	public string GetText()
	{
		return this._message;
	}

	public override string ToString()
	{
		return $"{base.MessageType}: {this.GetText()}";
	}

	private readonly string _message;
}

internal sealed class OpenOrderMessage : OrderMessage
{
	public OpenOrderMessage(int orderId, IBApi.Contract contract, IBApi.Order order, IBApi.OrderState orderState)
		: base(contract, order, orderState)
	{
		this.SetOrderId(orderId);
		// Assigned after the base constructor has run, so this tag is the one that stands.
		base.MessageType = IbMessage.MessageTypes.OpenOrder;
	}

	public int GetOrderId()
	{
		return this._orderId;
	}

	public void SetOrderId(int orderId)
	{
		this._orderId = orderId;
	}

	public override string ToString()
	{
		return string.Format("{0}: orderId={1}, contract={2}, order={3}, orderState={4}", new object[]
		{
			base.MessageType,
			this.GetOrderId(),
			this.Contract(),
			base.Order(),
			this.OrderState()
		});
	}

	private int _orderId;
}
