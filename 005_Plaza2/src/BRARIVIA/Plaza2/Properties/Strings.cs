using System.Globalization;

namespace BRARIVIA.Plaza2.Properties
{
    /// <summary>
    /// The part's string hider: only its called form. No text is decoded; each is given back as its number.
    /// </summary>
    internal static class Strings
    {
        internal static string gr(int id) => id.ToString(CultureInfo.InvariantCulture);
    }
}
