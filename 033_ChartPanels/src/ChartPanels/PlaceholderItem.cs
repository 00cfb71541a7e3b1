namespace ChartPanels
{
	/// <summary>
	/// The first entry of the strategy picker: choosing it selects no strategy.
	/// </summary>
	internal sealed class PlaceholderItem : ListItemViewModelBase
	{
		public PlaceholderItem() : base(EditorMode.Default)
		{
		}
	}
}
