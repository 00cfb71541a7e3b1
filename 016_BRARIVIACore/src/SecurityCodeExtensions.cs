namespace BRARIVIA.Core;

public static class SecurityCodeExtensions
{
	/// <summary>
	/// The futures month letters, January to December.
	/// </summary>
	private const string MonthCodes = "FGHJKMNQUVXZ";

	/// <summary>
	/// Splits a futures code into its base, month letter and year digits: "ESZ4" gives ("ES", "Z",
	/// "4"), "SiH25" gives ("Si", "H", "25"). A code that does not end in a month letter and digits
	/// gives the whole code and two empty parts.
	/// </summary>
	public static (string baseCode, string monthCode, string year) ToSecurityCodeInfo(this string code)
	{
		if (string.IsNullOrEmpty(code))
			return (code, string.Empty, string.Empty);

		var yearStart = code.Length;
		while (yearStart > 0 && char.IsDigit(code[yearStart - 1]))
			yearStart--;

		if (yearStart == code.Length || yearStart < 2 || MonthCodes.IndexOf(code[yearStart - 1]) < 0)
			return (code, string.Empty, string.Empty);

		return (code[..(yearStart - 1)], code[yearStart - 1].ToString(), code[yearStart..]);
	}

	/// <summary>
	/// The month (1 to 12) that a futures month letter stands for: "F" is 1, "Z" is 12.
	/// </summary>
	public static int ToMonth(this string monthCode)
	{
		var index = string.IsNullOrEmpty(monthCode) ? -1 : MonthCodes.IndexOf(monthCode[0]);
		if (index < 0)
			throw new ArgumentOutOfRangeException(nameof(monthCode), monthCode, null);

		return index + 1;
	}
}
