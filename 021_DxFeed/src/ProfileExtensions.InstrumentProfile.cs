/*
 * Turns a dxFeed InstrumentProfile into a (code, exchange) pair chosen by its lower-cased type
 * name, and turns its expiration day count into a DateTime. Each type branch either returns
 * directly or, for isBitstamp profiles in three of the branches, falls through to a shared tail.
 * That tail trims the symbol and pairs it with the raw product value. Exchange mapping, filtering,
 * the regexes and the lookup tables come from the rest of this partial class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.dxfeed.ipf;
using Utils.Common;
using Utils.Common.Collections;

internal static partial class ProfileExtensions
{
	internal static IReadOnlyList<string> GetExchangeCodes() => _futuresExchanges;

	public static (string code, string exchange)? ToTradingSymbol(this InstrumentProfile s)
	{
		ArgumentNullException.ThrowIfNull(s);

		var type = s.GetTypeName().ToLowerInvariant();
		var symbol = s.GetSymbol();
		var exchangeInData = s.GetExchangeData();
		var product = s.GetOPOL();

		// Falls back to the product string itself when _productExchanges has no entry for it.
		var exchange = GetDxfExchange(product);
		var isBitstamp = product.CompareInvariant(StringLookup.GetString(1062879430));

		if (type == StringLookup.GetString(1062884091))
		{
			if (product.CompareInvariant(StringLookup.GetString(1062883376)))
			{
				if (s.GetMMY().IsNullOrWhiteSpace())
					return null;

				// For "ABCH5" the groups are root "ABC", month "H" and year digit "5". The result
				// puts the mapped year before the month letter.
				var match = _contractRegex.Match(symbol);

				if (!match.Success)
					return null;

				var root = match.Groups[1].Value;
				var month = match.Groups[2].Value.LastOrDefault();
				var year = ((IDictionary<string, string>)_vixExpiration).TryGetValue(match.Groups[3].Value);

				return ($"{root}{year}{month}", exchange);
			}

			if (!isBitstamp)
			{
				// Filter rejects anything not split into exactly three parts, so index 1 below is
				// present.
				var expData = exchangeInData.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

				if (!s.Filter(expData))
					return null;

				var code = expData[1];
				var (root, month, year) = OBVENO.DataFeedsCore.Extensions.ToSecurityCodeInfo(code);

				// A root listed in _symbolsWithNewExchange gets that entry's replacement root and
				// its exchange instead of the mapped one.
				return _symbolsWithNewExchange.TryGetValue(root, out var replacement)
					? (replacement.Item1 + month + year, replacement.Item2)
					: (code, exchange);
			}
		}
		else if (type == StringLookup.GetString(1062884068))
		{
			if (!isBitstamp)
			{
				// Group 1 is the root only, so "ABCH2024" yields "ABC".
				var match = _contractRegexFull.Match(symbol);

				return match.Success
					? (match.Groups[1].Value, exchange)
					: null;
			}

			var trimmed = symbol[0] == '/' ? symbol[1..] : symbol;

			if (trimmed.EndsWith(StringLookup.GetString(1062884000)))
				trimmed = trimmed[..^3];

			// Pairs with the raw product rather than the mapped exchange.
			return ("X:" + trimmed, product);
		}
		else if (type == StringLookup.GetString(1062884054))
		{
			if (!isBitstamp)
			{
				if (symbol.Contains(StringLookup.GetString(1062883999)))
				{
					symbol = symbol.Replace(StringLookup.GetString(1062883999), string.Empty);
					exchange = StringLookup.GetString(1062879693);
				}

				return (symbol, exchange);
			}
		}
		else if (type == StringLookup.GetString(1062884034))
		{
			if (!isBitstamp)
				return null;
		}
		else if (type == StringLookup.GetString(1062884046) || type == StringLookup.GetString(1062884026))
		{
			return (symbol, exchange);
		}
		else
		{
			return null;
		}

		// Reached only by isBitstamp profiles of the first, third and fourth type branches. It
		// drops a leading '/', and drops three trailing characters when the looked-up suffix
		// matches.
		var strippedSymbol = symbol[0] == '/' ? symbol[1..] : symbol;

		if (strippedSymbol.EndsWith(StringLookup.GetString(1062884000)))
			strippedSymbol = strippedSymbol[..^3];

		return (strippedSymbol, product);
	}

	public static DateTime GetExpirationTime(this InstrumentProfile s)
	{
		if (s is null)
			throw new ArgumentNullException(nameof(s));

		// Days times 86,400,000 gives Unix milliseconds, e.g. 2 days → 172,800,000.
		var expirationDate = _millisecondsInDay * s.GetExpiration();
		var result = expirationDate.FromUnixTimestampMs();

		return result;
	}
}
