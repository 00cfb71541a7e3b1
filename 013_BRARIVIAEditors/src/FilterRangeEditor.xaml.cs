/*
 * User control for range filters whose code-behind loads its XAML layout and exposes the edited
 * value's Type as a dependency property for the markup or host to bind.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;

namespace BRARIVIA.Editors
{
    public partial class FilterRangeEditor : UserControl
    {
        public FilterRangeEditor()
        {
            InitializeComponent();
        }

        public Type EditValueType
        {
            get => (Type)GetValue(EditValueTypeProperty);
            set => SetValue(EditValueTypeProperty, value);
        }
        /// <summary>
        /// Registered with a null default, unlike the numeric filter editor's decimal, so the type
        /// stays unset until supplied.
        /// </summary>
        public static readonly DependencyProperty EditValueTypeProperty =
            DependencyProperty.Register(nameof(EditValueType), typeof(Type), typeof(FilterRangeEditor), new PropertyMetadata(null));

        private void TrackBarEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
        }
    }
}
