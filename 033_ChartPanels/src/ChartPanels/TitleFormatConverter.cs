/*
 * Builds a window title from bound values, first dropping any that are unset.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using BRARIVIA.Localization;

namespace ChartPanels
{
	public sealed class TitleFormatConverter : IMultiValueConverter
	{
		public object Convert(object[] d, Type t, object a, CultureInfo culture)
		{
			d = d.Where(d => !Equals(d, DependencyProperty.UnsetValue)).ToArray();

			string productTitleFormat = (string)a;
			// Fewer than three values are comma-joined; three or four fill the parameter's format
			// string.
			if (d.Length < 3)
			{
				return string.Join(", ", d);
			}

			if (d.Length < 5)
			{
				return string.Format(productTitleFormat, d);
			}

			// With five or more values, d[0] chooses the extended format and d[3] picks close over
			// last. Close and tick are null when absent, so true, symbol, period, false, last
			// formats last with null tick.
			bool extended = (d[0] as bool?) ?? false;
			object symbol = d[1];
			object period = d[2];
			bool showingPrice = (d[3] as bool?) ?? false;
			object last = d[4];
			object close = d.Length > 5 ? d[5] : null;
			object tick = d.Length > 6 ? d[6] : null;

			return extended
				? string.Format(Strings.DXFeedMainWIndowTItleFormat, symbol, period, showingPrice ? close : last, tick)
				: (object)string.Format(productTitleFormat, symbol, period, showingPrice ? close : last, tick);
		}

		public object[] ConvertBack(object d, Type[] t, object a, CultureInfo culture) => throw new NotImplementedException();
	}
}
