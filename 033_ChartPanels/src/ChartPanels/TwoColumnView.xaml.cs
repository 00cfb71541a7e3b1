/*
 * Code-behind for a XAML view; its constructor only loads its markup.
 */
namespace ChartPanels
{
    public sealed partial class TwoColumnView
    {
        #region Constructors

        public TwoColumnView() => InitializeComponent();

        #endregion
    }
}
