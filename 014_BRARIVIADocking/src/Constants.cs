namespace BRARIVIA.Docking
{
    /// <summary>
    /// Names the docking view models look their services up by.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The main window's dialog service (its first DialogServiceEx).
        /// </summary>
        public const string ServiceDialog = "primaryDialogService";
    }
}
