namespace BRARIVIA.Core.DataProvider.Requests
{
	/// <summary>
	/// Common base of the requests whose answer is big trades.
	/// </summary>
	public abstract class BaseBigTradesMarketDataRequest : MarketDataRequest
	{
	}
}
