/*
 * Whether the trading core is currently connected or disconnected.
 */
namespace BRARIVIA.Platform.Providers;

public enum TradingCoreConnectionState
{
	Connected,
	Disconnected
}
