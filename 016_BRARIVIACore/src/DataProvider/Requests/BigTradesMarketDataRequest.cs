/*
 * A big-trades request filtered by an optional volume range; a null bound prints as empty, so
 * MaxVolume 100 alone gives "-100".
 */
namespace BRARIVIA.Core.DataProvider.Requests
{
	public class BigTradesMarketDataRequest : BaseBigTradesMarketDataRequest
	{
		#region Properties

		public decimal? MinVolume { get; set; }

        public decimal? MaxVolume { get; set; }

		#endregion

		#region Object

		public override string ToString() => $"{Contract} {From:dd.MM.yyyy} {To:dd.MM.yyyy} {MinVolume}-{MaxVolume}";

		#endregion
	}
}
