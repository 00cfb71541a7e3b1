/*
 * Two chart indicators that place buy and sell arrows based on completed bars. The first builds a
 * trailing line from each bar's midpoint, offset by ATR bands. Depending on its mode, it either
 * publishes that line's latest level and direction per instrument into a static dictionary, or
 * reads that shared value to filter its own arrows and stop-loss squares. Instances on one
 * instrument therefore cooperate through the dictionary. The second derives a price zone from each
 * bar's volume and delta levels, tracks a trend state that moves the zone on impulse breaks and
 * flips on larger reversal breaks, and draws horizontal lines, arrows and optional alerts. Both
 * compute each bar once, on the first call for the bar after it.
 */
namespace OBVENO.Indicators.Technical {
    using BRARIVIA.Attributes;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Windows.Media;

    /// <summary>
    /// Instances whose mode value is below 6000 only write the shared per-instrument level, and all
    /// others only read it. A reading instance therefore shows arrows only after a writing instance
    /// on the same instrument has calculated at least one bar.
    /// </summary>
    [DisplayName("Shortterm_trader_multi")]
    [Category("Trading Algorithms")]
    [FeatureId("D1AAAD93-9BFC-4490-A5F7-45579FF936534")]
    public class Shortterm_trader_multi : Indicator {
        #region Fields



        private const string _ver = "v190319";
        /// <summary>
        /// The default mode value 6035 gives a multiplier of 3.5 and makes the instance a reader.
        /// </summary>
        private ProcessMode _sigMode = ProcessMode.Junior_Many_Signals;
        static private bool _signal1static = false;
        private bool _countTicks = false;
        private Trend _prevtrend = Trend.notset;
        private Trend _trendM = Trend.notset;
        /// <summary>
        /// Last value read from the shared dictionary: its sign gives the writer's direction and
        /// its magnitude gives the writer's line price.
        /// </summary>
        private decimal _levelM = 0;
        /// <summary>
        /// Line level at the last arrow in the current shared direction. It is reset to 0 when that
        /// direction changes, so the next arrow is accepted without comparison.
        /// </summary>
        private decimal _prevsig = 0;
        private bool _signal1 = false;
        private int _cbar;
        private Color _zcolor = Colors.Blue;
        private Color _fcolor = Colors.Red;

        private readonly ValueDataSeries sigDSup;
        private readonly ValueDataSeries sigDSdn;
        private readonly ValueDataSeries mainTrDS;


        private int _sigShift = 1;
        private readonly ATR _atr = new ATR();
        private decimal _multiplier = 2M;
        /// <summary>
        /// Trailing line per bar. Each bar copies it into at most one of the two series below,
        /// leaving 0 in the other, and the signal checks treat 0 as no value.
        /// </summary>
        private ValueDataSeries _trend = new ValueDataSeries("trend");
        private ValueDataSeries _dnTrend = new ValueDataSeries("Trend Down")
        {
            VisualType = VisualMode.Histogram,
            Color = Colors.Maroon,
            Width = 2,
            ShowZeroValue = false,
        };

        private ValueDataSeries _upTrend = new ValueDataSeries("Trend Up")
        {
            VisualType = VisualMode.Histogram,
            Color = Colors.Blue,
            Width = 2,
            ShowZeroValue = false,
        };

        /// <summary>
        /// Static, so it is shared by every instance of this class in the process. The key is the
        /// instrument and the value is a writer's latest line price, positive while price is above
        /// the line and negated while below.
        /// </summary>
        private static IDictionary<string, decimal> _diTrend =
                                              new Dictionary<string, decimal>(20);

        /// <summary>
        /// The last three digits divided by 10 give the ATR multiplier, and values below 6000 make
        /// the instance a writer. For example, 2035 gives 3.5 as a writer, and 9120 gives 12.0 as a
        /// reader.
        /// </summary>
        public enum ProcessMode {
            External_Many_Signals = 1017,
            External_Аverage_Signals = 2035,
            External_Few_Signals = 3060,
            External_Fewer_signals = 4090,
            Junior_Many_Signals = 6035,
            Junior_Аverage_Signals = 7060,
            Junior_Few_Signals = 8090,
            Junior_Fewer_Signals = 9120
        }

        public enum Trend {
            down = 0,
            up = 1,
            notset = 2
        }

        #endregion

        #region Properties
        [Display(Name = "Signal Mode", GroupName = "Misc", Order = 4)]
        public ProcessMode SignalMode {
            get => _sigMode;
            set {
                _sigMode = value;
                // The integer remainder comes first, then decimal division, so 7060 % 1000 = 60
                // becomes 6.0.
                _multiplier = (decimal)((int)_sigMode%1000) / 10;
                _signal1 = (int)_sigMode<6000;
                RecalculateValues();
            }
        }

        [Display(Name = "Stoploss Level", GroupName = "Misc", Order = 80)]
        public bool Stoploss { get; set; } = true;

        [Display(Order = 90)]
        public int SignalArrowShift {
            get => _sigShift;
            set {
                _sigShift = value;
            }
        }

        #region Alert

        [Category("Alert"), DisplayName("Active")]
        public bool UseAlert { get; set; }

        [Category("Alert")]
        public string AlertFile { get; set; } = "alert1";

        [Category("Alert")]
        public string AlertMessage { get; set; } = "";

        [Category("Alert"), DisplayName("Color Font")]
        public System.Windows.Media.Color AlertForeColor { get; set; } = System.Windows.Media.Color.FromArgb(255, 247, 249, 249);

        [Category("Alert"), DisplayName("Color BackGround")]
        public System.Windows.Media.Color AlertBGColor { get; set; } = System.Windows.Media.Color.FromArgb(255, 75, 72, 72);

        #endregion
        #endregion

        #region Constructor
        public Shortterm_trader_multi()
            : base(true) {

            // Reuses the indicator's first data series for buy arrows instead of creating a new
            // one.
            sigDSup = (ValueDataSeries)DataSeries[0];
            sigDSup.Name = "Signal buy";
            sigDSup.Color = Colors.Green;
            sigDSup.Width = 1;
            sigDSup.VisualType = VisualMode.UpArrow;

            sigDSdn = new ValueDataSeries("Signal sell") {
                VisualType = VisualMode.DownArrow,
                Color = Colors.Red,
                Width = 1
            };
            DataSeries.Add(sigDSdn);

            mainTrDS = new ValueDataSeries("Stoploss Level") {
                VisualType = VisualMode.Square,
                Color = Colors.Red,
                Width = 3
            };
            DataSeries.Add(mainTrDS);

            // Registers the ATR as a child indicator so that _atr[_cbar] is available in
            // OnCalculate; its period is fixed at 30.
            Add(_atr);
            _atr.Period = 30;
            // Repeats the setter's derivation because the field initializer of _sigMode does not
            // run the setter.
            _multiplier = (decimal)((int)_sigMode%1000) / 10;
            _signal1 = (int)_sigMode < 6000;

            if (_signal1)
                _signal1static = _signal1;
        }

        protected override void OnDispose() {
            base.OnDispose();
        }
        #endregion
        protected override void OnCalculate(int bar, decimal value) {

            // Setting _cbar to 0 makes the call for bar 1 hit the skip check below. The first
            // computed bar is therefore bar 1, computed when bar 2 arrives, which keeps _cbar - 1
            // valid.
            if (bar == 0) {
                _cbar = 0;
                return;
            }

            if (_countTicks) {
                _cbar = bar;
            }
            else {
                // Repeated calls for the same forming bar return here, and the first call for a
                // new bar computes the bar before it. For example, with _cbar 4, calls for bar 5
                // return, and the first call with bar 6 sets _cbar to 5.
                if (bar == _cbar + 1)
                    return;
                _cbar = bar - 1;
            }

            // Clears both sides first, so a bar never keeps a value on both sides.
            _dnTrend[_cbar] = 0m;
            _upTrend[_cbar] = 0m;
            var sig = GetCandle(_cbar);

            var prevCandle = GetCandle(_cbar - 1);
            // Example: high 105 and low 95 give a middle of 100; ATR 2 × 3.5 = 7 gives an upper
            // band of 107 and a lower band of 93.
            var middle = (sig.Low + sig.High) / 2;
            var atr = _atr[_cbar];
            var dnt = middle + atr * _multiplier;
            var upt = middle - atr * _multiplier;

            // A close crossing above the previous line restarts it at the lower band, and a close
            // crossing below restarts it at the upper band. Otherwise the line is raised to the
            // lower band if below it, lowered to the upper band if above it, or carried over. With
            // a previous line of 90 and a lower band of 93, the line becomes 93.
            if (sig.Close > _trend[_cbar - 1] && prevCandle.Close <= _trend[_cbar - 1])
                _trend[_cbar] = upt;
            else
                if (sig.Close < _trend[_cbar - 1] && prevCandle.Close >= _trend[_cbar - 1])
                _trend[_cbar] = dnt;
            else
                    if (_trend[_cbar - 1] < upt)
                _trend[_cbar] = upt;
            else
                        if (_trend[_cbar - 1] > dnt)
                _trend[_cbar] = dnt;
            else
                _trend[_cbar] = _trend[_cbar - 1];

            // A close exactly on the line is resolved by comparing the previous close with the
            // previous line. If those are equal too, neither side is set and the bar later counts
            // as down.
            if (sig.Close > _trend[_cbar] || (sig.Close == _trend[_cbar] && prevCandle.Close > _trend[_cbar - 1]))
                _upTrend[_cbar] = _trend[_cbar];
            else
                    if (sig.Close < _trend[_cbar] || (sig.Close == _trend[_cbar] && prevCandle.Close < _trend[_cbar - 1]))
                _dnTrend[_cbar] = _trend[_cbar];

            // The writer creates the entry at 0, then stores whichever side is non-zero: up as
            // positive, down as negated.
            if (_signal1) {
                if (!_diTrend.ContainsKey(Instrument))
                    _diTrend.Add(Instrument, 0);
                if (_upTrend[_cbar] != 0)
                    _diTrend[Instrument] = _upTrend[_cbar];
                if (_dnTrend[_cbar] != 0)
                    _diTrend[Instrument] = -_dnTrend[_cbar];
            }


            // Everything below runs only for the latest bar, so history gets no arrows and
            // _prevtrend advances only on these calls.
            if (bar != CurrentBar - 1)
                return;

            // Without a dictionary entry a reader places no arrows, but _prevtrend is still
            // updated.
            if (!_signal1 && _diTrend.ContainsKey(Instrument)) {
                _levelM = _diTrend[Instrument];
                // A level of exactly 0, as in a freshly created entry, counts as up.
                if (_levelM >= 0) {
                    if (_trendM != Trend.up) {
                        _trendM = Trend.up;
                        _prevsig = 0;
                    }

                    // A buy needs the previously processed bar to be on the down side and this
                    // bar's up line to be above the shared level. After the first buy in this
                    // direction, the line must also be at or below the previous buy's level.
                    if (_prevtrend == Trend.down && 
                        (_upTrend[_cbar] > _levelM) && 
                        (_prevsig == 0 || _upTrend[_cbar] <= _prevsig)) {

                        _prevsig = _upTrend[_cbar];
                        // Places the arrow SignalArrowShift ticks below the low: a low of 100 with
                        // shift 1 and tick 0.25 gives 99.75.
                        sigDSup[_cbar] = sig.Low - _sigShift * TickSize;
                        if (Stoploss) mainTrDS[_cbar] = _levelM;
                        if (UseAlert) AddAlert(AlertFile, Instrument, "Alert Buy: " + AlertMessage, AlertBGColor, AlertForeColor);
                    }
                }
                else {
                    if (_trendM != Trend.down) {
                        _trendM = Trend.down;
                        _prevsig = 0;
                    }
                    // A sell needs a down line below the magnitude of the negative shared level.
                    // After the first sell, the line must also be at or above the previous sell's
                    // level. For example, with a shared level of -120, a sell is possible only
                    // while the down line is below 120.
                    if (_prevtrend == Trend.up &&
                        _dnTrend[_cbar]>0 &&
                        _dnTrend[_cbar] < -_levelM &&
                        (_prevsig == 0 || _dnTrend[_cbar] >= _prevsig)) {
                    
                        _prevsig = _dnTrend[_cbar];
                        sigDSdn[_cbar] = sig.High + _sigShift * TickSize;
                        // Places the stop square at the writer's line price, with the sign
                        // removed.
                        if (Stoploss) mainTrDS[_cbar] = -_levelM;
                        if (UseAlert) AddAlert(AlertFile, Instrument, "Alert Sell: " + AlertMessage, AlertBGColor, AlertForeColor);
                    }
                }
            }
            // A bar with no up value, including the tie case with neither side set, counts as
            // down.
            _prevtrend = _upTrend[_cbar] == 0?Trend.down:Trend.up;
        }
    }

    /// <summary>
    /// The trend flips only when price breaks the active zone by Reverse ticks against the trend. A
    /// break by Impulse ticks in the trend direction relocates the zone instead.
    /// </summary>
    [Category("Trading Algorithms")]
    [FeatureId("D1AAAD93-9BFC-4490-A5F7-45579FF45345")]
    public class IRA : Indicator {
        #region Fields
        public enum ProcessMode {
           A,
           B
        }

        public enum Trend {
            down = 0,
            up = 1,
            notset = 2
        }

        private const string _ver = "v190225";
        private readonly ValueDataSeries sigDSup;
        private readonly ValueDataSeries sigDSdn;
        /// <summary>
        /// Stays notset only until the first bar is computed; every state other than down is
        /// handled as up.
        /// </summary>
        private Trend _curtrend = Trend.notset;
        private ProcessMode _sigMode;
        private bool _bardir = true;
        private bool _countTicks = false;
        private int _awidth = 1;
        private int _rwidth = 2;
        private int _cbar;
        /// <summary>
        /// Last bar that raised an alert, which prevents a second alert when the same bar is
        /// computed again.
        /// </summary>
        private int _alertBar;
        private Color _acolor = Colors.Blue;
        private Color _dcolor = Colors.Red;
        private Color _rcolor = Colors.Red;
        /// <summary>
        /// _zoneH and _zoneL hold the active zone each bar is compared against. _zoneHc and _zoneLc
        /// hold the zone derived from the current bar, which is adopted only on the first bar, an
        /// impulse or a reversal.
        /// </summary>
        private decimal _zoneH;
        private decimal _zoneL;
        private decimal _zoneHc;
        private decimal _zoneLc;
        private int _dlen = 3;
        private int _rlen = 3;
        private int _impulse = 3;
        private int _reverse = 6;
        private int _sigShift = 5;
        #endregion

        #region Properties

        /// <summary>
        /// When true, a break counts only if the candle closes in the break direction; when false,
        /// any candle counts.
        /// </summary>
        [Display(Name = "Full Reverse", GroupName = "Misc", Order = 10)]
        public bool Bar_direction {
            get => _bardir;
            set {
                _bardir = value;
                RecalculateValues();
            }
        }

        /// <summary>
        /// Negative values are ignored; accepted values trigger a recalculation, as in the other
        /// setters.
        /// </summary>
        [Display(Name = "Impulse", GroupName = "Misc", Order = 15)]
        public int Impulse {
            get => _impulse;
            set {
                if (value < 0) return;
                _impulse = value;
                RecalculateValues();
            }
        }
        
        [Display(Name = "Reverse", GroupName = "Misc", Order = 15)]
        public int Reverse {
            get => _reverse;
            set {
                if (value < 0) return;
                _reverse = value;
                RecalculateValues();
            }
        }
        
        [Display(Name = "Zone Mode", GroupName = "Drawing", Order = 4)]
        public ProcessMode SignalMode {
            get => _sigMode;
            set {
                _sigMode = value;
                RecalculateValues();
            }
        }
        
        [Display(Name = "Zone S/D line color", GroupName = "Drawing", Order = 10)]
        public System.Windows.Media.Color ZoneColor {
            get => _acolor;
            set {
                _acolor = value;
                RecalculateValues();
            }
        }

        [Display(Name = "Zone S/D line width", GroupName = "Drawing", Order = 15)]
        public int ZoneWidth {
            get => _awidth;
            set {
                if (value < 0) return;
                _awidth = value;
                RecalculateValues();
            }
        }

        /// <summary>
        /// Values below 1 are ignored, and the same applies to Rlen.
        /// </summary>
        [Display(Name = "Zone S/D line length", GroupName = "Drawing", Order = 26)]
        public int Flen {
            get => _dlen;
            set {
                if (value<1) return;
                _dlen = value;
                RecalculateValues();
            }
        }

        [Display(Name = "Signal level color", GroupName = "Drawing", Order = 30)]
        public System.Windows.Media.Color Rcolor {
            get => _rcolor;
            set {
                _rcolor = value;
                RecalculateValues();
            }
        }

        [Display(Name = "Signal level width", GroupName = "Drawing", Order = 32)]
        public int Rwidth {
            get => _rwidth;
            set {
                if (value < 0) return;
                _rwidth = value;
                RecalculateValues();
            }
        }

        [Display(Name = "Signal level length", GroupName = "Drawing", Order = 35)]
        public int Rlen {
            get => _rlen;
            set {
                if (value < 1) return;
                _rlen = value;
                RecalculateValues();
            }
        }

        [Category("Drawing")]
        public int SignalArrowShift {
            get => _sigShift;
            set {
                _sigShift = value;
                RecalculateValues();
            }
        }

        #region Alert

        [Category("Alert"), DisplayName("Active")]
        public bool UseAlert { get; set; }

        [Category("Alert")]
        public string AlertFile { get; set; } = "alert1";

        [Category("Alert")]
        public string AlertMessage { get; set; } = "";

        [Category("Alert"), DisplayName("Color Font")]
        public System.Windows.Media.Color AlertForeColor { get; set; } = System.Windows.Media.Color.FromArgb(255, 247, 249, 249);

        [Category("Alert"), DisplayName("Color BackGround")]
        public System.Windows.Media.Color AlertBGColor { get; set; } = System.Windows.Media.Color.FromArgb(255, 75, 72, 72);
        #endregion
        #endregion

        #region Constructor
        public IRA()
            : base(true) {

            sigDSup = (ValueDataSeries)DataSeries[0];
            sigDSup.Name = "Signal buy";
            sigDSup.Color = Colors.Green;
            sigDSup.Width = 1;
            sigDSup.VisualType = VisualMode.UpArrow;

            sigDSdn = new ValueDataSeries("Signal sell") {
                VisualType = VisualMode.DownArrow,
                Color = Colors.Red,
                Width = 1
            };
            DataSeries.Add(sigDSdn);
        }

        protected override void OnDispose() {
            base.OnDispose();
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// A width of 0 or less draws nothing. Otherwise the WPF color, including alpha, becomes a
        /// GDI pen and the line is added to the chart's till-touch line collection.
        /// </summary>
        public void DrawLine(System.Windows.Media.Color color, int width, int len, int bar, decimal price) {
            if (width > 0) {
                var rline = new System.Drawing.Pen(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), width);
                var line = new Drawing.LineTillTouch(bar, price, rline, len);
                HorizontalLinesTillTouch.Add(line);
            }
        }

        /// <summary>
        /// Draws both zone bounds with one shared pen, starting at the same bar and using the same
        /// length argument.
        /// </summary>
        public void DrawZoneLines(System.Windows.Media.Color color, int width, int len, int bar, decimal phigh, decimal plow) {
            if (width > 0) {
                var rline = new System.Drawing.Pen(System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B), width);
                var high = new Drawing.LineTillTouch(bar, phigh, rline, len);
                HorizontalLinesTillTouch.Add(high);
                var low = new Drawing.LineTillTouch(bar, plow, rline, len);
                HorizontalLinesTillTouch.Add(low);
            }
        }

        protected override void OnCalculate(int bar, decimal value) {
            PriceVolumeInfo PriceInfo;
            // Setting _cbar to -1 makes the call for bar 0 return at the skip check, so the first
            // call for bar 1 computes bar 0 as the seeding bar.
            if (bar == 0) {
                _cbar = -1; _alertBar = 0;
            }
            if (_countTicks) {
                _cbar = bar;
            } else {
                if (bar == _cbar + 1)
                    return;
                _cbar = bar - 1;
            }

            IndicatorCandle candle = GetCandle(_cbar);
            // Mode A takes the candle's max-ask and max-negative-delta price levels; mode B takes
            // its max-bid and max-positive-delta levels.
            switch (_sigMode) {
                case ProcessMode.A:
                    PriceInfo = candle.MaxAskPriceInfo;
                    _zoneHc = PriceInfo.Price;
                    PriceInfo = candle.MaxNegativeDeltaPriceInfo;
                    _zoneLc = PriceInfo.Price;
                    break;
                case ProcessMode.B:
                    PriceInfo = candle.MaxBidPriceInfo;
                    _zoneHc = PriceInfo.Price;
                    PriceInfo = candle.MaxPositiveDeltaPriceInfo;
                    _zoneLc = PriceInfo.Price;
                    break;
                default:
                    break;
            }
            // Sorts the two calbevan prices so that _zoneHc is the upper bound and _zoneLc the
            // lower, whichever of them came from the max-volume or the max-delta level.
            if (_zoneHc < _zoneLc) {
                var swap = _zoneHc;
                _zoneHc = _zoneLc;
                _zoneLc = swap;
            }

            // The first computed bar seeds the zone and the trend from the candle's direction,
            // with an unchanged close counting as up, and always places an arrow.
            if (_cbar == 0) {
                _zoneH = _zoneHc;
                _zoneL = _zoneLc;
                if (candle.Close >= candle.Open) {
                    _curtrend = Trend.up;
                    sigDSup[_cbar] = candle.Low - _sigShift * TickSize;
                }
                else {
                    _curtrend = Trend.down;
                    sigDSdn[_cbar] = candle.High + _sigShift * TickSize;
                }
                DrawZoneLines(_acolor, _awidth, _dlen, _cbar, _zoneH, _zoneL);
                return;
            }

            if (_curtrend != Trend.down) {//uptrend
                // Impulse example: zone high 100, bar high 100.75 and tick 0.25 give 3 ticks,
                // which meets Impulse 3, so the zone moves. A smaller qualifying break still
                // returns, which skips the reversal check for that bar.
                if (candle.High > _zoneH) {

                    if (candle.Close > candle.Open || !_bardir) {
                        if ((candle.High - _zoneH) / TickSize>=_impulse) {
                            DrawZoneLines(_acolor, _awidth, _dlen, _cbar, _zoneHc, _zoneLc);
                            _zoneH = _zoneHc;
                            _zoneL = _zoneLc;
                            return;
                        }
                        return;
                    }
                }

                // Reversal example: zone low 100, bar low 98.5 and tick 0.25 give 6 ticks, which
                // meets Reverse 6. The trend turns down and the signal line is drawn at 100 - 6 ×
                // 0.25 = 98.5.
                if (candle.Low < _zoneL) {
                    if (candle.Close < candle.Open || !_bardir) {
                        if ((_zoneL-candle.Low)/TickSize>=_reverse) {
                            {
                                _curtrend = Trend.down;
                                DrawLine(_rcolor, _rwidth, _rlen, _cbar, _zoneL - _reverse * TickSize);
                                DrawZoneLines(_acolor, _awidth, _dlen, _cbar, _zoneHc, _zoneLc);
                                _zoneH = _zoneHc;
                                _zoneL = _zoneLc;
                                sigDSdn[_cbar] = candle.High + _sigShift*TickSize;
                                // With _countTicks false, _cbar is bar - 1, so the latest closed
                                // bar is CurrentBar - 2. Alerts fire only for that bar and only
                                // once per bar.
                                if (UseAlert && _cbar == CurrentBar - (_countTicks ? 1 : 2)) {
                                    if (_cbar!=_alertBar)
                                        AddAlert(AlertFile, Instrument, "Alert Sell: " + AlertMessage, AlertBGColor, AlertForeColor);
                                    _alertBar = _cbar;
                                }
                            }
                        }
                    }
                }
            } else {//downtrend
                // Mirrors the uptrend impulse check: a bearish break below the zone by Impulse
                // ticks moves the zone down.
                if (candle.Low < _zoneL) {
                    if (candle.Close < candle.Open || !_bardir) {
                        if ((_zoneL-candle.Low)/TickSize >= _impulse) {
                            DrawZoneLines(_acolor, _awidth, _dlen, _cbar, _zoneHc, _zoneLc);
                            _zoneH = _zoneHc;
                            _zoneL = _zoneLc;
                            return;
                        }
                        return;
                    }
                }

                // Mirrors the uptrend reversal: a bullish break above the zone by Reverse ticks
                // turns the trend up and draws the signal line above the old zone high.
                if (candle.High > _zoneH) {
                    if (candle.Close > candle.Open || !_bardir) {
                        if ((candle.High-_zoneH)/TickSize>=_reverse) {
                            {
                                _curtrend = Trend.up;
                                DrawLine(_rcolor, _rwidth, _rlen, _cbar, _zoneH + _reverse * TickSize);
                                DrawZoneLines(_acolor, _awidth, _dlen, _cbar, _zoneHc, _zoneLc);
                                _zoneH = _zoneHc;
                                _zoneL = _zoneLc;
                                sigDSup[_cbar] = candle.Low - _sigShift*TickSize;
                                if (UseAlert && _cbar == CurrentBar - (_countTicks ? 1 : 2)) {
                                    if (_cbar!=_alertBar)
                                        AddAlert(AlertFile, Instrument, "Alert Buy: " + AlertMessage, AlertBGColor, AlertForeColor);
                                    _alertBar = _cbar;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion
}
