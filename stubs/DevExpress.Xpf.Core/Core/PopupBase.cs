// Stand-in for DevExpress.Xpf.Core.PopupBase (DevExpress WPF): the popup that the DevExpress controls open.
namespace DevExpress.Xpf.Core
{
    public class PopupBase : System.Windows.Controls.Primitives.Popup
    {
    }
}
