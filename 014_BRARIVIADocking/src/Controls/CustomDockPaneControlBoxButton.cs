/*
 * Extends the docking library's pane control box button with one bool dependency property,
 * IsCustom, which defaults to true and adds no behaviour here.
 */
using DevExpress.Xpf.Docking.VisualElements;
using System.Windows;
using System.Windows.Controls;

namespace BRARIVIA.Docking.Controls
{
    /// <summary>
    /// Represents the dockpane control box button
    /// </summary>
    public class CustomDockPaneControlBoxButton : DockPaneControlBoxButton
    {
        /// <summary>
        /// Owned by this class, so it is distinct from any same-named property on other button
        /// types; an instance never set reports true.
        /// </summary>
        public static readonly DependencyProperty IsCustomProperty =
            DependencyProperty.Register("IsCustom", typeof(bool), typeof(CustomDockPaneControlBoxButton), new PropertyMetadata(true));

        public bool IsCustom
        {
            get { return (bool)GetValue(IsCustomProperty); }
            set { SetValue(IsCustomProperty, value); }
        }

    }
}
