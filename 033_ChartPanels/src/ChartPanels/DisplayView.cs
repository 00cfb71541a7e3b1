/*
 * Code-behind for a UserControl whose constructor only loads its XAML-defined content.
 */
#pragma warning disable CS1591
// ReSharper disable RedundantVoidReturn

using System.Windows.Controls;

namespace ChartPanels
{
    internal sealed partial class DisplayView : UserControl
    {
        public DisplayView() => InitializeComponent();
    }
}
