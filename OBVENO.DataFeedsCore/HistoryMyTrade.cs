namespace OBVENO.DataFeedsCore
{
	using System;

	/// <summary>
	/// A round trip of an account in a security: an entry fill paired with a closing fill, with
	/// the volume both shared and the result it made.
	/// </summary>
	public class HistoryMyTrade
	{
		public long Id { get; set; }

		public string AccountID { get; set; }

		public string SecurityId { get; set; }

		public string SecurityCode { get; set; }

		public Security Security { get; set; }

		public Portfolio Portfolio { get; set; }

		/// <summary>Direction of the entry fill.</summary>
		public OrderDirections Direction { get; set; }

		public DateTime OpenTime { get; set; }

		public decimal OpenPrice { get; set; }

		public decimal OpenVolume { get; set; }

		public DateTime CloseTime { get; set; }

		public decimal ClosePrice { get; set; }

		public decimal CloseVolume { get; set; }

		/// <summary>Price difference in the trade's favour times the volume.</summary>
		public decimal PricePnL { get; set; }

		/// <summary>Price difference in ticks of the security times the volume.</summary>
		public decimal TicksPnL { get; set; }

		/// <summary>Money result with the commission added (a charged commission is negative).</summary>
		public decimal PnL { get; set; }

		public decimal? Commission { get; set; }

		public string Comment { get; set; }

		/// <summary>The fill that opened the round trip (its open volume reduced by this pairing).</summary>
		public MyTrade EnterTrade { get; set; }

		/// <summary>The fill that closed the round trip.</summary>
		public MyTrade ExitTrade { get; set; }
	}
}
