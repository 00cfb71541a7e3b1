namespace BRARIVIA.Docking.Extensions
{
    /// <summary>
    /// Keys under which the views register their services.
    /// </summary>
    public static class BRARIVIAServiceKeysExtension
    {
        /// <summary>
        /// The dialog service of a docked layout panel.
        /// </summary>
        public const string Dockinglayoutpaneldocomunent = nameof(Dockinglayoutpaneldocomunent);
    }
}
