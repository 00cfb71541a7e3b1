/*
 * Code-behind for a XAML view; its constructor only loads the markup.
 */
namespace ChartPanels
{
    public sealed partial class DialogHostView2
    {
        #region Constructors

        public DialogHostView2() => InitializeComponent();

        #endregion
    }
}
