using System.Globalization;

namespace BRARIVIA.Whitebit;

/// <summary>
/// The part's string hider (<c>ResourceStrings.GetString(number)</c>): only its called signature, giving back the
/// number as text. The texts it hides are not decoded here.
/// </summary>
internal static class ResourceStrings
{
    public static string GetString(int number) => number.ToString(CultureInfo.InvariantCulture);
}
