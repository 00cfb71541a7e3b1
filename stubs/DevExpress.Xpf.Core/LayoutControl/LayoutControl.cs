// Stand-in for DevExpress.Xpf.LayoutControl (DevExpress WPF layout control): groups stack their items, items hold one child.
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    public class LayoutGroup : StackPanel
    {
    }

    public class LayoutControl : LayoutGroup
    {
    }

    public class LayoutItem : ContentControl
    {
    }
}
