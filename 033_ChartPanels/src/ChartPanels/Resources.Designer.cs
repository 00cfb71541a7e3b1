namespace ChartPanels
{
    using DevExpress.Xpf.Core;

    [System.Runtime.InteropServices.Guid("95B56C21-B597-40FB-A3B4-4AAEAC08F74F")]
    public sealed partial class SimpleView : System.Windows.Controls.UserControl
    {
        public SimpleView()
        {
            this.InitializeComponent();
        }
    }

    [System.Runtime.InteropServices.Guid("EAACD20B-F9B3-4FB4-A8CE-B44220469EBA")]
    internal sealed partial class GridColumnsView4 : System.Windows.Controls.UserControl
    {
        public GridColumnsView4()
        {
            this.InitializeComponent();
        }
    }

    internal sealed class ThemeNameConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value is string name && name == ApplicationThemeHelper.ApplicationThemeName;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
