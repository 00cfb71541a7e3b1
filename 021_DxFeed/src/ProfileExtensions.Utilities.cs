/*
 * Extracts bundled native libraries into a folder, makes that folder loadable, and derives
 * settlement codes and expiration-free roots from Security codes. PrepareNativeDirectory creates
 * the folder and lets TryUpdateNativeFiles write the binaries. It then registers the folder
 * through SetDllDirectory and PATH, so it has to run before any of those libraries is loaded. A
 * stamp file in the folder holds the _cryptoTest value of the last extraction and suppresses
 * rewrites while that value is current. ToSecurityCode and GetSymbolFromBitstamp both use
 * GetExpirationInformation to find the trailing digit run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;
using Utils.Common.Serialization;

internal static partial class ProfileExtensions
{
	[DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
	private static extern bool SetDllDirectory(string lpPathName);

	public static void PrepareNativeDirectory(this ILoggerSource _, string path)
	{
		LoggerHelper.LogInfo(_, "Native libraries path: {Path}", new object[] { path });

		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}

		TryUpdateNativeFiles(path);

		// A failure is only logged; PATH is still extended below.
		if (!SetDllDirectory(path))
			LoggerHelper.LogError(_, "Cannot set dll directory path due to win32 error. {Path}", new object[] { path });

		// Each call appends the folder again, and an unset PATH yields a value starting with ';'.
		var oldPath = Environment.GetEnvironmentVariable("PATH") ?? string.Empty;
		var newPath = oldPath + ';' + path;

		Environment.SetEnvironmentVariable("PATH", newPath);
	}

	private static void TryUpdateNativeFiles(string path)
	{
		var processedFile = Path.Combine(path, "ProcessedByBRARIVIA.txt");
		var lastProcessed = DateTime.MinValue;

		if (File.Exists(processedFile))
		{
			var content = File.ReadAllText(processedFile);
			lastProcessed = content.Deserialize<DateTime>(false);
		}

		// Cache natives only if provider was built later than last native changes
		if (_cryptoTest <= lastProcessed)
			return;

		// Bitness picks one of two four-file sets written under fixed names; the file after this
		// block is written for both.
		if (Environment.Is64BitProcess)
		{
			SaveBinary(path, StringLookup.GetString(1062884753), ResourceAccessor.GetResourceBytes02());
			SaveBinary(path, StringLookup.GetString(1062884741), ResourceAccessor.GetResourceBytes05());
			SaveBinary(path, StringLookup.GetString(1062884707), ResourceAccessor.GetResourceBytes07());
			SaveBinary(path, StringLookup.GetString(1062884698), ResourceAccessor.GetResourceBytes09());
		}
		else
		{
			SaveBinary(path, StringLookup.GetString(1062884685), ResourceAccessor.GetResourceBytes01());
			SaveBinary(path, StringLookup.GetString(1062884642), ResourceAccessor.GetResourceBytes04());
			SaveBinary(path, StringLookup.GetString(1062884629), ResourceAccessor.GetResourceBytes06());
			SaveBinary(path, StringLookup.GetString(1062884617), ResourceAccessor.GetResourceBytes08());
		}

		SaveBinary(path, StringLookup.GetString(1062884605), ResourceAccessor.GetResourceBytes10());

		// Written after all binaries, so a write that throws leaves the old stamp in place and the
		// next start extracts again.
		File.WriteAllText(processedFile, _cryptoTest.Serialize(false));
	}

	private static void SaveBinary(string path, string fileName, byte[] bin)
		=> File.WriteAllBytes(Path.Combine(path, fileName), bin);

	public static char? GetSettlementCode(this Security security, ICollection<string> codes)
	{
		if (security.Type != SecType.Future)
			return null;

		// Checks run in order and the first one that matches decides; codes ending in any of these
		// looked-up suffixes get no code.
		if (security.Code.EndsWith(StringLookup.GetString(1062884571))
			|| security.Code.EndsWith(StringLookup.GetString(1062883999))
			|| security.Code.EndsWith(StringLookup.GetString(1062884551))
			|| security.Code.EndsWith(StringLookup.GetString(1062884531)))
		{
			return null;
		}

		// Same looked-up value as the isBitstamp check in ToTradingSymbol.
		if (security.Exchange == StringLookup.GetString(1062879430))
			return null;

		if (codes.Contains("power_energy"))
			return null;

		if (!_futuresExchanges.Contains(security.Exchange))
			return null;

		// Checked before "us_stock", so a set holding both gives 'Q'.
		if (codes.Contains("ftfx") || codes.Contains("ftfxs"))
			return 'Q';

		if (codes.Contains("us_stock"))
			return 'K';

		return null;
	}

	public static string ToSecurityCode(this Security s)
	{
		if (s.Type is not (SecType.Option or SecType.FutureOption))
			throw new ArgumentOutOfRangeException(nameof(s.Type), s.Type, @"Type of security for expiration can be Option or FutureOption");

		if (s.Exchange == StringLookup.GetString(1062879430))
			return GetSymbolFromBitstamp(s);

		var code = s.Code;
		
		if (code.Length < 3)
			return code;
		
		// For "ABCH24" the scan stops at 'H', giving symbolLength 3 (the index of that letter) and
		// 2 digits.
		var (symbolLength, expDigits) = GetExpirationInformation(code);

		if (expDigits == 0)
			return code;

		var cMonth = code[symbolLength];
		var month = Array.IndexOf(_futuresMonthCodes, cMonth);
		
		// So "ABCH24" becomes "ABC".
		if (expDigits < 3 && month != -1)
			return code[..symbolLength];

		// With three or more digits the letter is kept unless it names the expiration month or the
		// month after. For "ABCH2450" expiring in March the result is "ABC"; expiring in June it
		// is "ABCH". AddMonths lets a December expiration match 'F'.
		var symbolEndIndex = symbolLength + 1;
		var convertedMonth = month + 1;

		if (month != -1)
		{
			var lastExpirationMonth = s.Expiration.Month;

			var contractMonthMatch = lastExpirationMonth == convertedMonth
				|| s.Expiration.AddMonths(1).Month == convertedMonth;

			if (contractMonthMatch)
				--symbolEndIndex;
		}

		return code[..symbolEndIndex];
	}

	/// <summary>
	/// Scans back over trailing digits and returns the index of the last non-digit (−1 if all are
	/// digits) and the digit count, e.g. "AB12" → (1, 2).
	/// </summary>
	private static (int symbolLength, int expirationDigitsCount) GetExpirationInformation(string symbol)
	{
		var digitIndex = symbol.Length - 1;

		for (; digitIndex >= 0; digitIndex--)
		{
			if (!char.IsDigit(symbol[digitIndex]))
				break;
		}

		var expirationDigitsCount = symbol.Length - digitIndex - 1;

		return (digitIndex, expirationDigitsCount);
	}

	private static string GetSymbolFromBitstamp(Security s)
	{
		// Rules run in order and the first return wins. This one drops five characters, so
		// "abcdebtc" becomes "abc".
		if (s.Code.EndsWith("btc"))
			return s.Code[..^5];

		var symbol = s.Code;

		if (symbol.StartsWith("sol"))
			return "sol";
		
		if (symbol == "ape" || symbol == "grt")
			return symbol[..^1];
		
		if (symbol.EndsWith("ust") || symbol.EndsWith("usd"))
			symbol = symbol[..^2];
		
		if (symbol.EndsWith("usd"))
			return symbol[..^2];

		// Removes the "X:" prefix that ToTradingSymbol puts on one profile type.
		if (symbol.StartsWith("X:"))
			symbol = symbol[2..];

		var (digitIndex, expirationDigitsCount) = GetExpirationInformation(symbol);

		// Keyed on the trailing-digit count and the letter just before the digits. The length
		// check for four digits comes before the 'M' rules, so those rules apply only to codes of
		// 11 or more characters.
		if (expirationDigitsCount == 2 && symbol[digitIndex] == 'Y')
			return symbol[..^3];
		if (expirationDigitsCount == 3 && symbol[digitIndex] == 'Q')
			return symbol[..^4];
		if (expirationDigitsCount == 4 && symbol.Length < 11)
			return symbol[..^4];
		if (expirationDigitsCount == 4 && symbol[digitIndex - 1] == '1' && symbol[digitIndex] == 'M')
			return symbol[..^6];
		if (expirationDigitsCount == 4 && symbol[digitIndex] == 'M')
			return symbol[..^5];
		
		if (symbol.Contains("219857"))
			return symbol;

		// Drops the whole digit run; with no digits, ^0 keeps the full string.
		return symbol[..^expirationDigitsCount];
	}

	public static bool TryGetSpecialCode(string s, out string result) => _exchanges.TryGetValue(s, out result);
}
