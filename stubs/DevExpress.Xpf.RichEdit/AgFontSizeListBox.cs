// Stand-in for DevExpress.Xpf.RichEdit.UI's AgFontSizeListBox (DevExpress WPF rich edit): a list box of font sizes that
// raises ValueChanged when its selection changes.
using System;
using System.Windows.Controls;

namespace DevExpress.Xpf.RichEdit.UI
{
    public class AgFontSizeListBox : ListBox
    {
        public event EventHandler ValueChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
