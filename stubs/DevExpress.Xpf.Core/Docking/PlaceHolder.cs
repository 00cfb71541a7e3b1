// Stand-in for DevExpress.Xpf.Docking.PlaceHolder (DevExpress WPF): the place a layout item left in its group, kept
// for the item to come back to.
namespace DevExpress.Xpf.Docking
{
    public class PlaceHolder
    {
        public LayoutGroup Parent { get; set; }
    }
}
