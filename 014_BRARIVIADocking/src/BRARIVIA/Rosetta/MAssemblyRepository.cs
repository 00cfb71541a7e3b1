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
        /// The item's type.
        /// </summary>
        public const string TYPE = "TypeName";

        /// <summary>
        /// The name of the group that holds the item.
        /// </summary>
        public const string OWNER_NAME = "ParentName";
    }
}
