namespace BRARIVIA.Docking
{
    /// <summary>
    /// Names under which the docking's dialogs find their views and commands. The views of this
    /// part are registered under their type names (<see cref="IoCModules.DockingViewModule"/>); the
    /// workspace editor and manager views are the program's, registered under these names.
    /// </summary>
    public static class DockingNames
    {
        public const string LayoutSettingsViewDocument = "LayoutsSettingsView";
        public const string BindedWorkspacesView = "WorkspacesListView";
        public const string ClosingPanelsView = "ClosingPanelsView";
        public const string InputTextView = "InputTextView";
        public const string MessageBoxView = "MessageBoxView";
        public const string ClosingWorkspace = "ClosingWorkspaceView";
        public const string WorkspaceEditorView = nameof(WorkspaceEditorView);
        public const string WorkspaceManagerView = nameof(WorkspaceManagerView);
        public const string CloseWorkspaceManagerCommand = nameof(CloseWorkspaceManagerCommand);
    }
}
