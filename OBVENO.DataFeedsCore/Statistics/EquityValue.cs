namespace OBVENO.DataFeedsCore.Statistics
{
	using System;

	/// <summary>
	/// A point of the equity curve: the result of the round trip closed at Time and the running
	/// total up to it.
	/// </summary>
	public class EquityValue
	{
		public DateTime Time { get; set; }

		public decimal Equity { get; set; }

		public decimal TotalEquity { get; set; }
	}
}
