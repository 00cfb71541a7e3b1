#pragma warning disable CS1591
// ReSharper disable InconsistentNaming

using System.Windows.Controls;

namespace ChartPanels
{
    /// <summary>
    ///     AuxiliaryPanelView
    /// </summary>
    internal sealed partial class AuxiliaryPanelView
    {
        /// <summary>
        ///     AuxiliaryPanelView
        /// </summary>
        public AuxiliaryPanelView() => InitializeComponent();
    }
}
