using System.Globalization;

/// <summary>The build's string hider: its texts are not in the files, so each number stands for its text.</summary>
internal static class EmbeddedStrings
{
    public static string GetString(int number) => number.ToString(CultureInfo.InvariantCulture);
}
