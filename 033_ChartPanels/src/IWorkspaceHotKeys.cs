/*
 * Read-only key bindings for opening panels, controlling market replay, switching layouts and
 * muting alerts.
 */
using BRARIVIA.Docking.Behaviors.Keys;

public interface IWorkspaceHotKeys
{
	HotKeyData OpenChart { get; }

	HotKeyData OpenSmartDOM { get; }

	HotKeyData OpenSmartTape { get; }

	HotKeyData OpenBidAsk { get; }

	HotKeyData OpenAllPrices { get; }

	HotKeyData OpenWatchlist { get; }

	/// <summary>
	/// Replay controls: turn replay on or off, play or pause, speed up, slow down and stop.
	/// </summary>
	HotKeyData DisableEnableMarketReplay { get; }

	HotKeyData PlayPauseMarketReplay { get; }

	HotKeyData UpSpeedMarketReplay { get; }

	HotKeyData DownSpeedMarketReplay { get; }

	HotKeyData StopMarketReplay { get; }

	HotKeyData NextLayout { get; }

	HotKeyData PreviousLayout { get; }

	HotKeyData DisableAlertSound { get; }

	HotKeyData DisableAlertNotification { get; }
}
