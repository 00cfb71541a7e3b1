// Stand-in for DevExpress.Xpf.Controls.Wizard (DevExpress WPF): a wizard whose items are its pages; it moves between
// them and raises Finish and Cancel.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Controls
{
    public class Wizard : ItemsControl
    {
        public static readonly DependencyProperty CurrentPageIndexProperty = DependencyProperty.Register(
            nameof(CurrentPageIndex), typeof(int), typeof(Wizard), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public event EventHandler Finish;
        public event EventHandler Cancel;

        public int CurrentPageIndex
        {
            get => (int)GetValue(CurrentPageIndexProperty);
            set => SetValue(CurrentPageIndexProperty, value);
        }

        public void GoNext()
        {
            if (CurrentPageIndex < Items.Count - 1)
                CurrentPageIndex++;
        }

        public void GoBack()
        {
            if (CurrentPageIndex > 0)
                CurrentPageIndex--;
        }

        public void DoFinish() => Finish?.Invoke(this, EventArgs.Empty);

        public void DoCancel() => Cancel?.Invoke(this, EventArgs.Empty);
    }
}
