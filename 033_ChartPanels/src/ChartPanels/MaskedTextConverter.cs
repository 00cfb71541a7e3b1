/*
 * One-way converter that masks secrets. A SecureString or string becomes a value built by
 * GetRandomString from its length alone, so the text itself never reaches the target. Any other
 * input, null included, gives an empty string, and converting back throws.
 */
namespace ChartPanels;

using System;
using System.Globalization;
using System.Security;
using System.Windows.Data;
using Utils.Common;

internal sealed class MaskedTextConverter : IValueConverter
{
	public object Convert(
		object value,
		Type targetType,
		object parameter,
		CultureInfo culture)
	{
		SecureString secureString = default;
		string text = default;

		if ((secureString = value as SecureString) is not null)
		{
			return secureString.Length.GetRandomString();
		}

		if ((text = value as string) is not null)
		{
			return text.Length.GetRandomString();
		}

		return string.Empty;
	}

	public object ConvertBack(
		object value,
		Type targetType,
		object parameter,
		CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
