/*
 * User control that holds a RangeDataSeries in a Series dependency property, so its XAML markup
 * can edit that series through bindings.
 */
using System.Windows;
using System.Windows.Controls;
using OBVENO.Indicators;

namespace BRARIVIA.Editors.Indicators;
/// <summary>
/// Interaction logic for BandDataSeriesEditor.xaml
/// </summary>
public partial class BandDataSeriesEditor : UserControl
{
    public BandDataSeriesEditor()
    {
        InitializeComponent();
    }

    public RangeDataSeries Series
    {
        get => (RangeDataSeries)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }
    /// <summary>
    /// BindsTwoWayByDefault makes a binding on Series write back to its source without an explicit
    /// Mode; the default is null.
    /// </summary>
    public static readonly DependencyProperty SeriesProperty =
        DependencyProperty.Register(nameof(Series),
            typeof(RangeDataSeries), typeof(BandDataSeriesEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
}
