/*
 * Holds the settings of an indicator that is kept off the price series. They cover SMA, high/low
 * and cumulative toggles, a volume range, the colors, the width and the SMA period. Every setter
 * stores its value, clamping numeric input where needed, and then calls CreateEvent to notify
 * OnChange subscribers. The constructor turns off spread-chart support. The colors are kept as
 * System.Drawing fields and exposed as WPF colors.
 */
using BRARIVIA.Attributes;
using System.Drawing;

namespace SyveFen.Indicators.IndicatorsParameters;

[HelpLink("https://support.trading-docs.example/knowledge-bases/2/articles/382-market-power")]
public class MarketPowerSettings : ShowLegendedSettings
{
		private decimal _volFrom;

		private decimal _volTo;

		private bool _showSma = true;

		private bool _showHighLow = true;

		private bool _showCumulative = true;

		public MarketPowerSettings()
		{
				// Inherited flag, set once at construction, so every instance starts with spread
				// charts unsupported.
				IsSupportedSpreadCharts = false;
		}

		public override Indicators.other.Panel GetPanel(Chartingg.IChartCore chartBox)
		{
				// With OverlayOnPrice false, the indicator is not overlaid on the price series.
				return new Indicators.other.Panel{OverlayOnPrice=false};
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowSMA), GroupName = nameof(Strings.Visualization))]
		public bool ShowSMA
		{
				get => _showSma;
				set
				{
						_showSma = value;
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowHighLow), GroupName = nameof(Strings.Visualization))]
		public bool ShowHighLow
		{
				get => _showHighLow;
				set
				{
						_showHighLow = value;
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowCumulative),
			GroupName = nameof(Strings.Visualization))]
		public bool ShowCumulative
		{
				get => _showCumulative;
				set
				{
						_showCumulative = value;
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.MinVolume), GroupName = nameof(Strings.VolumeFilter))]
		public decimal VolFrom
		{
				get => _volFrom;
				set
				{
						// A negative minimum becomes 0, so -5 is stored as 0. Nothing compares it
						// with VolTo, so a minimum above the maximum is kept.
						_volFrom = Math.Max(value, decimal.Zero);
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxVol), GroupName = nameof(Strings.VolumeFilter))]
		public decimal VolTo
		{
				get => _volTo;
				set
				{
						// Uses the same floor of 0 as VolFrom.
						_volTo = Math.Max(value, decimal.Zero);
						CreateEvent();
				}
		}

		public override string ToString()
		{
				return nameof(MarketPowerSettings);
		}

		public Color HighLow = Color.SkyBlue;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.HighLowColor), GroupName = nameof(Strings.Settings))]
		public System.Windows.Media.Color highLowColor
		{
				get => HighLow.To();
				set
				{
						HighLow = value.To();
						CreateEvent();
				}
		}

		public Color LineColor = Color.CornflowerBlue;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Settings))]
		public System.Windows.Media.Color lineColor
		{
				get => LineColor.To();
				set
				{
						LineColor = value.To();
						CreateEvent();
				}
		}

		public Color MALineColor = Color.Gray;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.SMAColor), GroupName = nameof(Strings.Settings))]
		public System.Windows.Media.Color MAlineColor
		{
				get => MALineColor.To();
				set
				{
						MALineColor = value.To();
						CreateEvent();
				}
		}

		public int Width = 2;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Width), GroupName = nameof(Strings.Settings))]
		public int width
		{
				get => Width;
				set
				{
						// Clamped to 1 or more, so 0 or a negative width becomes 1.
						Width = Math.Max(value, 1);
						CreateEvent();
				}
		}

		public int period = 14;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.SMAPeriod), GroupName = nameof(Strings.Settings))]
		public int Period
		{
				get => period;
				set
				{
						// The SMA period has a floor of 1, so 0 becomes 1.
						period = Math.Max(value, 1);
						CreateEvent();
				}
		}
}
