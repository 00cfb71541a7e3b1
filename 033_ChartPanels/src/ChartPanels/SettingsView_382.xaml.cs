/*
 * Shows the value found at PropertyPath on its DataContext by binding ContentHost's content to
 * that path.
 */
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Data;
using BRARIVIA.Docking.ViewModels.Panels;
using Utils.Common.Ui.Interfaces;

namespace ChartPanels;

[Guid("0067F907-C468-49C9-BD60-007CB573329D")]
public sealed partial class SettingsView_382 : UserControl, IPropertySettingsView
{
    private string _propertyPath;

    public SettingsView_382()
    {
        this.InitializeComponent();
    }
    public string PropertyPath
    {
        get => _propertyPath;
        set
        {
            // An unchanged path returns early, so the binding is not rebuilt.
            if (_propertyPath == value)
                return;

            _propertyPath = value;
            // The old binding is cleared first, so that only the binding for the new path is set
            // on ContentHost.
            BindingOperations.ClearBinding(ContentHost, ContentControl.ContentProperty);
            ContentHost.SetBinding(ContentControl.ContentProperty, new Binding(value));
        }
    }
}
