namespace BRARIVIA.Docking.Extensions
{
    public static class DependencyPropertyNameExtensions
    {
        /// <summary>
        /// The name a dependency property is registered under: its field's name without the
        /// "Property" ending.
        /// </summary>
        public static string RemoveAllCode(this string fieldName)
            => fieldName.EndsWith("Property", StringComparison.Ordinal) ? fieldName[..^"Property".Length] : fieldName;
    }
}
