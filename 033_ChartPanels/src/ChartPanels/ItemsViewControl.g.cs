namespace ChartPanels
{
    /// <summary>
    ///     ItemsViewControl
    /// </summary>
    internal sealed partial class ItemsViewControl
    {
        /// <summary>
        ///     ItemsViewControl
        /// </summary>
        public ItemsViewControl() => InitializeComponent();
    }
}
