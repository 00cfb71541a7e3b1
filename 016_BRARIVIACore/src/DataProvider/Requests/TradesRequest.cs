/*
 * A request for trades over a date range, labelled "Trades" in its text form.
 */
namespace BRARIVIA.Core.DataProvider.Requests
{
	public class TradesRequest : MarketDataRequest
	{
		#region Object

		public override string ToString() => $"{Contract} {From:dd.MM.yyyy} {To:dd.MM.yyyy} Trades";

		#endregion
	}
}
