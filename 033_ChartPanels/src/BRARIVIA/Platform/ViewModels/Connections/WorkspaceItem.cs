namespace BRARIVIA.Platform.ViewModels.Connections
{
	using DevExpress.Mvvm;
	using BRARIVIA.Docking.Providers;

	/// <summary>
	/// One entry of the sign-in window's workspace list: a stored workspace by name, or one of the
	/// two fixed entries ("don't load", "load latest"). The problems found by the workspace check
	/// arrive later on the dispatcher, so they notify.
	/// </summary>
	internal sealed class WorkspaceItem : ViewModelBase
	{
		public string Name { get; set; }

		public string Title { get; set; }

		public bool LoadLastWorkspace { get; set; }

		public WorkspaceProblems Problems { get => GetProperty(() => Problems); set => SetProperty(() => Problems, value); }

		public bool HasError { get => GetProperty(() => HasError); set => SetProperty(() => HasError, value); }
	}
}
