/*
 * Holds color, width and volume-filter options for an indicator that uses a default panel. Each
 * property wraps a field, converts between WPF and System.Drawing colors where needed, and calls
 * CreateEvent after every write so that OnChange subscribers see the change.
 */
using BRARIVIA.Attributes;
using System.Drawing;
using Media = System.Windows.Media;

namespace SyveFen.Indicators.IndicatorsParameters;

[HelpLink("https://support.trading-docs.example/knowledge-bases/2/articles/3113-hranges")]
public class HRangesSettings : IndicatorSettings
{
		private decimal _volumeFilter;
		
		/// <summary>
		/// Stored swing and volume colors; the Media.Color properties below read and write these
		/// fields through To().
		/// </summary>
		public Color SwingUp = Color.Green;
		public Color SwingDn = Color.Red;
		public Color NeutColor = Color.Gray;
		public Color VolColor = Color.LightBlue;
		
		private bool _flag;

		private TimeSpan _time = new TimeSpan(0, 0, 0);


		private int _width = 2;


		public HRangesSettings()
		{
		}

		/// <summary>
		/// Returns a Panel with default settings and does not read the chart argument.
		/// </summary>
		public override Indicators.other.Panel GetPanel(Chartingg.IChartCore chartBox)
		{
				return new Indicators.other.Panel();
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.BreakUpColor), GroupName = nameof(Strings.Colors))]
		public Media.Color SwingUpColor
		{
				get => SwingUp.To();
				set
				{
						SwingUp = value.To();
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxVolColor), GroupName = nameof(Strings.Colors))]
		public Media.Color VolumeColor
		{
				get => VolColor.To();
				set
				{
						VolColor = value.To();
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.BreakDnColor), GroupName = nameof(Strings.Colors))]
		public Media.Color SwingDnColor
		{
				get => SwingDn.To();
				set
				{
						SwingDn = value.To();
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.FlatColor), GroupName = nameof(Strings.Colors))]
		public Media.Color NeutralColor
		{
				get => NeutColor.To();
				set
				{
						NeutColor = value.To();
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Width), GroupName = nameof(Strings.Other))]
		public int Width
		{
				get => _width;
				set
				{
						// Stored exactly as given, with no lower bound.
						_width = value;
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.VolumeFilter), GroupName = nameof(Strings.Other))]
		public decimal VolumeFilter
		{
				get => _volumeFilter;
				set
				{
						// Accepts any decimal, including zero and negative values.
						_volumeFilter = value;
						CreateEvent();
				}
		}

		public override string ToString()
		{
				return nameof(HRangesSettings);
		}
}
