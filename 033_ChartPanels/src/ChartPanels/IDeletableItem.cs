namespace ChartPanels
{
	/// <summary>
	/// Workspace tree item that can be deleted together with its children.
	/// </summary>
	internal interface IDeletableItem
	{
		void Delete();
	}
}
