/*
 * Holds the constants, regexes and lookup tables that the other members of ProfileExtensions read;
 * all are readonly and built once at type initialization.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

internal static partial class ProfileExtensions
{
	/// <summary>
	/// Turns the day count from GetExpiration into Unix milliseconds.
	/// </summary>
	private static readonly long _millisecondsInDay = 86400000; // 1000 * 60 * 60 * 24

	/// <summary>
	/// Compared with the stamp file in the native folder. A later value here makes the next
	/// PrepareNativeDirectory write the bundled binaries again.
	/// </summary>
	private static readonly DateTime _cryptoTest = new(2022, 3, 16);
	
	/// <summary>
	/// One-digit year form, used for a single product in ToTradingSymbol; its month class holds the
	/// same letters as _futuresMonthCodes.
	/// </summary>
	private static readonly Regex _contractRegex = new(@"^([A-Z\./]+)([FGHJKMNQUVXZ])(\d)$", RegexOptions.Compiled);
	
	/// <summary>
	/// Four-digit year form; ToTradingSymbol returns only group 1.
	/// </summary>
	private static readonly Regex _contractRegexFull = new(@"^([A-Z\./]+)([FGHJKMNQUVXZ])(\d{4})$", RegexOptions.Compiled);

	/// <summary>
	/// Keyed by the year digit from _contractRegex group 3; the value goes between the root and the
	/// month letter.
	/// </summary>
	private static readonly Dictionary<string, string> _vixExpiration = new()
	{
		{ StringLookup.GetString(1062883685), StringLookup.GetString(1062883666) },
		{ StringLookup.GetString(1062883674), StringLookup.GetString(1062883651) },
		{ StringLookup.GetString(1062883659), StringLookup.GetString(1062883632) },
		{ StringLookup.GetString(1062883640), StringLookup.GetString(1062883617) },
		{ StringLookup.GetString(1062883625), StringLookup.GetString(1062883606) },
		{ StringLookup.GetString(1062883614), StringLookup.GetString(1062883591) },
		{ StringLookup.GetString(1062883599), StringLookup.GetString(1062883572) },
		{ StringLookup.GetString(1062883580), StringLookup.GetString(1062883557) },
		{ StringLookup.GetString(1062883565), StringLookup.GetString(1062883546) },
		{ StringLookup.GetString(1062883522), StringLookup.GetString(1062883531) },
		{ StringLookup.GetString(1062883507), StringLookup.GetString(1062881048) },
		{ StringLookup.GetString(1062883512), StringLookup.GetString(1062883489) }
	};

	private static readonly string[] _messagesToRemove =
	{
		StringLookup.GetString(1062883497),
		StringLookup.GetString(1062883476)
	};
	
	/// <summary>
	/// Maps product to exchange for GetDxfExchange; two products map to the same exchange.
	/// </summary>
	private static readonly Dictionary<string, string> _productExchanges = new()
	{
		{ StringLookup.GetString(1062883457), StringLookup.GetString(1062879417) },
		{ StringLookup.GetString(1062883468), StringLookup.GetString(1062883451) },
		{ StringLookup.GetString(1062883431), StringLookup.GetString(1062883410) },
		{ StringLookup.GetString(1062883417), StringLookup.GetString(1062883396) },
		{ StringLookup.GetString(1062883376), StringLookup.GetString(1062879437) },
		{ StringLookup.GetString(1062883391), StringLookup.GetString(1062880854) },
		{ StringLookup.GetString(1062883370), StringLookup.GetString(1062880835) },
		{ StringLookup.GetString(1062883345), StringLookup.GetString(1062880846) },
		{ StringLookup.GetString(1062883356), StringLookup.GetString(1062880835) }
	};

	/// <summary>
	/// Maps a root to a (replacement root, exchange) pair for ToTradingSymbol; the first two
	/// entries share an exchange.
	/// </summary>
	private static readonly Dictionary<string, Tuple<string, string>> _symbolsWithNewExchange = new()
	{
		{ StringLookup.GetString(1062883339), new(StringLookup.GetString(1062884336), StringLookup.GetString(1062884345)) },
		{ StringLookup.GetString(1062884325), new(StringLookup.GetString(1062884306), StringLookup.GetString(1062884345)) },
		{ StringLookup.GetString(1062884315), new(StringLookup.GetString(1062884288), StringLookup.GetString(1062884297)) },
		{ StringLookup.GetString(1062884280), new(StringLookup.GetString(1062884257), StringLookup.GetString(1062884270)) },
		{ StringLookup.GetString(1062884249), new(StringLookup.GetString(1062884230), StringLookup.GetString(1062884239)) },
		{ StringLookup.GetString(1062884222), new(StringLookup.GetString(1062884199), StringLookup.GetString(1062884204)) }
	};

	/// <summary>
	/// Exchanges eligible for a settlement code, also returned by GetExchangeCodes.
	/// </summary>
	private static readonly IReadOnlyList<string> _futuresExchanges = new List<string>
	{
		"NYBOT",
		"NYMEX",
		"COMEX",
		"SMART",
		"CME"
	};

	/// <summary>
	/// Calendar order, so index + 1 is the month number: 'H' → index 2 → month 3.
	/// </summary>
	private static readonly char[] _futuresMonthCodes = {'F', 'G', 'H', 'J', 'K', 'M', 'N', 'Q', 'U', 'V', 'X', 'Z'};

	/// <summary>
	/// Single entry, read by TryGetSpecialCode.
	/// </summary>
	private static readonly Dictionary<string, string> _exchanges = new()
	{
		{ StringLookup.GetString(1062884145), StringLookup.GetString(1062884156) }
	};
}
