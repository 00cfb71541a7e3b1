namespace BRARIVIA.Localization;

using System.Globalization;

/// <summary>
/// The string hider the Phemex connector asks for its texts by number. Only its called signature
/// is here: it hands back the number as text and decodes nothing.
/// </summary>
public static class Locale
{
    public static string d(int id) => id.ToString(CultureInfo.InvariantCulture);
}
