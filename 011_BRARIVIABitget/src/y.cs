using System.Globalization;

namespace BRARIVIA.Bitget;

/// <summary>
/// The string hider the connector's files call (<c>y.eo(number)</c>): only its called signature, giving back the
/// number as text. The texts it hides are not decoded here.
/// </summary>
internal static class y
{
    public static string eo(int number) => number.ToString(CultureInfo.InvariantCulture);
}
