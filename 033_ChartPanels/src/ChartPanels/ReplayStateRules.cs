namespace ChartPanels
{
	using BRARIVIA.Platform.ViewModels.ReplayPlayer;

	/// <summary>
	/// What the replay player's states mean to the views that follow it.
	/// </summary>
	internal static class ReplayStateRules
	{
		public static bool IsStopped(ReplayPlayerStates state) => state == ReplayPlayerStates.Stopped;
	}
}
