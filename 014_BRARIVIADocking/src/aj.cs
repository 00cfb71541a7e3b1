/// <summary>
/// The hider of the docking's hidden strings, with only its called signature: it gives the number
/// as text.
/// </summary>
internal static class aj
{
    public static string rk(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
