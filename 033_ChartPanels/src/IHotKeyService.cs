/*
 * Holds trading hotkey bindings as HotKeyData properties and raises property change notifications.
 * LockTrading is get-only. Every other binding can be set, covering the buy, sell, cancel, close,
 * reverse and margin-type actions.
 */
using System.ComponentModel;
using BRARIVIA.Docking.Behaviors.Keys;

public interface IHotKeyService : INotifyPropertyChanged
{
	HotKeyData LockTrading { get; }

	HotKeyData BuyAsk { get; set; }

	HotKeyData BuyMarket { get; set; }

	HotKeyData SellAsk { get; set; }

	HotKeyData SellBid { get; set; }

	HotKeyData SellMarket { get; set; }

	HotKeyData CancelAsks { get; set; }

	HotKeyData CancelBids { get; set; }

	HotKeyData CancelAll { get; set; }

	HotKeyData BuyBid { get; set; }

	HotKeyData ClosePosition { get; set; }

	HotKeyData Reverse { get; set; }

	HotKeyData ChangeMarginType { get; set; }

	HotKeyData CancelLimitOrders { get; set; }

	HotKeyData CancelStopOrders { get; set; }
}
