/*
 * Holds the colors, the width and three visibility toggles of an indicator. The toggles are
 * ShowHighLow, ShowMedian and ShowYesterdayMedian, and each one starts out true. Each setter
 * writes its field and then calls CreateEvent to notify OnChange subscribers. The colors are kept
 * as System.Drawing fields and exposed as WPF colors. No GetPanel override is declared here, so
 * the panel comes from the base class.
 */
using System.Drawing;
using Media = System.Windows.Media;

namespace SyveFen.Indicators.IndicatorsParameters;

public class HighLowSettings : IndicatorSettings
{
		private int _width = 1;

		private bool _showHighLow = true;

		private bool _showMedian = true;

		private bool _showYesterdayMedian = true;

		public HighLowSettings()
		{
		}

		/// <summary>
		/// Opaque mid gray: alpha is 255 and red, green and blue are each 135.
		/// </summary>
		public Color color = Color.FromArgb(255, 135, 135, 135);

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Color), GroupName = nameof(Strings.Colors))]
		public Media.Color LineColor
		{
				get => color.To();
				set
				{
						color = value.To();
						CreateEvent();
				}
		}

		/// <summary>
		/// Stored color behind MedianColor; the property converts it with To() in both directions.
		/// </summary>
		public Color meduanaColor = Color.Lime;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.MedianColor), GroupName = nameof(Strings.Colors))]
		public Media.Color MedianColor
		{
				get => meduanaColor.To();
				set
				{
						meduanaColor = value.To();
						CreateEvent();
				}
		}

		public Color yesterdaymeduanaColor = Color.Blue;

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.YesterdayMedianColor), GroupName = nameof(Strings.Colors))]
		public Media.Color YesterdayMedianColor
		{
				get => yesterdaymeduanaColor.To();
				set
				{
						yesterdaymeduanaColor = value.To();
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Width), GroupName=nameof(Strings.Other))]
		public int Width
		{
				get => _width;
				set
				{
						// Clamped to 1 or more, so a width of 0 or below becomes 1.
						_width = Math.Max(value, 1);
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowHighLow), GroupName = nameof(Strings.Other))]
		public bool ShowHighLow
		{
				get => _showHighLow;
				set
				{
						_showHighLow = value;
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowMedian), GroupName = nameof(Strings.Other))]
		public bool ShowMedian
		{
				get => _showMedian;
				set
				{
						_showMedian = value;
						CreateEvent();
				}
		}

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowYesterdaysMedian), GroupName = nameof(Strings.Other))]
		public bool ShowYesterdayMedian
		{
				get => _showYesterdayMedian;
				set
				{
						_showYesterdayMedian = value;
						CreateEvent();
				}
		}

		public override string ToString()
		{
				return nameof(HighLowSettings);
		}

}
