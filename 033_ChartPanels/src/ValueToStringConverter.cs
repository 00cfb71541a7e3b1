/*
 * A one-way WPF binding converter that formats values through the TypeDescriptor converter for the
 * type given at construction. A null value stays null, and converting back throws
 * NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

public class ValueToStringConverter : IValueConverter
{
  private readonly TypeConverter converter;

  public ValueToStringConverter(Type type) {
    converter = TypeDescriptor.GetConverter(type);
  }

  public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
  {
    return value == null ? null : converter.ConvertToString(value);
  }

  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
  {
    throw new NotSupportedException();
  }
}
