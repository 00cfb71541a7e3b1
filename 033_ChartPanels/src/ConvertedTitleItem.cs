/*
 * Wraps a value and titles it with the text a new TConverter produces for it under the current
 * culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

public sealed class ConvertedTitleItem<TValue, TConverter> : ValueViewModel<TValue> where TConverter : IValueConverter, new()
{
	public ConvertedTitleItem(TValue enumValue)
		: base(enumValue, false)
	{
		IValueConverter valueConverter = new TConverter();
		// A non-string result leaves Title null.
		string header = valueConverter.Convert(enumValue, typeof(string), null, CultureInfo.CurrentCulture) as string;
		base.Title = header;
	}
}
