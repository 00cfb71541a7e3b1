// Stand-in for DevExpress.Xpf.PropertyGrid.v22.1 (DevExpress WPF property grid): the XAML namespace that the parts' XAML uses.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/propertygrid", "DevExpress.Xpf.PropertyGrid")]
