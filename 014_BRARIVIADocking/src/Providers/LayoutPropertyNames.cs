using LocalizationResources = BRARIVIA.Rosetta.Repository.MAssemblyRepository;

namespace BRARIVIA.Docking.Providers
{
    /// <summary>
    /// Names of the properties of a layout item in a saved dock layout, as the workspace merge reads them.
    /// </summary>
    internal static class PropertyNames
    {
        /// <summary>
        /// The item collection of the dock manager, which holds the main frame's items.
        /// </summary>
        public const string MainFrame = "Items";

        public const string Type = LocalizationResources.TYPE;

        /// <summary>
        /// The name of the item's parent.
        /// </summary>
        public const string Ref = LocalizationResources.OWNER_NAME;

        /// <summary>
        /// The item's own object name.
        /// </summary>
        public const string Number = LocalizationResources.NAME;
    }

    /// <summary>
    /// Values of those properties that the workspace merge compares with or writes.
    /// </summary>
    internal static class PropertyValues
    {
        /// <summary>
        /// The type of a layout group, where the walk up from a panel stops (as the workspace's clone of a layout
        /// stops at it).
        /// </summary>
        public const string DevExpressXtraLayout = "XtraGroup";

        /// <summary>
        /// The prefix of a panel's object name, followed by its id (the workspace editor takes items whose name holds
        /// it for panels).
        /// </summary>
        public const string DevExpressXtraDockXtraPanel = "XtraPanel";
    }
}
