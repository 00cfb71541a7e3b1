/*
 * Code-behind for a blank user control whose constructor only loads the content defined in its
 * XAML.
 */
namespace ChartPanels
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;

    [Guid("36D17897-7BA8-4893-AA98-58F7EE0ACC1B")]
    internal sealed partial class BlankView :
            UserControl
    {
        public BlankView()
        {
            this.InitializeComponent();
        }
    }
}
