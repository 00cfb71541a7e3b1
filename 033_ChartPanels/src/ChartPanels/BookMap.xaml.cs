/*
 * Code-behind for an empty user control whose constructor only loads the content defined in its
 * XAML.
 */
namespace ChartPanels
{
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;


    [Guid("59B6A939-594D-4FC8-9050-AE5239B04B4B")]
    public sealed partial class EmptyView :
            UserControl
    {
        public EmptyView()
        {
            InitializeComponent();
        }
    }
}
