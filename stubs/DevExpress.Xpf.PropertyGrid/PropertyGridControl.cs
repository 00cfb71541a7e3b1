// Stand-in for DevExpress.Xpf.PropertyGrid (DevExpress WPF property grid): the grid and the brush editor derive from
// the nearest WPF classes and keep what is set on them.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.PropertyGrid
{
    public class PropertyGridControl : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGridControl), new PropertyMetadata(null));

        public object SelectedObject
        {
            get => GetValue(SelectedObjectProperty);
            set => SetValue(SelectedObjectProperty, value);
        }
    }

    public class PopupBrushEdit : PopupBaseEdit
    {
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(
            nameof(Brush), typeof(Brush), typeof(PopupBrushEdit), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }
    }
}
