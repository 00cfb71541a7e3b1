/*
 * User control that keeps a LineSeries in a Series dependency property, so the XAML markup can
 * bind to and edit it.
 */
using System.Windows;
using System.Windows.Controls;
using OBVENO.Indicators;

namespace BRARIVIA.Editors.Indicators;
/// <summary>
/// Interaction logic for LineDataSeriesEditor.xaml
/// </summary>
public partial class LineDataSeriesEditor : UserControl
{
    public LineDataSeriesEditor()
    {
        InitializeComponent();
    }

    public LineSeries Series
    {
        get => (LineSeries)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }

    /// <summary>
    /// BindsTwoWayByDefault lets a binding on Series update its source without setting Mode; the
    /// default is null.
    /// </summary>
    public static readonly DependencyProperty SeriesProperty =
        DependencyProperty.Register(nameof(Series),
            typeof(LineSeries), typeof(LineDataSeriesEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
}
