#pragma warning disable CS1591
// ReSharper disable ForCanBeConvertedToForeach
// ReSharper disable InconsistentNaming
// ReSharper disable InvertIf
// ReSharper disable RedundantTypeArgumentsOfMethod

using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using OBVENO.Indicators;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;

namespace ChartPanels
{
    /// <summary>
    ///     GridColumnsView
    /// </summary>
    [Guid("D5A3364E-D0C1-4732-818B-8BC43A8ED182")]
    internal sealed partial class GridColumnsView
    {
        /// <summary>
        ///     GridColumnsView
        /// </summary>
        public GridColumnsView() => InitializeComponent();
    }
}
