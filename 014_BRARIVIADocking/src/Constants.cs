namespace BRARIVIA.Docking
{
    /// <summary>
    /// Names the docking view models look their services up by.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The main window's dialog service (its first DialogServiceEx).
        /// </summary>
        public const string ServiceDialog = "primaryDialogService";

        /// <summary>
        /// A window's dialog service for its own custom dialogs and message boxes.
        /// </summary>
        public const string CustomDialogService = "customDialogService";

        /// <summary>
        /// A window's dialog service for the workspace editor.
        /// </summary>
        public const string WorkspaceEditorDialogService = "workspaceEditorDialogService";
    }
}
