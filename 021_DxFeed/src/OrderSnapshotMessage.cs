/*
 * Holds the orders from one DxFeed order buffer as a market event, with its symbol and a flag, all
 * filled in through setters, and renders them as text.
 */
using System;
using System.Linq;
using System.Text;
using com.dxfeed.api.events;

/// <summary>
/// Маркетдата пришедшая через стакан заявок
/// </summary>
internal sealed class OrderSnapshotMessage : MarketEventBase
{
	#region Fields

	private string _symbol;

	private IDxOrder[] _orders;

	private bool _isComplete;
	#endregion

	#region Public

	public string GetSymbol() => _symbol;

	public void SetSymbol(string symbol) => _symbol = symbol;

	public IDxOrder[] GetOrders() => _orders;

	public void SetOrders(IDxOrder[] orders) => _orders = orders;

	public bool IsComplete() => _isComplete;

	public void SetComplete(bool isComplete) => _isComplete = isComplete;
	#endregion

	#region Overrides of Object

	public override string ToString()
	{
		var builder = new StringBuilder();

		builder.Append($"Symbol: {GetSymbol()}");
		// The IsComplete flag is printed under the label IsIncremental.
		builder.Append($"; IsIncremental: {IsComplete()}");
		builder.Append(Environment.NewLine);
		// SetOrders must be called before this line, because a null array throws here.
		builder.Append(string.Join(Environment.NewLine, GetOrders().Select(s => s.ToString())));

		return builder.ToString();
	}
	#endregion
}
