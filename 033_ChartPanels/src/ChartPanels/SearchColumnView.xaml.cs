/*
 * A user control with a bindable TargetTitle dependency property. Each change to that property is
 * copied as text into the header of its TitleColumn element.
 */
namespace ChartPanels
{
    using System.Windows;
    using System.Windows.Controls;

    internal sealed partial class SearchColumnView : UserControl
    {
        public static readonly DependencyProperty TargetTitleProperty = DependencyProperty.Register(
            nameof(TargetTitle),
            typeof(string),
            typeof(SearchColumnView),
            new PropertyMetadata(null, OnTargetTitleChanged)
        );

        public SearchColumnView()
        {
            InitializeComponent();
        }

        private static void OnTargetTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var titleColumn = ((SearchColumnView) d).TitleColumn;
            var newValue = e.NewValue;
            // A null title clears the header. The callback runs only on changes, so the header
            // stays untouched until the first non-null value arrives.
            titleColumn.Header = newValue != null ? newValue.ToString() : null;
        }

        public string TargetTitle
        {
            get => (string) GetValue(TargetTitleProperty);
            set => SetValue(TargetTitleProperty, value);
        }
    }
}
