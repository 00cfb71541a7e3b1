// The connector's main file imports this namespace and, of the names it could hold, calls none
// that the part lacks: the order results and the cancel bodies are RestMessages' OkxOrderResult,
// CancelOrderRequest and CancelStopOrderRequest. So this only makes the namespace exist.

namespace BRARIVIA.Okx.RestMessages.Trade
{
	internal static class Namespace
	{
	}
}
