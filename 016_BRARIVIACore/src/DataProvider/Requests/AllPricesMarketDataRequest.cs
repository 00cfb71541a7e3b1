/*
 * A request for all-prices data that chooses an interval and a continuous profile source.
 */
using System;
using BRARIVIA.Core.Candles;

namespace BRARIVIA.Core.DataProvider.Requests
{
	public class AllPricesMarketDataRequest : MarketDataRequest
	{
		#region Properties

		public AllPriceIntervals Interval { get; set; }

		public ContinuousProfileSources ContinuousProfileSource { get; set; }

		#endregion

		#region Object

		/// <summary>
		/// Only a Custom interval has its own date range, so it prints From and To as dd.MM.yyyy;
		/// any other interval prints just its name after the contract.
		/// </summary>
		public override string ToString() => Interval switch
		                                     {
			                                     AllPriceIntervals.Custom => $"{Contract} {From:dd.MM.yyyy} {To:dd.MM.yyyy}",

			                                     _ => $"{Contract} {Interval}"
		                                     };

		#endregion
	}
}
