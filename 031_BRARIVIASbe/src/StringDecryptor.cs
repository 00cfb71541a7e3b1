using System.Globalization;

/// <summary>
/// One of the assembly's string hiders: the files ask it for their strings by number. Only its called signature
/// is here; it hands back the number as text and decodes nothing.
/// </summary>
internal static class StringDecryptor
{
	internal static string Decrypt(int id) => id.ToString(CultureInfo.InvariantCulture);
}
