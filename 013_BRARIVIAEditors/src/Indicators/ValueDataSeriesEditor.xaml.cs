/*
 * User control whose Series dependency property is typed as object, so any series type can be
 * bound and edited by the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRARIVIA.Editors.Indicators;
/// <summary>
/// Interaction logic for ValueDataSeriesEditor.xaml
/// </summary>
public partial class ValueDataSeriesEditor : UserControl
{
    public ValueDataSeriesEditor()
    {
        InitializeComponent();
    }

    public object Series
    {
        get => GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }
    /// <summary>
    /// The getter does no cast; two-way binding is the default and the initial value is null.
    /// </summary>
    public static readonly DependencyProperty SeriesProperty =
        DependencyProperty.Register(nameof(Series),
            typeof(object), typeof(ValueDataSeriesEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
}
