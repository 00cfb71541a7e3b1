namespace BRARIVIA.Constants.Docking.DXPopupMenu
{
    /// <summary>
    /// Ids of the commands in a window header's menu.
    /// </summary>
    public static class WindowHeaderItemIds
    {
        /// <summary>
        /// The command that keeps the window above the others.
        /// </summary>
        public const string IdAlwaysOnTop = nameof(IdAlwaysOnTop);
    }
}
