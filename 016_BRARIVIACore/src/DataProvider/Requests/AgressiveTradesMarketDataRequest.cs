/*
 * A big-trades request that adds a Luft value and a Min-Max time span range, all of which appear
 * in its text form.
 */
using System;

namespace BRARIVIA.Core.DataProvider.Requests
{
	public class AgressiveTradesMarketDataRequest : BaseBigTradesMarketDataRequest
	{
		#region Properties

		public int Luft { get; set; }

		public TimeSpan Min { get; set; }

		public TimeSpan Max { get; set; }

		#endregion

		#region Object

		public override string ToString() => $"{Contract} {From:dd.MM.yyyy} {To:dd.MM.yyyy} {Min}-{Max} {Luft}";

		#endregion
	}
}
