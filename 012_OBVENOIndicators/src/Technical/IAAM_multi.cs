/*
 * Marks high-volume price levels and gives buy/sell arrows at clock-based boundaries chosen by
 * SignalMode. At each boundary bar it takes the highest-volume bar since the previous boundary and
 * plots that bar's max-volume price. It signals by whether the current open sits above or below
 * that price, filtered by volume thresholds and a volume EMA. A static dictionary keyed by
 * instrument links instances across charts. An instance in External_chart mode only writes 1 or 0
 * there, by whether the last bar's volume is at or above its EMA over Period. Other instances read
 * that value to allow or block signals.
 */
namespace OBVENO.Indicators.Technical
{
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Drawing;
	using System.Collections.Generic;

	using OBVENO.Indicators;
	using OBVENO.Indicators.Drawing;

	using BRARIVIA.Attributes;

	using Color = System.Windows.Media.Color;
	using Colors = System.Windows.Media.Colors;
	using Pen = System.Drawing.Pen;

	[DisplayName("IAAM_multi")]
	[Category("Trading Algorithms")]
	[FeatureId("D1AAAD93-9BFC-4490-A5F7-45579F77344")]
	public class IAAM_multi : Indicator
	{
		#region Fields
		
		/// <summary>
		/// External_chart is the only value above 1000, and that is what the code tests for the
		/// trend-writer role.
		/// </summary>
		public enum ProcessMode
		{
		Swing_M30,
		Daytrade_M5,
		Shortterm_S30,
		Shortterm2_S30,
		External_chart = 1001
	}
		
		private const string _ver = "v190423";
		/// <summary>
		/// Static, so shared by every instance in the process. It holds the per-instrument volume
		/// flag written by External_chart instances.
		/// </summary>
		private static IDictionary<string, decimal> _diTrend = new Dictionary<string, decimal>(20);
		private ProcessMode _sigMode = ProcessMode.Daytrade_M5;
		
		private bool _signal1 = false;
		private bool _main_tf = false;
		
		private Color _pColor = Colors.Blue;

		private bool _POCLfilter = true;
		private int _POCwidth = 2;
		private int _idleWidth = 3;

		private int _sigShift = 20;
		private decimal _volEMAFactor = 1;
		private int _volEMAPeriod = 180;
		
		private readonly ValueDataSeries vEMADS;
		
		private readonly ValueDataSeries sigDSup;
		private readonly ValueDataSeries sigDSdn;
		
		private readonly ValueDataSeries sigDSpoc;

		private int _sigBarShift = 0; 
		private int _pocZone    = 0; 

		private int _prevSigBar = 0; 
		private int _curSigBar  = 0; 
		private int _nextSigBar = 0;
		private int _maxVolBar  = 0; 
		private int _alertBar = 0; 
		private decimal _volMin = 0;
		private decimal _volSumMin = 0;
		private decimal _curMaxVol = 0;
		private int _extraPeriod = 0;
		private int _idleBar = -1;
		
		#endregion
		
		#region Properties
		
		[Display(Name = "Signal Mode", GroupName = "Drawing", Order = 4)]
		public ProcessMode SignalMode
		{
		get => _sigMode;
		set{
			_sigMode = value;
			// Leaving external mode clears only `_signal1`. With `_main_tf` still set, the next
			// OnCalculate removes this instrument's shared entry and drops back to normal mode.
			if((int)_sigMode>1000){
				_signal1 = _main_tf = true;
			}else{
				_signal1 = false;
			}
            RecalculateValues();
		   }

		}

		[Display(Name = "Signal quality", GroupName = "Drawing", Order = 5)]
		public decimal VolEMAFactor
		{
		   get =>	_volEMAFactor;

		   set
		   {
			   if(value < 0) return;
				_volEMAFactor = value;
                RecalculateValues();
		   }
		}

		[Display(Name = "Best Level filter", GroupName = "Drawing", Order = 9)]
		public bool POCLfilter
		{
		   get =>	_POCLfilter;
		   set
		   {
				_POCLfilter = value;
                RecalculateValues();
		   }
		}
		[Display(Name = "Best Level line color", GroupName = "Drawing", Order = 10)]
		public Color POCcolor
		{
		   get =>	_pColor;
		   set
		   {
				_pColor = value;
                RecalculateValues();
		   }
		}

		[Display(Name = "Best Level line width", GroupName = "Drawing", Order = 15)]
		public int POCwidth
		{
		   get =>	_POCwidth;
		   set
		   {
				_POCwidth = value;
                RecalculateValues();
		   }
		}

        [Display(GroupName = "Drawing", Order = 20)]
        public int SignalArrowShift
        {
            get => _sigShift;
            set
            {
                _sigShift = value;
                RecalculateValues();
            }
        }

        /// <summary>
        /// Period -1 turns off the cross-chart gate. In external mode, 0 skips the EMA and the flag
        /// write.
        /// </summary>
        [Display(GroupName = "Drawing", Order = 30)]
        public int Period
        {
            get => _extraPeriod;
            set
            {
                if (value < -1) return;
                _extraPeriod = value;
                RecalculateValues();
            }
        }

        [Category("Alert")]
        [DisplayName("Active")]
        public bool UseAlert { get; set; }

        [Category("Alert")]
        public string AlertFile { get; set; } = "alert1";

        [Category("Alert")]
        public string AlertMessage { get; set; } = "";

        [Category("Alert")]
        [DisplayName("Color Font")]
        public Color AlertForeColor { get; set; } = Color.FromArgb(255, 247, 249, 249);

        [Category("Alert")]
        [DisplayName("Color BackGround")]
        public Color AlertBGColor { get; set; } = Color.FromArgb(255, 75, 72, 72);
		
		#endregion
		
		#region ctor

		public IAAM_multi() : base(true)
		{
			sigDSup = (ValueDataSeries)DataSeries[0];
			sigDSup.Name = "Signal buy";
			sigDSup.Color = Colors.Green;
			sigDSup.Width = 1;
			sigDSup.VisualType = VisualMode.UpArrow;

			sigDSdn = new ValueDataSeries("Signal sell")
			{
				VisualType = VisualMode.DownArrow,
				Color = Colors.Red,
				Width = 1
			};
			DataSeries.Add(sigDSdn);
			
			sigDSpoc = new ValueDataSeries("Best Level")
			{
				VisualType = VisualMode.Hash,
				Color = Colors.Blue,
				Width = 3
			};
			
			vEMADS = new ValueDataSeries("vEMA")
			{
				VisualType = VisualMode.Hide
			};
			_signal1 = (_main_tf = ((int)_sigMode > 1000))? true : false;
		}

		#endregion
		
		#region Protected methods

		protected override void OnDispose()
		{
			base.OnDispose();
		}

		protected override void OnCalculate(int bar, decimal value)
		{
			var candle = GetCandle(bar);
			var mVPInfo = candle.MaxVolumePriceInfo;
			
			// Trend-writer path. EMA smoothing is 2/(1+Period), so Period 9 gives vEMA =
			// 0.2*volume + 0.8*previous. Only the last bar sets the shared flag.
			if(_main_tf)
			{
				if(!_diTrend.ContainsKey(Instrument)) _diTrend.Add(Instrument, 0);
				if(!_signal1){
					_main_tf = false;
					_diTrend.Remove(Instrument);
					return;
				}
				if( _extraPeriod > 0) 
				{
					if (bar == 0) vEMADS[bar] = candle.Volume;
					else vEMADS[bar] = candle.Volume*((decimal)2/(1+_extraPeriod)) 
						+ (1-(decimal)2/(1+_extraPeriod))*vEMADS[bar-1];
						
					if(bar == CurrentBar-1) _diTrend[Instrument]=
						candle.Volume >= vEMADS[bar] ? 1 : 0;
				}
				return;
			}
			

			// Volume EMA with fixed period 180, so the factor is 2/181 ≈ 0.011.
			if (_volEMAPeriod > 0)
			{
				if (bar == 0)
					vEMADS[bar] = candle.Volume;
				else
					vEMADS[bar] = candle.Volume*((decimal)2/(1+_volEMAPeriod)) 
						+ (1-(decimal)2/(1+_volEMAPeriod))*vEMADS[bar-1];
			}
			
			// Once per live bar, draws a gray mark below the low when no trend entry exists for
			// this instrument, while the gate is in use.
			if(!_diTrend.ContainsKey(Instrument) && bar == CurrentBar-1 && _extraPeriod != -1 && bar != _idleBar){
				_idleBar = bar;
				var pen = new Pen(System.Drawing.Color.Gray, _idleWidth);
				var _lvTPos = new LineTillTouch(bar, candle.Low - _sigShift * TickSize, pen, 2);
				HorizontalLinesTillTouch.Add(_lvTPos);
			}
			if (bar == 0)
			{
				_prevSigBar = _curSigBar = _nextSigBar = _alertBar = 0;
				if (bar != CurrentBar - 1) _idleBar = -1;
				return;
			}
			// Daytrade_M5 triggers at each full hour, Swing_M30 at even full hours, Shortterm_S30
			// every 5 minutes and Shortterm2_S30 every 10 minutes, all on a zero second.
			switch (_sigMode)
			{
			case ProcessMode.Daytrade_M5:
				if(candle.Time.Minute == 0)
					if(candle.Time.Second == 0)
						_nextSigBar = bar + _sigBarShift;
				break;
			case ProcessMode.Swing_M30:
				if(candle.Time.Hour % 2 == 0)
					if(candle.Time.Minute == 0)
						if(candle.Time.Second == 0)
							_nextSigBar = bar + _sigBarShift;
				break;
			case ProcessMode.Shortterm_S30:
				if(candle.Time.Minute % 5 == 0)
					if(candle.Time.Second == 0)
					_nextSigBar = bar + _sigBarShift;
				break;
			case ProcessMode.Shortterm2_S30:
				if(candle.Time.Minute % 10 == 0)
					if(candle.Time.Second == 0)
						_nextSigBar = bar + _sigBarShift;
				break;
			}
			if (bar == _nextSigBar) {
				// Stops repeated calls on the same live bar from recomputing and re-alerting.
				if(bar == _curSigBar) return;
				_curSigBar = bar;
				_curMaxVol = 0;
				decimal _sumVol = 0;
				IndicatorCandle prevCandle;
				// Scans the window back to the previous boundary, including it. Strict `>` means
				// the latest of tied bars wins. With all-zero volume, `_maxVolBar` keeps its
				// previous value.
				for (var b = bar -1; b >= _prevSigBar; b--) {
					prevCandle = GetCandle(b);
					_sumVol += prevCandle.Volume;
					if (prevCandle.Volume > _curMaxVol) {
						_maxVolBar = b;
						_curMaxVol = prevCandle.Volume;
					}
				}
				var cmVPInfo = GetCandle(_maxVolBar);
				mVPInfo = cmVPInfo.MaxVolumePriceInfo;
				sigDSpoc[_maxVolBar] = mVPInfo.Price;
					
				// With the gate on, only the last bar can qualify, since shared trend data
				// describes the present only.
				var _bestLevel = _sumVol >= _volSumMin
					&& _curMaxVol >= _volMin
					 && (_extraPeriod == -1 || bar == CurrentBar-1) ? true : false;
					 
                // The window's peak volume must reach the EMA at that bar times Signal quality.
                if (_volEMAPeriod != 0)
				    _bestLevel = _bestLevel
                                 && _curMaxVol >= vEMADS[_maxVolBar]*_volEMAFactor;
				if (POCwidth > 0)
					if ((_bestLevel && _POCLfilter)
                    || !_POCLfilter)
					{
						var pen = new Pen(System.Drawing.Color.FromArgb(_pColor.A, _pColor.R, _pColor.G, _pColor.B), _POCwidth);
						var lvLine = new LineTillTouch(_maxVolBar, mVPInfo.Price, pen);
						HorizontalLinesTillTouch.Add(lvLine);
					}
					
				// A stored 0 blocks the signal. A missing entry blocks it unless Period is -1.
				if(!_signal1)
				if(_diTrend.ContainsKey(Instrument)){
					if(_diTrend[Instrument] == 0) _bestLevel = false;
				}else{
					if(_extraPeriod != -1) _bestLevel = false;
				}
						
				if (_bestLevel)
				{
					// Open above the level gives a buy arrow drawn `_sigShift` ticks below the
					// high. Open below gives a sell arrow above the low.
					if (candle.Open > mVPInfo.Price + _pocZone * TickSize)
					{
						sigDSup[bar] = candle.High - _sigShift * TickSize;
						if (UseAlert && bar == CurrentBar - 1 && bar != _alertBar)
						{
							AddAlert(AlertFile, Instrument, "Alert Buy: " + AlertMessage, AlertBGColor, AlertForeColor);
						}
						_alertBar = bar;
					}
					else if (candle.Open < mVPInfo.Price - _pocZone * TickSize)
					{
						sigDSdn[bar] = candle.Low + _sigShift * TickSize;
						if (UseAlert && bar == CurrentBar - 1 && bar != _alertBar)
						{
							AddAlert(AlertFile, Instrument, "Alert Sell: " + AlertMessage, AlertBGColor, AlertForeColor);
						}
						_alertBar = bar;
					}
				}
		
				// The next window starts at this boundary bar.
				_prevSigBar = bar;
			}
		}
		
		#endregion
	}
}
