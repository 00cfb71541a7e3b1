/*
 * Places buy and sell arrows where the gap between a 15-period EMA and a longer EMA of closes
 * reverses direction, and can play a sound for the newest finished bar. OnCalculate feeds each
 * close to both averages, then, once per bar index, compares the gap over the three previous bars.
 */
namespace OBVENO.Indicators.Technical
{
    using System;
    using OBVENO.Indicators;
    using BRARIVIA.Attributes;

    using System.Windows.Media;
    using System.ComponentModel;

    [DisplayName("Volume Signals")]
    [FeatureId("A8353C0B-695E-467F-92C7-7BEB5551E20A")]
    public class TFSignals : Indicator
    {
		public bool UseAlert { get; set; }

		public string AlertSoundFile { get; set; }

        [DisplayName("Long-term factor")]
        public int LongEMAPeriod
        {
            get => _longema.Period;
            set
            {
                _longema.Period = value;
                // Reruns the whole calculation so existing signals reflect the new period.
                RecalculateValues();
            }
        }

        private readonly EMA _ema = new EMA { Period = 15 };
        private readonly EMA _longema = new EMA { Period = 75 };
        /// <summary>
        /// Starts at -1 so bar 0 is not mistaken for an already handled bar.
        /// </summary>
        private int _lastbar = -1;

        public TFSignals()
            : base(true)
        {
            ((ValueDataSeries)DataSeries[0]).VisualType = VisualMode.OnlyValueOnAxis;
            DataSeries.Add(new ValueDataSeries("Buy") { VisualType = VisualMode.UpArrow, Color = Colors.Green });
            DataSeries.Add(new ValueDataSeries("Sell") { VisualType = VisualMode.DownArrow });
        }

        protected override void OnCalculate(int bar, decimal value)
        {
			var candle = GetCandle(bar);
			value = candle.Close;
			
			_ema.Calculate(bar, value);
			_longema.Calculate(bar, value);
			
			// The averages follow every call, so each bar keeps its latest close; the signals
			// are computed once per bar index, and later calls for the same bar are ignored.
			if (_lastbar == bar)
				return;
			_lastbar = bar;

            // Leaves room for the lookback to bar-3.
            if (bar < 5)
                return;

			var candle1 = GetCandle(bar-1);
			
            var ema1 = _ema[bar-1];
            var ema2 = _ema[bar-2];
            var emaL1 = _longema[bar-1];
            var emaL2 = _longema[bar-2];
			
			// With gaps of 6, 5 and 7 ticks at bar-3, bar-2 and bar-1, the gap shrank, then grew
			// to above 3 ticks, so a Buy arrow is placed.
			var slope = ema1 - emaL1;
			var slope1 = ema2 - emaL2;
			var slope2 = _ema[bar-3] - _longema[bar-3];
			
			bool sigDn = false;
			if(slope > 0 && slope > slope1 && slope1 <= slope2 && slope > TickSize*3)
			{
				DataSeries[1][bar] = candle1.Low - 3 * TickSize;
				sigDn = true;
			}
			if(slope < 0 && slope < slope1 && slope1 >= slope2 && slope < -TickSize*3)
			{
				DataSeries[2][bar] = candle1.High + 3 * TickSize;
				sigDn = true;
			}
			// Sounds only for the bar just before CurrentBar, so recalculating past bars plays
			// nothing.
			if (sigDn && UseAlert && bar == CurrentBar - 1)
			{
				try 
				{
					var PlayerDn = new System.Media.SoundPlayer { SoundLocation = AlertSoundFile };
					PlayerDn.Play();
				} 
				catch (Exception) 
				{
				}
			}
        }
		
		public override string ToString()
		{
			return "Volume Signals";
		}
    }
}
