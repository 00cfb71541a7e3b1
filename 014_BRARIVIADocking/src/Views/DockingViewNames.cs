/*
 * String names for the docking library's views and dialogs.
 */
using BRARIVIA.Attributes;

namespace BRARIVIA.Docking.Views
{
    /// <summary>
    /// Being const, each value is compiled into the code that uses it, so a change reaches other
    /// assemblies only after they are rebuilt.
    /// </summary>
    public static class DockingViewNames
    {
        /// <summary>
        /// nameof makes each value equal its constant's name; for example, WorkspacesListView holds
        /// "WorkspacesListView". Renaming a constant therefore changes its string too.
        /// </summary>
        public const string WorkspacesListView = nameof(WorkspacesListView);
        public const string LayoutsSettingsView = nameof(LayoutsSettingsView);
        public const string PanelSettingsView = nameof(PanelSettingsView);
        public const string DefaultPropertyGridView = nameof(DefaultPropertyGridView);

        public const string ClosingPanelsView = nameof(ClosingPanelsView);

        public const string InputTextView = nameof(InputTextView);

        public const string ParameterTemplatesListView = nameof(ParameterTemplatesListView);
        public const string MessageBoxView = nameof(MessageBoxView);

        public const string ClosingWorkspaceView = nameof(ClosingWorkspaceView);

		public const string PanelSettingsDialog = nameof(PanelSettingsDialog);
		public const string PanelDialog = nameof(PanelDialog);
		public const string WorkspaceEditor = nameof(WorkspaceEditor);
		public const string WorkspaceManager = nameof(WorkspaceManager);

		public const string Dialogs = nameof(Dialogs);
	}
}
