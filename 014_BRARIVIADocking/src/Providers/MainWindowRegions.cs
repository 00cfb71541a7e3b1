namespace BRARIVIA.Docking.Providers
{
	/// <summary>
	/// Where a panel is shown when it opens.
	/// </summary>
	public enum MainWindowRegions
	{
		FloatWindows,
		MainFrame
	}
}
