// Stand-in for DevExpress.Xpf.RichEdit.UI's AgFontSizeListBox (DevExpress WPF rich edit): a list box of font sizes that
// raises ValueChanged when its selection changes; Value is the selected size.
using System;
using System.Linq;
using System.Windows.Controls;

namespace DevExpress.Xpf.RichEdit.UI
{
    public class AgFontSizeListBox : ListBox
    {
        private int value;

        public event EventHandler ValueChanged;

        public int Value
        {
            get => value;
            set
            {
                this.value = value;
                SelectedItem = Items.Cast<object>().FirstOrDefault(item => item?.ToString() == value.ToString());
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem != null && int.TryParse(SelectedItem.ToString(), out int size))
                value = size;
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
