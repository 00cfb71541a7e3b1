namespace BRARIVIA.Rosetta.Repository
{
    /// <summary>
    /// Names of the properties that a saved dock layout gives each of its items.
    /// </summary>
    public static class MAssemblyRepository
    {
        /// <summary>
        /// The item's name.
        /// </summary>
        public const string NAME = "Name";

        /// <summary>
        /// The item's type (the workspace's clone of a layout reads it under this name too).
        /// </summary>
        public const string TYPE = "ObjectType";

        /// <summary>
        /// The name of the group that holds the item (a panel's target name).
        /// </summary>
        public const string OWNER_NAME = "TargetName";
    }
}
