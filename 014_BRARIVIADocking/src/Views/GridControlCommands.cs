/*
 * Defines two routed UI commands for grid views, export to file and reset settings, each built
 * once with localized menu text and a keyboard shortcut.
 */
using System.Windows.Input;
using BRARIVIA.Localization;

namespace BRARIVIA.Docking.Views
{
    public static class GridControlCommands
    {
        /// <summary>
        /// Runs before the first read of either property, so both commands exist whenever XAML or
        /// handlers use them; Ctrl+S exports and Ctrl+R resets.
        /// </summary>
        static GridControlCommands()
        {
            ExportToFile = new RoutedUICommand(Strings.ExportToFileMenu,
                nameof(ExportToFile), typeof(GridControlCommands),
                new InputGestureCollection {new KeyGesture(Key.S, ModifierKeys.Control)});
            ResetSettings = new RoutedUICommand(Strings.ResetGridControl,
                nameof(ResetSettings), typeof(GridControlCommands),
                new InputGestureCollection {new KeyGesture(Key.R, ModifierKeys.Control)});
        }

        public static RoutedCommand ExportToFile { get; }
        public static RoutedCommand ResetSettings { get; }
    }
}
