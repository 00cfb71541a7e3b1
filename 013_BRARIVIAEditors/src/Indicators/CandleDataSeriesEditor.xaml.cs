/*
 * User control that keeps a CandleDataSeries in a Series dependency property, so the XAML markup
 * can bind to and edit it.
 */
using System.Windows;
using System.Windows.Controls;
using OBVENO.Indicators;

namespace BRARIVIA.Editors.Indicators;
/// <summary>
/// Interaction logic for CandleDataSeriesEditor.xaml
/// </summary>
public partial class CandleDataSeriesEditor : UserControl
{
    public CandleDataSeriesEditor()
    {
        InitializeComponent();
    }

    public CandleDataSeries Series
    {
        get => (CandleDataSeries)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }
    /// <summary>
    /// Because of BindsTwoWayByDefault, a binding on Series pushes changes back to its source
    /// without an explicit Mode; the default is null.
    /// </summary>
    public static readonly DependencyProperty SeriesProperty =
        DependencyProperty.Register(nameof(Series),
            typeof(CandleDataSeries), typeof(CandleDataSeriesEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
}
