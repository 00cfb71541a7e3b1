/*
 * Maps an average-price value type to a localized explanatory message, or to null when no note is
 * needed; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OBVENO.DataFeedsCore;

namespace ChartPanels;

internal sealed class PositionAveragePriceConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// A null input yields null before the cast, which would otherwise fail on a null unbox.
		if (value == null)
		{
			return null;
		}
		switch ((PositionAveragePriceValueTypes)value)
		{
		// These three kinds need no explanation, so the bound text is empty.
		case PositionAveragePriceValueTypes.Undefined:
		case PositionAveragePriceValueTypes.Server:
		case PositionAveragePriceValueTypes.CalculatedByTrades:
			return null;
		case PositionAveragePriceValueTypes.CalculatedByPartTrades:
			return BRARIVIA.Localization.Strings.AveragePriceCalculatedByPartTrades;
		case PositionAveragePriceValueTypes.CannotBeCalculatedByTrades:
			return BRARIVIA.Localization.Strings.AveragePriceCannotBeCalculatedByTrades;
		// Any value outside the listed members throws, so a new enum member needs its own case
		// here.
		default:
			throw new ArgumentOutOfRangeException(EmbeddedStringLoader.Lookup(1805328670), value, null);
		}
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		throw new NotSupportedException();
	}
}
