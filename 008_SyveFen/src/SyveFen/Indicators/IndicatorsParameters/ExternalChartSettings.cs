/*
 * Holds the options of an indicator that is drawn over the price panel with custom drawing. Each
 * setter stores its value, clamping or substituting it where needed, and then calls CreateEvent so
 * that OnChange subscribers are told of the change. The colors are stored in System.Drawing fields
 * and exposed to the property grid as WPF colors. Area color and area transparency depend on each
 * other, and Period and the hidden ExternalPeriod keep _period and _externalPeriod in step.
 */
using BRARIVIA.Attributes;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SyveFen.Indicators.IndicatorsParameters;

[HelpLink("https://support.trading-docs.example/knowledge-bases/2/articles/347-external-chart")]
public class ExternalChartSettings : IndicatorSettings
{
		/// <summary>
		/// Returns a new panel on each call and does not read the chart argument.
		/// </summary>
		public override Indicators.other.Panel GetPanel(Chartingg.IChartCore chartBox)
		{
				return new Indicators.other.Panel {OverlayOnPrice = true, CustomDrawing=true};
		}

		private DashStyle _dashStyle;

		public bool showGrid = false;
		/// <summary>
		/// Static, so every instance shares one value; the AreaOpacility setter overwrites it, so
		/// it holds the last transparency set on any instance.
		/// </summary>
		public static int Rate = 9;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowGrid), GroupName = nameof(Strings.VisualSettings),
			Order = 10)]
		public bool ShowGrid
		{
				get => showGrid;
				set
				{
						showGrid = value;
						CreateEvent();
				}
		}

		public Color gridColor = Color.FromArgb(50, 128, 128, 128);

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.GridColor), GroupName = nameof(Strings.VisualSettings),
			Order = 20)]
		public System.Windows.Media.Color GridColor
		{
				get => gridColor.To();
				set
				{
						gridColor = value.To();
						CreateEvent();
				}
		}

		private Color _areaColor = Color.RoyalBlue;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.AreaColor), GroupName = nameof(Strings.VisualSettings),
			Order = 30)]
		public System.Windows.Media.Color AreaColor
		{
				get => _areaColor.To();
				set
				{
						// The picked color goes through the current transparency level, so its own
						// alpha is not kept; a later AreaOpacility change applies its level to
						// this stored color again.
						_areaColor = value.SetTransparencyLevel(_areaTransparency);
						CreateEvent();
				}
		}

		private int _areaTransparency = 9;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.AreaTransparency),
			GroupName = nameof(Strings.VisualSettings), Order = 40)]
		public int AreaOpacility
		{
				get => _areaTransparency;
				set
				{
						// Clamps to the range 0 to 10, so 15 becomes 10 and -3 becomes 0, before
						// the value feeds Rate and the area color.
						_areaTransparency = Math.Min(Math.Max(value, 0), 10);
						Rate = _areaTransparency;
						_areaColor = _areaColor.SetTransparencyLevel(_areaTransparency);
						CreateEvent();
				}
		}

		public System.Drawing.Color LineColor = Color.RoyalBlue;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.UpColor), GroupName = nameof(Strings.VisualSettings),
			Order = 50)]
		public System.Windows.Media.Color lineColor
		{
				get => LineColor.To();
				set
				{
						LineColor = value.To();
						CreateEvent();
				}
		}
		
		public System.Drawing.Color DownColor = Color.Red;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.DownColor), GroupName = nameof(Strings.VisualSettings),
			Order = 60)]
		public System.Windows.Media.Color lineColordown
		{
				get => DownColor.To();
				set
				{
						DownColor = value.To();
						CreateEvent();
				}
		}
		
		private bool _candleMode;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.CandleMode), GroupName = nameof(Strings.VisualSettings),
			Order = 15)]
		public bool CandleMode
		{
				get => _candleMode;
				set
				{
						_candleMode = value;
						CreateEvent();
				}
		}

		public int Width = 1;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Width), GroupName = nameof(Strings.VisualSettings),
			Order = 70)]
		public int width
		{
				get => Width;
				set
				{
						// Keeps the width at 1 or more, so 0 or a negative value becomes 1.
						Width = Math.Max(value, 1);
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.DashStyle), GroupName = nameof(Strings.VisualSettings),
			Order = 80)]
		public DashStyle Style
		{
				get => _dashStyle;
				set
				{
						// Custom is turned into Solid, so the stored style is always a predefined
						// pattern.
						if (value == DashStyle.Custom)
								value = DashStyle.Solid;

						_dashStyle = value;

						CreateEvent();
				}
		}

		private int _externalPeriod = 60;

		private MarketProfiliesPeriod _period = MarketProfiliesPeriod.Hourly;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ExternalPeriod),
			GroupName = nameof(Strings.ExternalPeriod), Description = nameof(Strings.Intervalinminutes), Order = 5)]
		public MarketProfiliesPeriod Period
		{
				get => _period;
				set
				{
						_period = value;
						// Copies the enum's numeric value, so ExternalPeriod reads back the same
						// setting.
						_externalPeriod = (int) value;
						CreateEvent();
				}
		}

		[Browsable(false)]
		[Obsolete]
		public int ExternalPeriod
		{
				get => _externalPeriod;
				set
				{
						// Uses a floor of 1, so 0 is stored as 1, and then casts the number back
						// to the enum; the cast accepts any int, so _period may hold a value with
						// no named member.
						_externalPeriod = Math.Max(value, 1);

						try
						{
								_period = (MarketProfiliesPeriod) _externalPeriod;
						}
						catch (Exception)
						{
						}
						CreateEvent();
				}
		}

		public override string ToString()
		{
				return nameof(ExternalChartSettings);
		}
}
