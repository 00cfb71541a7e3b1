/*
 * Maps a WorkspaceProblems value to Visible when any problem is set and to Collapsed otherwise,
 * including for null or other types. ConvertBack throws, so it suits only one-way bindings.
 */
namespace ChartPanels
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using BRARIVIA.Docking.Providers;

    internal sealed partial class WorkspaceProblemsToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is WorkspaceProblems workspaceProblems && workspaceProblems != WorkspaceProblems.None
                       ? Visibility.Visible
                       : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
