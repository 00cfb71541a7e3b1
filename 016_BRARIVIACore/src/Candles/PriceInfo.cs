namespace BRARIVIA.Core.Candles
{
	/// <summary>
	/// The trading at one price inside a candle: volume on each side, number of trades and the time
	/// spent there. <see cref="Time"/> (seconds) and <see cref="TimeMs"/> (milliseconds) are one value:
	/// setting either sets the other.
	/// </summary>
	public class PriceInfo
	{
		private int _time;
		private double _timeMs;

		public decimal Price { get; set; }

		public decimal BidVolume { get; set; }

		public decimal AskVolume { get; set; }

		public decimal BetweenVolume { get; set; }

		public int Ticks { get; set; }

		public int Time
		{
			get => _time;
			set
			{
				_time = value;
				_timeMs = value * 1000d;
			}
		}

		public double TimeMs
		{
			get => _timeMs;
			set
			{
				_timeMs = value;
				_time = (int)(value / 1000);
			}
		}

		public decimal Volume => BidVolume + AskVolume + BetweenVolume;

		public decimal Delta => AskVolume - BidVolume;

		/// <summary>
		/// A copy of this level's values.
		/// </summary>
		public PriceInfo Clone() => (PriceInfo)MemberwiseClone();
	}
}
