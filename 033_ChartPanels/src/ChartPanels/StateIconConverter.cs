/*
 * Value converter that maps an IconState to one of three settable geometries for one-way bindings,
 * and falls back to a default icon for values of other types. The default icon is set through
 * methods rather than a property, so it can only be set from code.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ChartPanels
{
    internal sealed class StateIconConverter : IValueConverter
    {
        private Geometry? primaryIcon;
        private Geometry? secondaryIcon;
        private Geometry? tertiaryIcon;
        private Geometry? defaultIcon;

        public Geometry? PrimaryIcon
        {
            get => primaryIcon;
            set => primaryIcon = value;
        }

        public Geometry? SecondaryIcon
        {
            get => secondaryIcon;
            set => secondaryIcon = value;
        }

        public Geometry? TertiaryIcon
        {
            get => tertiaryIcon;
            set => tertiaryIcon = value;
        }

        public Geometry? GetDefaultIcon()
        {
            return defaultIcon;
        }

        public void SetDefaultIcon(Geometry? icon)
        {
            defaultIcon = icon;
        }

        public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IconState state)
            {
                // Buy gives PrimaryIcon, Sell gives SecondaryIcon and Off gives TertiaryIcon; any
                // other IconState value throws instead of falling back to the default icon.
                return state switch
                {
                    IconState.Buy => PrimaryIcon, 
                    IconState.Sell => SecondaryIcon, 
                    IconState.Off => TertiaryIcon, 
                    _ => throw new ArgumentOutOfRangeException(), 
                };
            }
            // Any value that is not an IconState, null included, gets the default icon.
            return GetDefaultIcon();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always throws, so the converter fits only one-way bindings.
            throw new NotSupportedException();
        }
    }
}
