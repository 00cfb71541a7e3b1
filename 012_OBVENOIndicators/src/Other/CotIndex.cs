/*
 * Plots a COT index in its own panel. For the chosen trader group it takes net positions (long
 * minus short) from the loaded report history and scales each report's net value between the
 * lowest and highest net values of the preceding Period weeks, giving 0 to 100. OnCalculate resets
 * state on bar 0, derives the ticker and asks _loader for history. The loader's OnHistoryLoaded
 * event runs TickerHistoryLoaded on a worker thread, which writes one value per report across the
 * bars that report covers. Later bars only carry the last value forward or break the line, until a
 * new session triggers a fresh load of the last week.
 */
namespace OBVENO.Indicators.Other
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	using System.Windows.Media;

	using OBVENO.Indicators;
	using OBVENO.Indicators.Drawing;
	using OBVENO.Indicators.Technical;

	using BRARIVIA.Attributes;
	using BRARIVIA.Attributes.Editors;
	using BRARIVIA.Rendering.Settings;

	using Utils.Common.Logging;

    using Color = System.Drawing.Color;
	using Strings = BRARIVIA.Localization.Strings;

    [Category("Commitments of Traders (COT)")]
	[DisplayName("COT Index")]
	[HelpLink("https://help.example/knowledge-bases/2/articles/46048-cot-index")]
	public class CotIndex : Indicator
	{
		#region Enums

		/// <summary>
		/// Trader groups; each one selects which long and short report fields CalcIndex subtracts.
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
			Other,
		}
		#endregion

		#region Fields
		/// <summary>
		/// Date of the last report written into the series; bars dated after it are carried forward
		/// only when ContinueValues is set.
		/// </summary>
		private DateTime _endDateTime;
		private readonly Loader _loader = new();
		private bool _isCorrectExchange;
		/// <summary>
		/// Last bar OnCalculate has handled, so each new last bar is processed once; set to -1 on a
		/// reset.
		/// </summary>
		private int _lastBar;
		private Mode _oiMode;
		private int _period;
		private string _ticker;
		private bool _continueValues = true;
		private string _endTime = "";
		
		private ValueDataSeries _renderSeries = new("COT index");

		#endregion

		#region Properties
		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Period), GroupName = nameof(Strings.Settings), Order = 100)]
		public int Period
		{
			get => _period;

			set
			{
				// Zero or negative values are ignored and the old period is kept, because the
				// lookback window is Period * 7 days.
				if (value <= 0)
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
			// Set after each load on the GUI thread, showing the last report date in long date
			// format.
			private set
			{
				_endTime = value;
				RaisePropertyChanged(nameof(EndTime));
			}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ContinueValues), Order = 120)]
		[PostValueMode(PostValueModes.Delayed, DelayMilliseconds = 1000)]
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

		#region Constructor

		/// <summary>
		/// Defaults to the Commercial group with a 52-week lookback, and draws dashed reference
		/// lines at 80 and 20.
		/// </summary>
		public CotIndex()
			: base(true)
		{
			Panel = "NewPanel";

			_loader.OnHistoryLoaded += TickerHistoryLoadedAsync;

			_oiMode = Mode.Commercial;
			_period = 52;

			_renderSeries.Color = Colors.Red;
			DataSeries[0] = _renderSeries;

			LineSeries.Add(new LineSeries("80%") { Value = 80, Color = Colors.Gray, LineDashStyle = LineDashStyle.Dash });
			LineSeries.Add(new LineSeries("20%") { Value = 20, Color = Colors.Gray, LineDashStyle = LineDashStyle.Dash });
		}
		#endregion

		#region Protected methods

		protected override void OnCalculate(int bar, decimal value)
		{
			// With no bars yet, the calculation is retried from bar 0 after 500 ms.
			if (CurrentBar <= 0)
			{
				Task.Delay(500).ContinueWith(_ => Calculate(0, 0));
				return;
			}

			if (bar == 0)
			{
				_lastBar = -1;
				_renderSeries.SetPointOfEndLine(1);

				if (InstrumentInfo != null)
				{
					_isCorrectExchange = CotIndicator.CheckExchange(InstrumentInfo);

					// Unsupported instruments get a centred warning on the last candle and no
					// values; _isCorrectExchange stays false, so later bars return early.
					if (!_isCorrectExchange)
					{
						AddText("NotSupported", "Current instrument is not supported!",
							true, CurrentBar - 1, GetCandle(CurrentBar - 1).High,
							Color.Black, Color.White, 10, DrawingText.TextAlign.Center);
						return;
					}
				}

				// Clearing happens before the null check, so a missing InstrumentInfo still
				// empties earlier output.
				DataSeries.ForEach(x => x.Clear());

				if (InstrumentInfo == null)
				{
					_isCorrectExchange = false;
					return;
				}

				_ticker = InstrumentInfo.Instrument;
				// A trailing letter-digit pair is cut off, so "ABCH5" becomes "ABC"; other tickers
				// are used unchanged.
				_ticker = Regex.IsMatch(_ticker, @"[A-Za-z]{1}\d{1}$") ? _ticker[..^2] : _ticker;

				// The request starts Period weeks before the first candle, so even the earliest
				// bars have a full lookback window.
				_loader.LoadHistoryAsync(_ticker, GetCandle(0).Time.AddDays(-Period * 7), GetCandle(CurrentBar - 1).LastTime);
				// Marking the current last bar as handled keeps bar 0's pass from being treated as
				// a new bar below.
				_lastBar = CurrentBar - 1;
			}

			if (!_isCorrectExchange)
				return;

			// Only a newly appended last bar goes further; older bars are filled by the loaded
			// history.
			if (bar != CurrentBar - 1 || bar == _lastBar)
				return;

			_lastBar = bar;

			var candle = GetCandle(bar);

			if (IsNewSession(bar))
			{
				// On a new session the last week's reports are requested instead of carrying a
				// value; the load callback fills this bar.
				_loader.LoadHistoryAsync(_ticker, candle.Time.Date.AddDays(-7), candle.LastTime);
				return;
			}

			// The previous bar's value is copied; otherwise the line ends here, so bars after the
			// last report stay blank.
			if (ContinueValues || candle.Time.Date <= _endDateTime)
				_renderSeries[bar] = _renderSeries[bar - 1];
			else
				_renderSeries.SetPointOfEndLine(bar);
		}

		/// <summary>
		/// Runs the series fill on the thread pool, then trims trailing bars and updates EndTime.
		/// </summary>
		private async void TickerHistoryLoadedAsync()
		{
			var endTime = await Task.Run(TickerHistoryLoaded);

			if (endTime == "")
				return;

			// Walks back from the newest bar, zeroing each bar dated after the last report and
			// ending the line before it, until a bar on or before that date is reached.
			if (!ContinueValues)
			{
				for (var bar = CurrentBar - 1; bar >= 0; bar--)
				{
					if (GetCandle(bar).Time.Date <= _endDateTime)
						break;

					_renderSeries.SetPointOfEndLine(bar - 1);
					_renderSeries[bar] = 0;
				}
			}

			// EndTime raises a property change, so it is set on the GUI thread.
			DoActionInGuiThread(() => EndTime = endTime);
		}
		#endregion
		#region Private methods

		private string TickerHistoryLoaded()
		{
			try
			{
				var endTime = "";

				var startTime = GetCandle(0).Time;

				// Reports from the chart start onward are queued oldest first, so each can be
				// paired with the next report's date.
				var history = new Queue<CmeFuturesView>(_loader
							.HistoryData.Where(x => x.ReportDate >= startTime)
							.OrderBy(x => x.ReportDate));

				// If every report predates the chart, the newest one is applied to all bars as a
				// flat line.
				if (!history.Any())
				{
					var report = _loader.HistoryData.OrderByDescending(x => x.ReportDate).FirstOrDefault();

					if (report != null)
					{
						var value = CalcIndex(report);
						for (var bar = 0; bar <= CurrentBar - 1; bar++)
						{
							if (value >= 0)
								_renderSeries[bar] = Math.Round(value, 2);
							else
								_renderSeries[bar] = _renderSeries[bar - 1];
							RaiseBarValueChanged(bar);
						}

						endTime = report.ReportDate.ToString("D");
					}
				}

				while (history.Any())
				{
					var report = history.Dequeue();
					// Reports without any history at least Period weeks older are skipped, so no
					// index is built from a short window.
					var loadExist = _loader.HistoryData.Any(x => x.ReportDate <= report.ReportDate.AddDays(-Period * 7));

					if (!loadExist)
						continue;

					// beginBar ends as the first bar dated on or after the report, or the last bar
					// if there is none.
					var beginBar = 0;
					for (var bar = 0; bar < CurrentBar; bar++)
					{
						var candleInfo = GetCandle(bar);
						beginBar = bar;
						if (candleInfo.Time.Date < report.ReportDate)
							continue;

						break;
					}

					// endBar is the first bar dated on or after the next report, or the last bar
					// for the final report; that shared bar is then rewritten by the next report.
					var endBar = CurrentBar - 1;
					if (history.Any())
					{
						var nextReport = history.Peek();
						for (var bar = beginBar; bar < CurrentBar; bar++)
						{
							var candleInfo = GetCandle(bar);
							if (candleInfo.Time.Date >= nextReport.ReportDate)
							{
								endBar = bar;
								break;
							}
						}
					}

					var index = CalcIndex(report);
					if (index < 0)
						continue;

					for (var bar = beginBar; bar <= endBar; bar++)
					{
						if (index >= 0)
							_renderSeries[bar] = Math.Round(index, 2);
						else
							_renderSeries[bar] = _renderSeries[bar - 1];
						RaiseBarValueChanged(bar);
					}

					// endTime and _endDateTime record the latest report whose values were actually
					// written.
					endTime = report.ReportDate.ToString("D");
					_endDateTime = report.ReportDate;
				}

				RedrawChart();
				return endTime;
			}
			catch (Exception exception)
			{
				// Errors after disposal return silently and others are logged; both return "", so
				// the callback leaves EndTime unchanged.
				if (IsDisposed)
					return "";

				this.LogError(nameof(TickerHistoryLoaded) + " error", exception);
			}

			return "";
		}

		/// <summary>
		/// Returns -1 when the window holds no reports or all net values in it are equal, and
		/// callers skip such reports.
		/// </summary>
		private decimal CalcIndex(CmeFuturesView report)
		{
			decimal currentValue;
			switch (_oiMode)
			{
				case Mode.Commercial:
					currentValue = report.OiCommercialLong - report.OiCommercialShort;
					break;
				case Mode.NonCommercial:
					currentValue = report.OiNonComercialLong - report.OiNonComercialShort;
					break;
				case Mode.NonReported:
					currentValue = report.OiNonReportedLong - report.OiNonReportedShort;
					break;
				case Mode.Producer:
					currentValue = report.ProducerLong - report.ProducerShort;
					break;
				case Mode.SwapDealer:
					currentValue = report.SwapDealerLong - report.SwapDealerShort;
					break;
				case Mode.Managed:
					currentValue = report.ManagedLong - report.ManagedShort;
					break;
				case Mode.Assert:
					currentValue = report.AssertLong - report.AssertShort;
					break;
				case Mode.Dealer:
					currentValue = report.DealerLong - report.DealerShort;
					break;
				case Mode.Leveraged:
					currentValue = report.LeveragedLong - report.LeveragedShort;
					break;
				case Mode.Other:
					currentValue = report.OtherNonCommercialLong - report.OtherNonCommercialShort;
					break;
				default:
					currentValue = 0;
					break;
			}

			// The window is the report itself plus every report up to Period * 7 days earlier;
			// Period 52 covers 364 days.
			var sources = _loader
								.HistoryData
								.Where(x => x.ReportDate >= report.ReportDate.AddDays(-Period * 7) && x.ReportDate <= report.ReportDate)
								.ToList();

			if (!sources.Any())
				return -1;

			decimal min;
			switch (_oiMode)
			{
				case Mode.Commercial:
					min = sources.Min(x => x.OiCommercialLong - x.OiCommercialShort);
					break;
				case Mode.NonCommercial:
					min = sources.Min(x => x.OiNonComercialLong - x.OiNonComercialShort);
					break;
				case Mode.NonReported:
					min = sources.Min(x => x.OiNonReportedLong - x.OiNonReportedShort);
					break;
				case Mode.Producer:
					min = sources.Min(x => x.ProducerLong - x.ProducerShort);
					break;
				case Mode.SwapDealer:
					min = sources.Min(x => x.SwapDealerLong - x.SwapDealerShort);
					break;
				case Mode.Managed:
					min = sources.Min(x => x.ManagedLong - x.ManagedShort);
					break;
				case Mode.Assert:
					min = sources.Min(x => x.AssertLong - x.AssertShort);
					break;
				case Mode.Dealer:
					min = sources.Min(x => x.DealerLong - x.DealerShort);
					break;
				case Mode.Leveraged:
					min = sources.Min(x => x.LeveragedLong - x.LeveragedShort);
					break;
				case Mode.Other:
					min = sources.Min(x => x.OtherNonCommercialLong - x.OtherNonCommercialShort);
					break;
				default:
					min = 0;
					break;
			}

			decimal max;
			switch (_oiMode)
			{
				case Mode.Commercial:
					max = sources.Max(x => x.OiCommercialLong - x.OiCommercialShort);
					break;
				case Mode.NonCommercial:
					max = sources.Max(x => x.OiNonComercialLong - x.OiNonComercialShort);
					break;
				case Mode.NonReported:
					max = sources.Max(x => x.OiNonReportedLong - x.OiNonReportedShort);
					break;
				case Mode.Producer:
					max = sources.Max(x => x.ProducerLong - x.ProducerShort);
					break;
				case Mode.SwapDealer:
					max = sources.Max(x => x.SwapDealerLong - x.SwapDealerShort);
					break;
				case Mode.Managed:
					max = sources.Max(x => x.ManagedLong - x.ManagedShort);
					break;
				case Mode.Assert:
					max = sources.Max(x => x.AssertLong - x.AssertShort);
					break;
				case Mode.Dealer:
					max = sources.Max(x => x.DealerLong - x.DealerShort);
					break;
				case Mode.Leveraged:
					max = sources.Max(x => x.LeveragedLong - x.LeveragedShort);
					break;
				case Mode.Other:
					max = sources.Max(x => x.OtherNonCommercialLong - x.OtherNonCommercialShort);
					break;
				default:
					max = 0;
					break;
			}

			// With min -100, max 300 and current 200: |200 - (-100)| / |300 - (-100)| * 100 = 300
			// / 400 * 100 = 75.
			return max == min ? -1 : Math.Abs(currentValue - min) / Math.Abs(max - min) * 100;
		}

		#endregion
	}
}
