/*
 * Converts between hot key text and HotKeyData in either binding direction with one shared
 * routine, so text parses into a key and a key prints back as text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using BRARIVIA.Docking.Behaviors.Keys;

namespace ChartPanels
{
	internal sealed class HotKeyConverter : IValueConverter
	{
		/// <summary>
		/// A HotKeyData gives its string, a string gives a parsed HotKeyData, null stays null, and
		/// any other value gives its ToString.
		/// </summary>
		private object ConvertValue(object value)
		{
			HotKeyData parsed;
			string hotKeyText;
			if (!(value is HotKeyData))
			{
				string text;
				if ((text = value as string) == null)
				{
					return (value == null) ? null : value.ToString();
				}
				hotKeyText = text;
			}
			else
			{
				return ((HotKeyData)value).ToString();
			}
			// Text that fails to parse yields an empty HotKeyData rather than null.
			return HotKeyData.TryParse(hotKeyText, out parsed) ? parsed : new HotKeyData();
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return this.ConvertValue(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return this.ConvertValue(value);
		}
	}
}
