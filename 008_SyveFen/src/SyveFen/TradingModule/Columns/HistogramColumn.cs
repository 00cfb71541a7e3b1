/*
 * Draws a price-ladder column in which each row shows a histogram bar for its price, plus a "Clear
 * HeatMap Data" button and an optional last-trade overlay. `_candle` holds per-price levels in
 * ticks. It is loaded from `Dombox` when `Interval` is set, extended tick by tick in `NewTrades`,
 * and emptied by a button click. `NewTrades` and the `Interval` setter call `UpdateValueArea`
 * after changing the candle, which converts the candle's value area into the price bounds `_vah`
 * and `_val`. For every row, `Draw` paints the background, a bar scaled against the candle's
 * maximum for the chosen cluster type, an open-to-close direction strip and the value text, then
 * overlays the last-trade state. Several colour properties copy their value into a separate brush
 * field that drawing reads, and `SettingsChanged` refreshes those copies by assigning each
 * property to itself.
 */
using OBVENO.Indicators;
using OBVENO.Types;
using OBVENO.Types.DataProvider;
using BRARIVIA.Attributes;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Localization;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.Tools;
using BRARIVIA.Rendering.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.Windows;
using TextAlignment = BRARIVIA.Rendering.Settings.TextAlignment;
using ColumnSettings = BRARIVIA.Attributes.ColumnSettings;
using SyveFen.Indicators.other;
using SyveFen.Infrastructure;
using Color = System.Drawing.Color;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Windows.Point;

namespace SyveFen.TradingModule.Columns
{
    public class HistogramColumn : BaseColumn
	{
	    private bool _showLastTrade;
		private bool _cumulativeMode = true;
		private HistogramInterval _interval;
		private TextAlignm _alignment;
		private BestPriceType _bestPricetype;
		private SimpleClusterType _type = SimpleClusterType.Volume;

		private Color _upTickBackground = Color.LightGreen;
		private Color _upTickText = Color.Black;
		private Color _downTickBackground = Color.OrangeRed;
		private Color _downTickText = Color.White;
		private Color _sameTickBackground = Color.White;
		private Color _sameTickText = Color.Black;
		
		private bool _showbarDirection = true;

		/// <summary>
		/// Per-price aggregate that every row reads from, indexed by price expressed in ticks. The
		/// Interval setter and a button click replace it, and NewTrades extends it only for live
		/// intervals.
		/// </summary>
		private Candle _candle = new Candle(0);
		/// <summary>
		/// These four brushes are what DrawHistogram actually paints with. They hold the default
		/// Color until their matching colour setter runs, which SettingsChanged forces by
		/// reassigning each property to itself.
		/// </summary>
		private Color _histogramBrush;
		private Color _maxValueBrush;
		private Color _negativebarBrush;
		private Color _positivebarBrush;
		private RenderStringFormat _format = ColorHelper.StringCenterFormat;
		/// <summary>
		/// Last-trade state that NewTrades updates and that is passed to
		/// LatestTradeQuantityColumn.DrawLtq for every row. It is readonly, so it is updated in
		/// place and never replaced.
		/// </summary>
		private readonly LatestTradeQuantityColumn.TradeLevel _ltqLevel = new LatestTradeQuantityColumn.TradeLevel(decimal.Zero, decimal.Zero, LatestTradeQuantityColumn.TradeLevel.TickDirection.Same);

		private Color _vaBrush;
		/// <summary>
		/// Value-area high and low as prices (tick counts multiplied by tick size), refreshed by
		/// UpdateValueArea and compared against each row's price in DrawHistogram.
		/// </summary>
		private decimal _vah;
		private decimal _val;

		private bool _righttoleft = true;

		private bool _showVa = true;
		private bool _selectMaxValue = true;
		private bool _showHistogram = true;

		private Color _histogramColor = Color.SkyBlue;
		private Color _maxValueColor = Color.FromArgb(63, 137, 167);
		private Color _vaColor = Color.FromArgb(72, 165, 203);
		private Color _bestpricebrush = Color.DarkGray;
		private Color _bestPriceColor = Color.DarkGray;
		private Color _positivebarColor = Color.Green;
		private Color _negativebarColor = Color.Red;

		private Color _bidBrush = Color.Crimson;
		private Color _askBrush = Color.FromArgb(79, 129, 189);

		private Color _buttonColor = Color.Transparent;
		private Color _buttonTextBrush = Color.Black;
		private Color _selectionColor = Color.FromArgb(238, 232, 170);

		/// <summary>
		/// Button bounds from the most recent DrawButton call. MouseClick hit-tests against it, so
		/// until the first draw this is an empty rectangle and clicks clear nothing.
		/// </summary>
		private Rectangle _button;
		private Point _lastMousePosition;
		private readonly RenderFont _buttonTop = new RenderFont("Clear HeatMap Data", 8, System.Drawing.FontStyle.Bold, GraphicsUnit.Point, 204);

		public HistogramColumn()
		{
        }

        /// <summary>
        /// Gates only the bar fill in DrawHistogram; the row background, direction strip and value
        /// text are still drawn when this is off.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowHistogram), GroupName = nameof(Strings.ShowHistogram), Order = 1)]
        public bool ShowHistogram
        {
            get => _showHistogram;
            set
            {
                _showHistogram = value;
                SetVisualName();
                OnPropertyChanged(nameof(ShowHistogram));
            }
        }

        /// <summary>
        /// Setting this swaps the whole candle for the one Dombox returns for the interval and
        /// recomputes the value area. If Dombox is still null, only the field changes and the
        /// candle keeps its old contents until the setter runs again.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.HistogramInterval), GroupName = nameof(Strings.Histogram), Order = 5)]
        public HistogramInterval Interval
		{
			get => _interval;
            set
			{
				_interval = value;
				if (Dombox != null)
				{
					_candle = Dombox.GetHistogram(_interval);
					UpdateValueArea();
				}
				SetVisualName();
				OnPropertyChanged(nameof(Interval));
			}
		}

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Type), GroupName = nameof(Strings.Histogram), Order = 6)]
        public SimpleClusterType HistogramType
        {
            get => _type;
            set
            {
                _type = value;
                SetVisualName();
                OnPropertyChanged(nameof(HistogramType));
            }
        }

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.RightToLeft), GroupName = nameof(Strings.Histogram), Order = 10)]       
        public bool RightToLeft
        {
            get => _righttoleft;
            set
            {
                _righttoleft = value;
				SetVisualName();
                OnPropertyChanged(nameof(RightToLeft));
            }
        }

        /// <summary>
        /// The setter also copies the colour into _histogramBrush, which is the field DrawHistogram
        /// reads; the getter reports _histogramColor.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Histogram), Order = 20)]
        public System.Windows.Media.Color HistogramColor
        {
            get => _histogramColor.To();
            set
            {
                _histogramColor = value.To();
                _histogramBrush = _histogramColor;
                OnPropertyChanged(nameof(HistogramColor));
            }
        }

        /// <summary>
        /// Bid and ask colours go straight into the brushes used for delta bars. A row with
        /// positive delta uses the ask colour, and zero or negative delta uses the bid colour.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.BidColor), GroupName = nameof(Strings.Histogram), Order = 22)]
        public System.Windows.Media.Color BidsColor
        {
            get => _bidBrush.To();
            set
            {
                _bidBrush = value.To();
                OnPropertyChanged(nameof(BidsColor));
            }
        }

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.AskColor), GroupName = nameof(Strings.Histogram), Order = 22)]
        public System.Windows.Media.Color AskColor
        {
            get => _askBrush.To();
            set
            {
                _askBrush = value.To();
                OnPropertyChanged(nameof(AskColor));
            }
        }

        /// <summary>
        /// When on, every row whose value equals the candle maximum gets the max-value colour,
        /// overriding the value-area and delta colours, so tied rows all receive it.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.SelectMaxValue), GroupName = nameof(Strings.Histogram), Order = 30)]
        public bool SelectMaxValue
        {
            get => _selectMaxValue;
            set
            {
                _selectMaxValue = value;
                OnPropertyChanged(nameof(SelectMaxValue));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxValueColor), GroupName = nameof(Strings.Histogram), Order = 40)]
        public System.Windows.Media.Color MaxValueColor
        {
            get => _maxValueColor.To();
            set
            {
                _maxValueColor = value.To();
                _maxValueBrush = _maxValueColor;
                OnPropertyChanged(nameof(MaxValueColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowValueArea), GroupName = nameof(Strings.Histogram), Order = 50)]
        public bool ShowValueArea
        {
            get => _showVa;
            set
            {
                _showVa = value;
                OnPropertyChanged(nameof(ShowValueArea));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ValueAreaColor), GroupName = nameof(Strings.Histogram), Order = 60)]
        public System.Windows.Media.Color ValueAreaColor
        {
            get => _vaColor.To();
            set
            {
                _vaColor = value.To();
                _vaBrush = _vaColor;
                OnPropertyChanged(nameof(ValueAreaColor));
            }
        }

        /// <summary>
        /// DrawHistogram compares only the Bid and Ask modes against the best prices; any other
        /// mode leaves the normal column background.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Mode), GroupName = nameof(Strings.BestPrice), Order = 70)]       
        public BestPriceType BestPriceMode
        {
            get => _bestPricetype;
            set
            {
                _bestPricetype = value;
                OnPropertyChanged(nameof(BestPriceMode));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.BestPrice), Order = 80)]
        public System.Windows.Media.Color BestPriceColor
        {
            get => _bestPriceColor.To();
            set
            {
                _bestPriceColor = value.To();
                _bestpricebrush = _bestPriceColor;
                OnPropertyChanged(nameof(BestPriceColor));
            }
        }

        /// <summary>
        /// The strip is drawn only on rows between the candle's open and close, and only for rows
        /// that have a level in the candle.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Show), GroupName = nameof(Strings.HistogramDirection), Order = 90)]
        public bool ShowBarDirection
        {
            get => _showbarDirection;
            set
            {
                _showbarDirection = value;
                OnPropertyChanged(nameof(ShowBarDirection));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.PositivebarColor), GroupName = nameof(Strings.HistogramDirection), Order = 100)]
        public System.Windows.Media.Color PositivebarColor
        {
            get => _positivebarColor.To();
            set
            {
                _positivebarColor = value.To();
                _positivebarBrush = _positivebarColor;
                OnPropertyChanged(nameof(PositivebarColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.NegativebarColor), GroupName = nameof(Strings.HistogramDirection), Order = 110)]
        public System.Windows.Media.Color NegativebarColor
        {
            get => _negativebarColor.To();
            set
            {
                _negativebarColor = value.To();
                _negativebarBrush = _negativebarColor;
                OnPropertyChanged(nameof(NegativebarColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.Show), GroupName = nameof(Strings.LastTrade), Order = 120)]
        public bool ShowLastTrade
		{
			get => _showLastTrade;
		    set
            {
                _showLastTrade = value;
                OnPropertyChanged(nameof(ShowLastTrade));
            }
        }

		/// <summary>
		/// Passed to _ltqLevel.ProcessTicks on every NewTrades call, so switching it affects how
		/// later ticks are combined.
		/// </summary>
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.CumulativeMode), GroupName = nameof(Strings.LastTrade), Order = 125)]
		public bool CumulativeMode
		{
			get => _cumulativeMode;
			set
			{
				_cumulativeMode = value;
				OnPropertyChanged(nameof(CumulativeMode));
			}
		}
		
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.UpTickBackground), GroupName = nameof(Strings.LastTrade), Order = 130)]
		public System.Windows.Media.Color UpTickBackground
		{
			get => _upTickBackground.To();
            set
            {
				_upTickBackground = value.To();
				OnPropertyChanged(nameof(UpTickBackground));
			}
		}
		
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.UpTickText), GroupName = nameof(Strings.LastTrade), Order = 140)]
		public System.Windows.Media.Color UpTickText
		{
			get => _upTickText.To();
            set
            {
				_upTickText = value.To();
				OnPropertyChanged(nameof(UpTickText));
			}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.DownTickBackground), GroupName = nameof(Strings.LastTrade), Order = 150)]
		public System.Windows.Media.Color DownTickBackground
		{
			get => _downTickBackground.To();
            set
            {
				_downTickBackground = value.To();
				OnPropertyChanged(nameof(DownTickBackground));
			}
		}
		
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.DownTickText), GroupName = nameof(Strings.LastTrade), Order = 160)]
		public System.Windows.Media.Color DownTickText
		{
			get => _downTickText.To();
            set
            {
				_downTickText = value.To();
				OnPropertyChanged(nameof(DownTickText));
			}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.SameTickBackground), GroupName = nameof(Strings.LastTrade), Order = 170)]
		public System.Windows.Media.Color SameTickBackground
		{
			get => _sameTickBackground.To();
            set
            {
				_sameTickBackground = value.To();
				OnPropertyChanged(nameof(SameTickBackground));
			}
		}
		
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.SameTickText), GroupName = nameof(Strings.LastTrade), Order = 180)]
		public System.Windows.Media.Color SameTickText
		{
			get => _sameTickText.To();
            set
            {
				_sameTickText = value.To();
				OnPropertyChanged(nameof(SameTickText));
			}
		}

        /// <summary>
        /// Center and Left map to their matching string formats; every other alignment value falls
        /// through to the right-aligned format.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.TextAlignment), GroupName = nameof(Strings.CommonSettings), Order = 5)]
        public TextAlignm TextAlignment 
        {
            get => _alignment;
            set
            {
                _alignment = value;
                if (_alignment == TextAlignm.Center)
                {
                    _format = ColorHelper.StringCenterFormat;
                }
                else if (_alignment == TextAlignm.Left)
                {
                    _format = ColorHelper.StringLeftFormat;
                }
                else
                {
                    _format = ColorHelper.StringRightFormat;
                }
                OnPropertyChanged(nameof(TextAlignment));
            }
        }

		// Button
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Button), Order = 20)]
        public System.Windows.Media.Color ButtonColor
        {
            get => _buttonColor.To();
            set
            {
                 _buttonColor = value.To();
                OnPropertyChanged(nameof(ButtonColor));
            }
        }

        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.FontColor), GroupName = nameof(Strings.Button), Order = 40)]
        public System.Windows.Media.Color ButtonFontColor
        {
            get => _buttonTextBrush.To();
            set
            {
                _buttonTextBrush = value.To();
                OnPropertyChanged(nameof(ButtonFontColor));
            }
        }

        /// <summary>
        /// Replaces the button fill while the last recorded mouse position lies inside the button
        /// rectangle.
        /// </summary>
        [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MouseOver), GroupName = nameof(Strings.Button), Order = 130)]
        public System.Windows.Media.Color SelectionColor
        {
            get => _selectionColor.To();
            set
            {
                _selectionColor = value.To();
                OnPropertyChanged(nameof(SelectionColor));
            }
        }

        /// <summary>
        /// Self-assignment re-runs the Interval setter, so the candle and value area are reloaded
        /// for the new instrument.
        /// </summary>
        public override void OnChangeInstrument()
        {
            Interval = Interval;
        }

        /// <summary>
        /// Feeds incoming trades into both the last-trade state and, for live intervals, the
        /// histogram candle.
        /// </summary>
        public override void NewTrades(IEnumerable<Tick> ticks)
		{
			var oldTick = new Tick();

			// Runs before the interval check so the last-trade overlay keeps updating even when
			// the histogram is frozen on a historical interval.
			_ltqLevel.ProcessTicks(ticks, Dombox.TickSize, CumulativeMode);

			// For these three intervals the candle comes only from Dombox.GetHistogram, so live
			// ticks are not added and the value area is left unchanged.
			if(_interval == HistogramInterval.LastWeek || _interval == HistogramInterval.LastDay || _interval == HistogramInterval.LastMonth)
				return;

			foreach (var tick in ticks)
			{
				oldTick = tick;
				_candle.CalculateTick(oldTick);
			}

            // Must follow the tick loop, because new volume can move the value area that
            // DrawHistogram compares against.
            UpdateValueArea();
        }

        /// <summary>
        /// Order matters: the histogram paints the row first and the last-trade overlay draws on
        /// top of it.
        /// </summary>
        public override void Draw(RenderContext g, decimal price, int x, int y, int width)
        {
            DrawHistogram(g, price, x, y, width);
            DrawLastTrade(g, price, x, y, width);
        }

		/// <summary>
		/// Stores the rectangle for later hit-testing. The width is reduced by one pixel, matching
		/// the row rectangles.
		/// </summary>
		public override void DrawButton(RenderContext g, int x, int y, int height, int width)
        {
            _button = new Rectangle(x, y, width - 1, height);

            // A button colour with zero alpha, as with the default Transparent, falls back to the
            // header brush TopBrush.
            var color = _buttonColor.A != 0 ? _buttonColor : TopBrush;
            if(_button.IsPointInRectangle(_lastMousePosition))
                color = _selectionColor;
            
            g.FillRectangle(color, _button);
            g.DrawString("Clear HeatMap Data", _buttonTop, _buttonTextBrush, _button, ColorHelper.StringCenterFormat);
        }

        public override void MouseMove(Point e)
        {
            _lastMousePosition = e;
        }

        /// <summary>
        /// Hit-tests the position stored by MouseMove rather than the click argument. A hit
        /// replaces the candle with an empty one, while _vah and _val stay as they were until the
        /// next UpdateValueArea.
        /// </summary>
        public override void MouseClick(Point e, RenderControlMouseEventArgs arg)
        {
            if(_button.IsPointInRectangle(_lastMousePosition))
				_candle = new Candle(0);
        }

        #region Private methods

        /// <summary>
        /// Paints one row, in this order: background, histogram bar, direction strip, value text. A
        /// row with no candle level stops after the background.
        /// </summary>
        private void DrawHistogram(RenderContext g, decimal price, int x, int y, int width)
        {
            var histogramrect = new Rectangle(x, y, width - 1, Dombox.ActualRowHeight - 1);

            Color to = ColumnBrush;

            // Best bid and ask prices are held in ticks, so they are multiplied by tick size
            // before being compared with the row price; for example, 18001 ticks × 0.25 = 4500.25.
            if(BestPriceMode == BestPriceType.Bid)
	            if(price == Dombox.BestBid.price * Dombox.TickSize)
					to = _bestpricebrush;

            if (BestPriceMode == BestPriceType.Ask)
	            if(price == Dombox.BestAsk.price * Dombox.TickSize)
					to = _bestpricebrush;


            g.FillRectangle(to, histogramrect);

            // Converts the row price to a tick index, e.g. 4500.25 / 0.25 = 18001. A null result
            // means the candle has no level at this price.
            var pi = _candle[(int)(price / Dombox.TickSize)];
            // Returning here skips the bar, the direction strip and the value text, so empty rows
            // show only the background.
            if (pi == null)
	            return;

			var maxValue = default(decimal);
			var curValue = default(decimal);
			var curVolume = default(decimal);

			if (_type == SimpleClusterType.Volume)
			{
				maxValue = _candle.MaxVolLevel.Vol;
				curValue = curVolume = pi.Vol;
			}
			else if (_type == SimpleClusterType.Tick)
			{
				maxValue = _candle.MaxTickLevel.Ticks;
				curValue = curVolume = pi.Ticks;
			}
			else if (_type == SimpleClusterType.Delta)
			{
				// Bars scale by absolute delta against the larger magnitude of the most negative
				// and most positive levels. curVolume keeps the sign for colouring and text: delta
				// −40 with extremes −60 and +30 gives maxValue 60 and curValue 40.
				maxValue = Math.Max(Math.Abs(_candle.MaxNegativeDeltaLevel.Delta), Math.Abs(_candle.MaxPositiveDeltaLevel.Delta));
				curValue = Math.Abs(pi.Delta);
				curVolume = pi.Delta;
			}
			else
			{
				// Ask and Bid types share one scale, the larger of the maximum bid and maximum
				// ask, so the two views are directly comparable.
				maxValue = Math.Max(_candle.MaxBidLevel.Bid, _candle.MaxAskLevel.Ask);
				if (_type == SimpleClusterType.Ask)
					curValue = curVolume = pi.Ask;
				else if (_type == SimpleClusterType.Bid)
					curValue = curVolume = pi.Bid;
			}

			// A zero maximum would divide by zero, so empty candles draw no bar.
			if (maxValue != decimal.Zero && ShowHistogram)
			{
                // The bar length is proportional to curValue/maxValue across width−1 pixels. For
                // example, width 101, value 30 and maximum 60 give w = 50; right-to-left then
                // starts the bar at x + 50 so it ends at the right edge.
                var w = (int)((width-1) * curValue / maxValue);

				var rect = _righttoleft 
					? new Rectangle(x + width-1 - w, y, w, Dombox.ActualRowHeight -1) 
					: new Rectangle(x, y, w, Dombox.ActualRowHeight - 1);

                // Colour precedence rises down this block: base histogram colour, then delta sign,
                // then value area, then maximum value.
                var color = _histogramBrush;

				if (_type == SimpleClusterType.Delta)
					color = curVolume > decimal.Zero ? _askBrush : _bidBrush;

                if(_showVa && price <= _vah && price >= _val)
					color = _vaBrush;

                if(maxValue == curValue && _selectMaxValue)
					color = _maxValueBrush;

				g.FillRectangle(color, rect);
			}
			
            if (ShowBarDirection)
            {
                // Open and close are tick counts. With open 18000, close 18004 and tick 0.25, rows
                // priced 4500 to 4501 get a 5-pixel strip, green when close is at or above open
                // and red otherwise.
                if (_candle.Open != _candle.Close )
				{
					var cHigh = (decimal)Math.Max(_candle.Open, _candle.Close) * Dombox.TickSize;
					var cLow = (decimal)Math.Min(_candle.Open, _candle.Close) * Dombox.TickSize;
					if(price >= cLow && price <= cHigh)
					{
						var barDirectionRect = RightToLeft
                            ? new Rectangle(x+width-5, y, 5, Dombox.ActualRowHeight - 1) 
							: new Rectangle(x, y, 5, Dombox.ActualRowHeight - 1);
						
						var barDirectionColor = _positivebarBrush;
						if (_candle.Close < _candle.Open)
							barDirectionColor = _negativebarBrush;
						
						g.FillRectangle(barDirectionColor, barDirectionRect);	
					}
						
				}
				
            }
			
			// Shows curVolume, so delta rows display a signed number, while the bar length uses
			// the absolute value.
			g.DrawString(Dombox.GetVolumeString(curVolume), RenderFont, TextBrush, histogramrect, _format);
        }

		/// <summary>
		/// Delegates all last-trade drawing to LatestTradeQuantityColumn.DrawLtq, passing the
		/// shared _ltqLevel and the six tick colours.
		/// </summary>
		private void DrawLastTrade(RenderContext g, decimal price, int x, int y, int width)
		{
			if (ShowLastTrade)
				LatestTradeQuantityColumn.DrawLtq(
					g, 
					price, 
					x, 
					y, 
					width, 
					_ltqLevel, 
					_sameTickBackground, 
					_sameTickText, 
					_downTickBackground, 
					_downTickText, 
					_upTickBackground, 
					_upTickText, 
					Dombox.ActualRowHeight - 1, 
					RenderFont);
		}

		/// <summary>
		/// Each self-assignment re-runs a setter, so the candle is reloaded and the brush copies
		/// that DrawHistogram reads are refreshed from the stored colours.
		/// </summary>
		public override void SettingsChanged()
        {
            Interval = Interval;
            HeaderColor = HeaderColor;
            HeaderFontColor = HeaderFontColor;
            ColumnColor = ColumnColor;
            FontColor = FontColor;
            ColumnColor = ColumnColor;
            HistogramColor = HistogramColor;
            MaxValueColor = MaxValueColor;
            ValueAreaColor = ValueAreaColor;
            PositivebarColor = PositivebarColor;
            NegativebarColor = NegativebarColor;
        }

        /// <summary>
        /// GetValueArea returns the high at index 0 and the low at index 1, both in ticks.
        /// Multiplying by tick size gives prices comparable with row prices, e.g. 18010 × 0.25 =
        /// 4502.5.
        /// </summary>
        private void UpdateValueArea()
        {
			var arr = _candle.GetValueArea();
			_vah = arr[0]*Dombox.TickSize;
			_val = arr[1] * Dombox.TickSize;
        }
        #endregion

        /// <summary>
        /// The column's display name comes from the localized VolumeProfile string rather than the
        /// class name.
        /// </summary>
        public override string ToString()
        {
            return Strings.VolumeProfile;
        }
    }
}
