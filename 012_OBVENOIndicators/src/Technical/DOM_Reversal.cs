/*
 * Looks for order-book price levels that keep showing resting size and trades their reversal. Each
 * price tick near the live bar is mapped to a slot in parallel arrays centred on a reference
 * price. MarketDepthChanged writes depth volume into `_DOM` and counts updates per slot.
 * OnCalculate runs once per new live bar on the just-closed candle. It moves each slot's bid-side
 * (`a`) and ask-side (`b`) state through NotSet, Counting, Level and Cross1. A Cross1 slot gives a
 * sell or buy arrow, with an optional alert and Telegram message, once price retraces far enough
 * back through the level. MarketDepthChanged ignores input until the first live pass has allocated
 * the arrays.
 */
namespace OBVENO.Indicators.Technical
{
	using System;

	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	
	using System.Drawing;
	
	using OBVENO.Indicators;
	using OBVENO.Indicators.Drawing;

	using BRARIVIA.Attributes;

	using Color = System.Windows.Media.Color;
	using Colors = System.Windows.Media.Colors;
	using Pen = System.Drawing.Pen;
	
	using System.Net;
	
	[DisplayName("DOM Reversal")]
	[Category("Trading Algorithms")]
	[FeatureId("D1AAAD93-9BFC-4490-A5F7-45579FF23723")]
	public class DOM_Reversal : Indicator
	{
		#region Enum
		/// <summary>
		/// Per-slot state: Counting after the first bar with depth seen, Level once that reaches
		/// `_barcnt` bars, Cross1 once price has gone at least `_zProb` ticks past the level.
		/// </summary>
		public enum LvStat
		{
			NotSet = 0,
			Counting = 1,
			Level = 2,
			Cross1 = 3
		}
		#endregion
		
		#region Fields
		private const string _indID = "DOM Reversal";
		private const string _ver = "v190826";
		
		/// <summary>
		/// Multiplier on the historical high-low range in ticks that sets the slot count. Price can
		/// drift well outside the history before an index falls off the arrays.
		/// </summary>
		private const int RANGE_FACTOR = 11;
		
		private Color _zcolor = Colors.Blue;
		private Color _fcolor = Colors.Red;
		private decimal _backPro = 1;
		private int _zwidth = 2;
		private int _zlen = 3;
		private int _zProb    = 3;
		private int _azone   = 35;
		private int _barcnt = 3;
		
		private readonly ValueDataSeries sigDSup;
		private readonly ValueDataSeries sigDSdn;
		
		private bool _recalculate = false;
		
		private decimal _volMin = 0;
		private int _prevbar = 0;
		/// <summary>
		/// Bar of the last alert. Buy and sell share it, so each bar gives at most one alert.
		/// </summary>
		private int _alertBar = 0; 
		private bool _firstPass = true;
		
		private LvStat[] _astat;
		private LvStat[] _bstat;
		
		private int[] _adist;
		private int[] _bdist;
		
		private int[] _alevs1st;
		private int[] _blevs1st;
		private int[] _alevs;
		private int[] _blevs;
		
		private int[] _alevs0;
		private int[] _blevs0;
		
		private decimal[] _DOM;
		
		private int _domLen = 0;
		
		/// <summary>
		/// `_indref` is the slot of `_pref`. `_indlow`/`_indhigh` bound the slots that have
		/// received depth, so OnCalculate scans only that span.
		/// </summary>
		private int _indref = 0;
		private int _indlow    = 0; 
		private int _indhigh   = 0; 
		
		private decimal _pref   = 0; 
		private int _gTicks = 0; 
		private decimal _glow = 0; 
		private decimal _ghigh = 0; 
		
		#endregion
				
		#region Properties
		
		/// <summary>
		/// Setters below drop out-of-range values silently. Most of them recalculate the chart only
		/// while Recalculate is on; ZoneProb and ActiveZone never do.
		/// </summary>
		[Display(Name = "Volume Filter", Order = 20)]
		public decimal VolMin
		{
		   get =>	_volMin;
		   set
		   {
			   if(value < 0) return;
				_volMin = value;
				if(_recalculate) RecalculateValues();
		   }
		}
		
		[Display(Name = "Level Length", Order = 22)]
		public int BarsCnt
		{
		   get =>	_barcnt;
		   set
		   {
			   if(value < 1) return;
				_barcnt = value;
				if(_recalculate) RecalculateValues();
		   }

		}
		
		[Display(Name = "Signal Activation", Order = 50)]
		public int ZoneProb
		{
		   get =>	_zProb;
		   set
		   {
			   if(value < 1) return;
				_zProb = value;
		   }

		}
		
		[Display(Name = "Reversal Ratio", Order = 55)]
		public decimal BackPro
		{
		   get =>	_backPro;
		   set
		   {
			   if(value < 0.1m) return;
				_backPro = value;
				if(_recalculate) RecalculateValues();
		   }

		}
		[Display(Name = "Signal Search Zone", Order = 60)]
		public int ActiveZone
		{
		   get =>	_azone;
		   set
		   {
			   if(value < 10) return;
				_azone = value;
		   }

		}
		
		[Display(Name = "Bar mark color", GroupName = "Drawing", Order = 10)]
		public Color BarmarkColor
		{
		   get =>	_zcolor;
		   set
		   {
				_zcolor = value;
				if(_recalculate) RecalculateValues();
		   }

		}
		
		[Display(Name = "Bar mark widthr", GroupName = "Drawing", Order = 15)]
		public int BarmarkWidth
		{
		   get =>	_zwidth;
		   set
		   {
			   if(value < 0) return;
				_zwidth = value;
				if(_recalculate) RecalculateValues();
		   }

		}
		[Display(Name = "Bar mark length", GroupName = "Drawing", Order = 16)]
		public int Zlen
		{
		   get =>	_zlen;
		   set
		   {
			   if(value < 1) return;
				_zlen = value;
				    if(_recalculate) RecalculateValues();
		   }

		}
		
        [Display(Name = "Recalculate Chart", GroupName = "Drawing", Order = 30)]
		public bool Recalculate
		{
			get => _recalculate;
			set{
				_recalculate = value;
				if(_recalculate) RecalculateValues();
			}
		}
		
		[Display(Name = "Active", GroupName = "Alert", Order = 10)]
		public bool UseAlert { get; set; }

        [Display(Name = "Alert Sound File", GroupName = "Alert", Order = 20)]
        public string AlertFile { get; set; } = "alert1";

        [Display(Name = "Alert Message", GroupName = "Alert", Order = 30)]
        public string AlertMessage { get; set; } = "";

        [Display(Name = "Color Font", GroupName = "Alert", Order = 40)]
        public Color AlertForeColor { get; set; } = Color.FromArgb(255, 247, 249, 249);

        [Display(Name = "Color BackGround", GroupName = "Alert", Order = 50)]
        public Color AlertBGColor { get; set; } = Color.FromArgb(255, 75, 72, 72);

		[Display(Name = "Telegram Alert Active", GroupName = "Alert", Order = 110)]
        public bool UseAlertTelegram { get; set; }

        [Display(Name = "Telegram Alert Message", GroupName = "Alert", Order = 120)]
        public string AlertMessageTelegram { get; set; } = "";

        [Display(Name = "Telegram Client ID", GroupName = "Alert", Order = 130)]
        public string ClientIDTelegram { get; set; } = "";
		private string _telToken = "<TELEGRAM_BOT_TOKEN>";
		
		#endregion
		
		#region ctor

		/// <summary>
		/// DataSeries[0] is reused as the buy-arrow series, and a second series is added for sell
		/// arrows.
		/// </summary>
		public DOM_Reversal() : base(true)
		{
			((ValueDataSeries)DataSeries[0]).VisualType = VisualMode.Hide;
			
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
			// Bar 0 starts a full recalculation, so the per-run state and the global range are
			// reset from its candle.
			if(bar == 0)
			{
				_prevbar = 0;
				_firstPass = true;
				_glow = candle.Low;
				_ghigh = candle.High;
				_alertBar = 0;
			}
			
			// Historical bars only widen the global low/high. All level logic runs on the last
			// bar, where live depth exists.
			if(bar != CurrentBar-1){
				if(candle.Low < _glow) _glow = candle.Low;
				if(candle.High > _ghigh) _ghigh = candle.High;
				return;
			}
			
			// First live call: size the arrays from the history range. Example: a 200-tick range
			// gives `_domLen` 2200, `_indref` 1100, and slot ii has price `_pref +
			// (ii-1100)*TickSize`.
			if(_firstPass)
			{

				_gTicks =  (int)((_ghigh - _glow)/TickSize);
				_domLen = _gTicks * RANGE_FACTOR;

				_alevs = new int[_domLen];
				_blevs = new int[_domLen];
				_alevs1st = new int[_domLen];
				_blevs1st = new int[_domLen];
				
				_alevs0 = new int[_domLen];
				_blevs0 = new int[_domLen];

				_adist = new int[_domLen];
				_bdist = new int[_domLen];
				_astat = new LvStat[_domLen];
				_bstat = new LvStat[_domLen];
				
				_DOM = new decimal[_domLen];
				
				_astat = new LvStat[_domLen];

				_adist = new int[_domLen];

				_pref = candle.Open;
				
				_indref = _domLen/2;
				_indlow = _indhigh = _indref;
				_firstPass = false;
			}
			// OnCalculate fires many times on the live bar. `_prevbar` makes the scan run once per
			// new bar, on the completed candle `cc`.
			if(bar == _prevbar) return;
			_prevbar = bar;

			var prevbar = bar-1;
			var cc = GetCandle(prevbar);

			for (var ii = _indhigh; ii >=  _indlow; ii--)
			{
				var zLevel = _pref + (ii - _indref) * TickSize;
				// Sell trigger: price rose `_adist` ticks above the level and has now fallen back
				// to at least `_adist*_backPro` ticks below it. Example: `_adist` 4 and ratio 1
				// need a low 4 or more ticks under the level.
				if (_astat[ii] == LvStat.Cross1
					&& ((int)((zLevel-cc.Low)/ TickSize)) >= _adist[ii] * _backPro)
				{
					_astat[ii] = LvStat.NotSet;  
					_adist[ii] = 0;
					_alevs[ii] = 0;
					sigDSdn[prevbar] = zLevel;
					if (UseAlert && bar != _alertBar) {
						AddAlert(AlertFile, Instrument, "Alert Sell: " + AlertMessage, AlertBGColor, AlertForeColor);
						_alertBar = bar;
						if(UseAlertTelegram){
							var dest = ClientIDTelegram.Trim();
							if(dest.Length > 0){
								TelSendMessage(dest, $"{_indID}" + 
									$" Sell: {Instrument} {cc.Close}" +
									$" {AlertMessageTelegram}");
							}
						}
					}
				}
				else if((int)(Math.Abs(cc.Close - zLevel)/ TickSize) > _azone)
				{
					_astat[ii] = LvStat.NotSet;  
					_adist[ii] = 0;
					_alevs[ii] = 0;
				}
				else
				{
					if (_alevs0[ii] > 0)
					{
						if (_zwidth > 0)
						{
							var pen = new Pen(System.Drawing.Color.FromArgb(_zcolor.A, _zcolor.R, _zcolor.G, _zcolor.B), _zwidth);
							var _lvTPos = new LineTillTouch(bar-1, zLevel, pen,_zlen);
							HorizontalLinesTillTouch.Add(_lvTPos);
						}
						
						if(_astat[ii] == LvStat.NotSet) {
							_alevs1st[ii] = prevbar;
							_astat[ii] = LvStat.Counting;
						}
						_alevs[ii]++;
						if(_alevs[ii] == _barcnt) 
							_astat[ii] = LvStat.Level;
					}
					
					if(_astat[ii] == LvStat.Level || _astat[ii] == LvStat.Cross1) 
					{
						// Records the deepest penetration above the level. That distance then sets
						// how far the retrace must go.
						var d2 = (int)((cc.High-zLevel)/ TickSize);
						if(_astat[ii] == LvStat.Level && d2 >= _zProb)  _astat[ii] = LvStat.Cross1;
						if(d2 > _adist[ii]) _adist[ii] = d2;
					}

					
					// Reseeds the count for the next bar from the resting bid volume now in the
					// slot, if it meets the volume filter.
					_alevs0[ii] = _DOM[ii] > 0
								&& _DOM[ii] >= _volMin ? 1 : 0;
				}
				
				// Mirror for ask-side slots: price dropped `_bdist` ticks below the level and then
				// rose at least `_bdist*_backPro` ticks above it, giving a buy arrow.
				if (_bstat[ii] == LvStat.Cross1
					 && ((int)((cc.High - zLevel)/ TickSize)) >= _bdist[ii]  * _backPro)
				{
					_bstat[ii] = LvStat.NotSet;  
					_bdist[ii] = 0;
					_blevs[ii] = 0;
					sigDSup[prevbar] = zLevel;
					if (UseAlert && bar != _alertBar) {
						AddAlert(AlertFile, Instrument, "Alert Buy: " + AlertMessage, AlertBGColor, AlertForeColor);
						_alertBar = bar;
						if(UseAlertTelegram){
							var dest = ClientIDTelegram.Trim();
							if(dest.Length > 0){
								TelSendMessage(dest, $"{_indID}" + 
									$" Buy: {Instrument} {cc.Close}" +
									$" {AlertMessageTelegram}");
							}
						}
					}
					
				}
				else if((int)(Math.Abs(cc.Close - zLevel)/ TickSize) > _azone)
				{
					_bstat[ii] = LvStat.NotSet;  
					_bdist[ii] = 0;
					_blevs[ii] = 0;
				}
				else
				{
					if (_blevs0[ii] > 0)
					{
						if (_zwidth > 0)
						{
							var pen = new Pen(System.Drawing.Color.FromArgb(_zcolor.A, _zcolor.R, _zcolor.G, _zcolor.B), _zwidth);
							var _lvTPos = new LineTillTouch(bar-1, zLevel, pen,_zlen);
							HorizontalLinesTillTouch.Add(_lvTPos);
						}
						if(_bstat[ii] == LvStat.NotSet) {
							_blevs1st[ii] = prevbar;
							_bstat[ii] = LvStat.Counting;
						}
						
						_blevs[ii]++;
						if(_blevs[ii] == _barcnt) 
							_bstat[ii] = LvStat.Level;
					}
					
					if(_bstat[ii] == LvStat.Level || _bstat[ii] == LvStat.Cross1) 
					{
						var d2 = (int)((zLevel - cc.Low)/ TickSize);
						if(_bstat[ii] == LvStat.Level && d2 >= _zProb)  _bstat[ii] = LvStat.Cross1;
						if(d2 > _bdist[ii]) _bdist[ii] = d2;
					}

					
					// Ask volume is stored negative in `_DOM`, so its sign picks the side and its
					// negation is compared with the filter.
					_blevs0[ii] = _DOM[ii] < 0
								&& -_DOM[ii] >= _volMin ? 1 : 0;
				}
			}
		}

		protected override void MarketDepthChanged(MarketDataArg arg)
		{
			if(_firstPass)return;
			// Maps the update price to a slot relative to `_pref`. Prices outside the array are
			// ignored.
			var ii = _indref + (int) ((arg.Price - _pref)/ TickSize);
			if(ii < _domLen && ii >= 0)
			{
				if(_indhigh < ii) _indhigh = ii;
				if(_indlow > ii) _indlow = ii;
			
				// Keeps the latest size per price with the sign marking the side: bid positive,
				// ask negative.
				_DOM[ii] = arg.DataType == MarketDataType.Bid ? arg.Volume : -arg.Volume;
				if(arg.Volume >= _volMin)
				{
					if(arg.DataType == MarketDataType.Bid)_alevs0[ii]++;
					else _blevs0[ii]++;
				}
			}
			
		}
		
		/// <summary>
		/// Sends a message through the Telegram Bot API sendMessage endpoint with a synchronous
		/// GET, escaping chat id and text. Returns the response body, or null if the request
		/// throws.
		/// </summary>
		public string TelSendMessage(string destID, string text)
		{
			var url =  $"https://api.telegram.org/bot{_telToken}/sendMessage?chat_id={Uri.EscapeDataString(destID ?? string.Empty)}&text={Uri.EscapeDataString(text ?? string.Empty)}";
			var webClient = new WebClient();
			string result = null;
			try {
			   result = webClient.DownloadString(url);
			} catch {
				return null;
			}
			
			return result; 
		}

		#endregion
	}
}
