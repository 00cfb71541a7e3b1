/*
 * A request for a contract's last trade; its text form is just the contract.
 */
namespace BRARIVIA.Core.DataProvider.Requests
{
    public class LastTradeMarketDataRequest : MarketDataRequest
    {
        #region Object

        public override string ToString() => $"{Contract}";

        #endregion
    }
}
