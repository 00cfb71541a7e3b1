using BRARIVIA.InteractiveBrokers2;

/// <summary>
/// An order as the broker reports it: its contract, the order and its state. Open and completed orders share it.
/// </summary>
internal abstract class OrderMessage : IbMessage
{
	private readonly IBApi.Contract _contract;
	private readonly IBApi.Order _order;
	private readonly IBApi.OrderState _orderState;

	protected OrderMessage(IBApi.Contract contract, IBApi.Order order, IBApi.OrderState orderState)
	{
		_contract = contract;
		_order = order;
		_orderState = orderState;
	}

	public IBApi.Contract GetContract() => _contract;

	public IBApi.Order GetOrder() => _order;

	public IBApi.OrderState GetOrderState() => _orderState;

	public IBApi.Contract Contract() => _contract;

	public IBApi.Order Order() => _order;

	public IBApi.OrderState OrderState() => _orderState;
}
