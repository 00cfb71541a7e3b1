/*
 * User control that shows a DevExpress property grid whose selected object follows a binding path
 * the caller sets through PropertyPath.
 */
using BRARIVIA.Docking.ViewModels.Panels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BRARIVIA.Docking.Views
{
    /// <summary>
    /// Interaction logic for PropertyGridView.xaml
    /// </summary>
    public partial class PropertyGridView : UserControl, IPropertySettingsView
    {
        private string _propertyPath;
        public PropertyGridView()
        {
            InitializeComponent();
        }

        public string PropertyPath
        {
            get { return _propertyPath; }
            set
            {
                // Setting the same path again does nothing. A new path replaces the old binding,
                // and because the Binding has no Source it resolves against the DataContext. For
                // example, "Settings" binds SelectedObject to DataContext.Settings.
                if (_propertyPath == value) return;
                _propertyPath = value;
                BindingOperations.ClearBinding(PropertyGrid, DevExpress.Xpf.PropertyGrid.PropertyGridControl.SelectedObjectProperty);
                PropertyGrid.SetBinding(DevExpress.Xpf.PropertyGrid.PropertyGridControl.SelectedObjectProperty, new Binding(value));
            }
        }
    }
}
