/*
 * Handles each MyTrade passed to it.
 */
using OBVENO.DataFeedsCore;

public interface ITradeHandler
{
	void OnTrade(MyTrade trade);
}
