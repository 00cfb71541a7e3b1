/*
 * Turns a decimal into the text of its digit count from GetDecimalDigits, and any other value into
 * the word "default"; converting back is unsupported.
 */
using OBVENO.DataFeedsCore;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ChartPanels
{
	internal sealed class ContentFormatConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is decimal decimalValue)
				? "default"
				: $"{decimalValue.GetDecimalDigits()}";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
	}
}
