namespace BRARIVIA.Docking.Providers
{
	/// <summary>
	/// Where a panel is shown when it opens.
	/// </summary>
	public enum MainWindowRegions
	{
		FloatWindows,
		MainFrame,

		/// <summary>
		/// The main window's frame, as <see cref="MainFrame"/>.
		/// </summary>
		Main = MainFrame,

		/// <summary>
		/// The workspace's root: the panel opens where the workspace places it, with no target.
		/// </summary>
		Root
	}
}
