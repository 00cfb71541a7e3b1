/*
 * Draws a 0 to 100 index. It shows where one trader group's net position, as a share of total open
 * interest, sits within its lowest-to-highest range over the last Period weeks of COT reports. On
 * bar 0, OnCalculate checks the exchange, trims the ticker and requests history reaching Period
 * weeks before the first candle. The Loader's OnHistoryLoaded event drives
 * TickerHistoryLoadedAsync, which maps reports to bars through TickerHistoryLoaded, and each value
 * comes from CalcIndex. After the load, only the newest bar is handled, either requesting the last
 * week of reports or repeating the previous value. Changing Period or OiMode triggers a
 * recalculation.
 */
namespace OBVENO.Indicators.Other
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;
	using System.Drawing;
	using System.Threading.Tasks;
    using BRARIVIA.Attributes;
    using BRARIVIA.Attributes.Editors;
    using BRARIVIA.Rendering.Settings;
    using BRARIVIA.Localization;

    using System.Windows.Media;
    using Utils.Common.Logging;

    using OBVENO.Indicators.Drawing;

	[DisplayName("COT Williams Index")]
    [Category("Commitments of Traders (COT)")]
    [HelpLink("https://help.example/knowledge-bases/2/articles/46050-cot-williams-index")]
    public class CotWilliamsIndex : Indicator
    {
        #region Properties

        /// <summary>
        /// Selects which long/short field pair CalcIndex reads from each report; Other reads the
        /// OtherNonCommercial fields.
        /// </summary>
        public enum Mode
        {
			[Display(Name = "Commercial")]
			Commercial,
			[Display(Name = "Non-Commercial")]
			NonCommercial,
			[Display(Name = "Non-Reported")]
			NonReported,
			[Display(Name = "Producer")]
			Producer,
			[Display(Name = "Swap Dealer")]
			SwapDealer,
			[Display(Name = "Managed")]
			Managed,
			[Display(Name = "Assert Manager")]
			Assert,
			[Display(Name = "Dealer Intermediary")]
			Dealer,
			[Display(Name = "Leveraged Funds")]
			Leveraged,
			[Display(Name = "Other Reportables")]
			Other
		}
		
		private readonly Loader _loader = new();
		private bool _isCorrectExchange;
		private string _endTime = "";
		/// <summary>
		/// Index of the last bar handled; -1 after a reset, so the newest bar is processed once per
		/// change of bar.
		/// </summary>
		private int _lastBar;
		private DateTime _endDateTime;
		private string _ticker;

		private Mode _oiMode;
		/// <summary>
		/// Look-back length in weeks; CalcIndex uses reports within Period * 7 days, so the default
		/// of 26 spans 182 days.
		/// </summary>
		private int _period;
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Period), GroupName = nameof(Strings.Settings), Order = 100)]
		public int Period
		{
			get => _period;
			set
			{
				// Zero or negative values are ignored and the previous period is kept.
				if(value <= 0)
					return;

				_period = value;
				RecalculateValues();
			}
		}
		
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Mode), GroupName = nameof(Strings.Settings), Order = 110)]
		public Mode OiMode
		{
			get => _oiMode;
			set
			{
				_oiMode = value;
				RecalculateValues();
			}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.LastReportTime), Order = int.MaxValue)]
		public string EndTime
		{
			get => _endTime;
			private set
			{
				_endTime = value;
				RaisePropertyChanged(nameof(EndTime));
			}
		}

		private bool _continueValues = true;
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ContinueValues), Order = 120)]
		[PostValueMode(PostValueModes.AfterDelay,  DelayMilliseconds = 1000)]
		public bool ContinueValues
		{
			get => _continueValues;
			set
			{
				_continueValues = value;
				RecalculateValues();
			}
		}


        #endregion

        #region Fields

		private ValueDataSeries _renderSeries = new ("COT index")
		{
			Color = Colors.Red
		};

        #endregion

        #region Protected methods
        public CotWilliamsIndex()
            : base(true)
        {
            Panel = IndicatorDataProvider.NewPanel;
			_loader.OnHistoryLoaded += TickerHistoryLoadedAsync;
			_oiMode = Mode.Commercial;
			_period = 26;
			
            DataSeries[0] = _renderSeries;
            // The dashed lines at 80 and 20 mark the top and bottom fifths of the look-back range.
            LineSeries.Add(new LineSeries("80%")
            {
                Value = 80,
                Color = Colors.Gray,
                LineDashStyle = LineDashStyle.Dash
            });
            LineSeries.Add(new LineSeries("20%")
            {
                Value = 20,
                Color = Colors.Gray,
                LineDashStyle = LineDashStyle.Dash
            });
        }

        protected override void OnCalculate(int bar, decimal value)
        {
            // An empty chart retries calculation from bar 0 every 500 ms until bars exist.
            if (CurrentBar <= 0)
            {
                Task.Delay(500).ContinueWith(_ => Calculate(0, 0));
                return;
            }

			if(bar == 0)
			{
				_renderSeries.SetPointOfEndLine(1);
				_lastBar = -1;

				if (InstrumentInfo != null)
				{
					_isCorrectExchange = CotIndicator.CheckExchange(InstrumentInfo);

					if(!_isCorrectExchange)
					{
						AddText("NotSupported", "Current instrument is not supported!", true, CurrentBar - 1,
							GetCandle(CurrentBar - 1).High, System.Drawing.Color.Black, System.Drawing.Color.White, 10, DrawingText.TextAlign.Center);
						return;
					}
				}

                if (InstrumentInfo == null)
                    return;

                DataSeries.ForEach(x => x.Clear());
                
                _ticker = InstrumentInfo.Instrument;
                // A trailing letter-digit pair is cut off, so XYZH5 becomes XYZ.
                _ticker = System.Text.RegularExpressions.Regex.IsMatch(_ticker, "[A-Za-z]{1}\\d{1}$") ? _ticker.Substring(0, _ticker.Length - 2) : _ticker;
				// History starts Period weeks before the first candle, so the earliest bars
				// already have a full window for the min/max range.
				_loader.LoadHistoryAsync(_ticker, GetCandle(0).Time.AddDays(-Period * 7), GetCandle(CurrentBar - 1).LastTime);
				_lastBar = CurrentBar - 1;
			}

			if(!_isCorrectExchange)
				return;

			// Only the newest bar is handled after the load, and only once.
			if (bar != CurrentBar - 1 || bar == _lastBar)
				return;

			_lastBar = bar;

			if(IsNewSession(bar))
			{
				var currentCandle = GetCandle(bar);
				_loader.LoadHistoryAsync(_ticker, currentCandle.Time.Date.AddDays(-7), currentCandle.LastTime);
            }
			else
			{
                // Between reports the index is carried forward from the previous bar.
                this[bar] = this[bar - 1];
            }
		}

		private async void TickerHistoryLoadedAsync()
		{
			// An empty string means nothing was drawn or mapping failed, and nothing more is
			// changed.
			var endTime = await Task.Run(TickerHistoryLoaded);

			if(endTime == "")
				return;

			if (!ContinueValues)
			{
				// Bars after the last drawn report are zeroed and the line end is pulled back
				// before them.
				for (var i = CurrentBar - 1; i >= 0; i--)
				{
					if(GetCandle(i).Time.Date <= _endDateTime)
						break;

					_renderSeries.SetPointOfEndLine(i - 1);
					this[i] = 0;
				}
			}

			// EndTime raises PropertyChanged, so it is set on the GUI thread.
			DoActionInGuiThread(() => EndTime = endTime);
		}

        private string TickerHistoryLoaded()
        {
			try
			{
				var lastDate = "";
				var startTime = GetCandle(0).Time;

                // Only reports dated from the first candle on are mapped to bars; older ones,
                // loaded for the look-back, serve only as CalcIndex's window.
                var reportHistory = new Queue<CmeFuturesView>(_loader.HistoryData.Where(x => x.ReportDate >= startTime).OrderBy(x => x.ReportDate));

				if (reportHistory.Any())
				{
					var firstReportDate = reportHistory.Peek().ReportDate;

					for (var i = 0; i < CurrentBar; i++)
					{
						if (GetCandle(i).Time.Date >= firstReportDate)
						{
							break;
						}
					}
				}
				else
				{
					// When every loaded report predates the first candle, the newest one is spread
					// over all bars.
					var report = _loader.HistoryData.OrderByDescending(x => x.ReportDate).FirstOrDefault();

					if (report != null)
					{
                        var WilliamsIndex = CalcIndex(report);

						for (var i = 0; i <= CurrentBar - 1; i++)
						{
							// When CalcIndex returns -1 there is no index, and the previous bar's
							// value is reused.
							if (WilliamsIndex >= 0)
							{
								this[i] = decimal.Round(WilliamsIndex, 2); 
							} else
							{
                                this[i] = this[i - 1];
                            }

                            RaiseBarValueChanged(i);
						}
						lastDate = report.ReportDate.ToString("D");
					}
				}

				while (reportHistory.Any())
				{
					var report = reportHistory.Dequeue();
					// A report is drawn only if history holds a report dated at least Period weeks
					// earlier, so no index is formed from a short window. With Period 26, that
					// means one dated 182 or more days before.
					if (_loader.HistoryData.Any(x => x.ReportDate <= report.ReportDate.AddDays(-Period * 7)))
					{
						var reportStart = 0;

						for (var i = 0; i < CurrentBar; i++)
						{
							var candle = GetCandle(i);
							// reportStart ends on the first bar dated on or after the report, or
							// on the last bar if none is.
							reportStart = i;
							if (candle.Time.Date >= report.ReportDate)
								break;
						}

						// The segment runs to the first bar on or after the next report's date,
						// which that report then overwrites; the newest report runs to the last
						// bar.
						var reportEnd = CurrentBar - 1;

						if (reportHistory.Any())
						{
							var futuraReport = reportHistory.Peek();
							for (var i = reportStart; i < CurrentBar; i++)
							{
								var candle = GetCandle(i);
								if (candle.Time.Date >= futuraReport.ReportDate)
								{
									reportEnd = i;
									break;
								}
							}
						}
                        
                        var carentWilliamsIndex = CalcIndex(report);

						// On -1 (empty window or flat range), the report's bars are left
						// unchanged, and lastDate and _endDateTime do not advance.
						if (carentWilliamsIndex >= 0)
						{
							for (var i = reportStart; i <= reportEnd; i++)
							{
								if (carentWilliamsIndex >= 0)
								{
									this[i] = decimal.Round(carentWilliamsIndex, 2);
								}
								else
								{
                                    this[i] = this[i - 1];
                                }

                                RaiseBarValueChanged(i);
							}
							lastDate = report.ReportDate.ToString("D");
							_endDateTime = report.ReportDate;
						}
					}
				}

				RedrawChart();
				return lastDate;
			}
			catch (Exception e)
            {
				if (IsDisposed)
					return "";

				// Message and stack trace are logged separately; the empty return tells the caller
				// that nothing was drawn.
				this.LogError(e.Message);
				this.LogError(e.StackTrace);
				return "";
			}
		}

        /// <summary>
        /// Divides the chosen group's long minus short by OiTotal, then scales that ratio against
        /// the lowest and highest such ratio among reports dated within Period * 7 days up to this
        /// report, giving -1 when no index can be formed. Example: a ratio of 0.10 with a window
        /// min of -0.20 and max of 0.30 gives 0.30 / 0.50 * 100 = 60.
        /// </summary>
        private decimal CalcIndex(CmeFuturesView report)
        {
            decimal percent;
            decimal minPercent;
            decimal maxPercent;

			switch (_oiMode)
			{
				case Mode.Commercial:
					var OiCommercial = report.OiCommercialLong - report.OiCommercialShort;
					percent= OiCommercial / report.OiTotal;
					break;
				case Mode.NonCommercial:
					var OiNonComercial = report.OiNonComercialLong - report.OiNonComercialShort;
                    percent= OiNonComercial / report.OiTotal;
                    break;
				case Mode.NonReported:
					var OiNonReported = report.OiNonReportedLong - report.OiNonReportedShort;
                    percent = OiNonReported / report.OiTotal;
                    break;
				case Mode.Producer:
					var Producer = report.ProducerLong - report.ProducerShort;
                    percent = Producer / report.OiTotal;
                    break;
				case Mode.SwapDealer:
					var SwapDealer = report.SwapDealerLong - report.SwapDealerShort;
                    percent = SwapDealer / report.OiTotal;
                    break;
				case Mode.Managed:
					var Managed = report.ManagedLong - report.ManagedShort;
                    percent = Managed / report.OiTotal;
                    break;
				case Mode.Assert:
					var Assert = report.AssertLong - report.AssertShort;
                    percent = Assert / report.OiTotal;
                    break;
				case Mode.Dealer:
					var Dealer = report.DealerLong - report.DealerShort;
                    percent = Dealer / report.OiTotal;
                    break;
				case Mode.Leveraged:
					var Leveraged = report.LeveragedLong - report.LeveragedShort;
                    percent = Leveraged / report.OiTotal;
                    break;
				case Mode.Other:
					var Other = report.OtherNonCommercialLong - report.OtherNonCommercialShort;
                    percent = Other / report.OiTotal;
                    break;
				default:
                    percent = 0;
                    break;
            }

            // The window includes the report's own date and a report exactly Period * 7 days
            // older.
            var last = _loader.HistoryData.Where(x => x.ReportDate >= report.ReportDate.AddDays(-Period * 7) && x.ReportDate <= report.ReportDate).ToList();

			// With no reports in the window there is no range, so -1 signals no index.
			if (!last.Any())
				return -1;

			// Each case must use the same field pair as the first switch, or the ratio and its
			// range would describe different groups.
			switch (_oiMode)
			{
				case Mode.Commercial:
					var minOiCommercial = last.Min(x => (x.OiCommercialLong - x.OiCommercialShort) / x.OiTotal);
                    var maxOiCommercial = last.Max(x => (x.OiCommercialLong - x.OiCommercialShort) / x.OiTotal);

                    minPercent = minOiCommercial;
                    maxPercent = maxOiCommercial;
                    break;
				case Mode.NonCommercial:
					var minOiNonCommercial = last.Min(x => (x.OiNonComercialLong - x.OiNonComercialShort) / x.OiTotal);
                    var maxOiNonCommercial = last.Max(x => (x.OiNonComercialLong - x.OiNonComercialShort) / x.OiTotal);

                    minPercent = minOiNonCommercial;
                    maxPercent = maxOiNonCommercial;
                    break;
				case Mode.NonReported:
					var minOiNonReported = last.Min(x => (x.OiNonReportedLong - x.OiNonReportedShort) / x.OiTotal);
                    var maxOiNonReported = last.Max(x => (x.OiNonReportedLong - x.OiNonReportedShort) / x.OiTotal);

                    minPercent = minOiNonReported;
                    maxPercent = maxOiNonReported;
                    break;
				case Mode.Producer:
					var minProducer = last.Min(x => (x.ProducerLong - x.ProducerShort) / x.OiTotal);
                    var maxProducer = last.Max(x => (x.ProducerLong - x.ProducerShort) / x.OiTotal);

                    minPercent = minProducer;
                    maxPercent = maxProducer;
                    break;
				case Mode.SwapDealer:
					var minSwapDealer = last.Min(x => (x.SwapDealerLong - x.SwapDealerShort) / x.OiTotal);
                    var maxSwapDealer = last.Max(x => (x.SwapDealerLong - x.SwapDealerShort) / x.OiTotal);

                    minPercent = minSwapDealer;
                    maxPercent = maxSwapDealer;
                    break;
				case Mode.Managed:
					var minManaged = last.Min(x => (x.ManagedLong - x.ManagedShort) / x.OiTotal);
                    var maxManaged = last.Max(x => (x.ManagedLong - x.ManagedShort) / x.OiTotal);

                    minPercent = minManaged;
                    maxPercent = maxManaged;
                    break;
				case Mode.Assert:
					var minAssert = last.Min(x => (x.AssertLong - x.AssertShort) / x.OiTotal);
                    var maxAssert = last.Max(x => (x.AssertLong - x.AssertShort) / x.OiTotal);

                    minPercent = minAssert;
                    maxPercent = maxAssert;
                    break;
				case Mode.Dealer:
					var minDealer = last.Min(x => (x.DealerLong - x.DealerShort) / x.OiTotal);
                    var maxDealer = last.Max(x => (x.DealerLong - x.DealerShort) / x.OiTotal);

                    minPercent = minDealer;
                    maxPercent = maxDealer;
                    break;
				case Mode.Leveraged:
					var minLeveraged = last.Min(x => (x.LeveragedLong - x.LeveragedShort) / x.OiTotal);
                    var maxLeveraged = last.Max(x => (x.LeveragedLong - x.LeveragedShort) / x.OiTotal);

                    minPercent = minLeveraged;
                    maxPercent = maxLeveraged;
                    break;
				case Mode.Other:
					var minOther = last.Min(x => (x.OtherNonCommercialLong - x.OtherNonCommercialShort) / x.OiTotal);
                    var maxOther = last.Max(x => (x.OtherNonCommercialLong - x.OtherNonCommercialShort) / x.OiTotal);

                    minPercent = minOther;
                    maxPercent = maxOther;
                    break;
				default:
                    minPercent = 0;
                    maxPercent = 0;
                    break;
            }

            // Equal extremes would divide by zero, so -1 is returned instead.
            if (maxPercent == minPercent)
                return -1;

            // Both distances are taken as absolute values; with the ratio inside the range, 0
            // means the window low and 100 the window high.
            return Math.Abs(percent - minPercent) / Math.Abs(maxPercent - minPercent) * 100;
        }

		#endregion
	}
}
