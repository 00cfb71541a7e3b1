/*
 * Converts a SecureString to a plain string for binding and back again.
 */
using System;
using System.Security;
using System.Windows.Data;
using Utils.Common;

namespace ChartPanels
{
    internal sealed class SecureStringConverter : IValueConverter
    {
        /// <summary>
        /// Any value that is not a SecureString, including null, converts to null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SecureString secureString = value as SecureString;
            if ((object)secureString != null)
            {
                return secureString.ToSimpleString();
            }
            return null;
        }

        /// <summary>
        /// A null, empty or non-string value gives null rather than an empty SecureString.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = value as string;
            if ((object)text != null && !text.IsNullOrEmpty())
            {
                return text.ToSecureString();
            }
            return null;
        }
    }
}
