/*
 * A request for market depths over a date range, labelled "Depths" in its text form.
 */
namespace BRARIVIA.Core.DataProvider.Requests
{
    public class MarketDepthsRequest : MarketDataRequest
    {
        #region Object

        public override string ToString() => $"{Contract} {From:dd.MM.yyyy} {To:dd.MM.yyyy} Depths";

        #endregion
    }
}
