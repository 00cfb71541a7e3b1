/*
 * Translates (code, market) pairs using a regex for dated contracts plus root and whole-code
 * mappings loaded from a file and from defaults. Split computes the translated pair and records it
 * in a forward cache and a reverse cache. Combine can only reverse pairs that Split has already
 * produced, so Split must run before Combine can map a pair back. LoadMappings should run before
 * the first Split, because cached results are not recomputed when the mappings change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using OBVENO.DataFeedsCore;
using Ecng.Common;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Crypto;

internal abstract class SymbolMapperBase : Utils.Common.Logging.BaseLoggerSource, IPathResolver
{
	private readonly Regex _regex;

	protected abstract string LookupAlias(string value);

	protected abstract string GetSecondCharacter(string value);

	/// <summary>
	/// The key is the entry kind plus the source code. The value is the target code and market; the
	/// market is empty when the mapping line had three fields.
	/// </summary>
	private readonly Dictionary<(SecType secType, string code), (string, string)> _mappings = new Dictionary<(SecType, string), (string, string)>();

	private readonly Dictionary<string, (string code, string market)> _splitCache = new Dictionary<string, (string, string)>();

	/// <summary>
	/// Maps each Split result back to the input pair that produced it. It also makes sure no two
	/// inputs split to the same result.
	/// </summary>
	private readonly Dictionary<string, (string code, string market)> _combineCache = new Dictionary<string, (string, string)>();

	protected SymbolMapperBase(Regex regex)
	{
		if (regex == null)
		{
			throw new ArgumentNullException((EmbeddedTextResolver.GetString(-1261791642)));
		}
		base.LoggerName = (EmbeddedTextResolver.GetString(-1261792574));
		_regex = regex;
	}

	/// <summary>
	/// The file is parsed first, and for each key the first entry is kept, so file entries win over
	/// the defaults. The merged table is then written back, which creates the file if it did not
	/// exist.
	/// </summary>
	public void LoadMappings(string filePath, string defaultMappings)
	{
		if (filePath == null)
		{
			throw new ArgumentNullException((EmbeddedTextResolver.GetString(-1261791637)));
		}
		if (defaultMappings == null)
		{
			throw new ArgumentNullException((EmbeddedTextResolver.GetString(-1261791632)));
		}
		if (File.Exists(filePath))
		{
			string fileText = File.ReadAllText(filePath);
			ParseMappings(fileText, logDuplicates: true);
		}
		ParseMappings(defaultMappings, logDuplicates: false);
		File.WriteAllLines(filePath, _mappings.Select<KeyValuePair<(SecType, string), (string, string)>, string>((KeyValuePair<(SecType, string), (string, string)> pair) => $"{pair.Key.Item1}{EmbeddedTextResolver.GetString(-1261791714)}{pair.Key.Item2}{EmbeddedTextResolver.GetString(-1261791714)}{pair.Value.Item1}{EmbeddedTextResolver.GetString(-1261791714)}{pair.Value.Item2}"));
	}

	private void ParseMappings(string text, bool logDuplicates)
	{
		// The writer in LoadMappings joins fields with this same separator token, so a written
		// file parses back correctly.
		IEnumerable<string[]> lines = text.SplitByComma(Environment.NewLine, false).Select((string line) => line.SplitByComma((EmbeddedTextResolver.GetString(-1261791714)), false));
		foreach (string[] parts in lines)
		{
			if (parts.Length != 3 && parts.Length != 4)
			{
				if (parts.Length != 0)
				{
					((ILoggerSource)this).LogWarn((EmbeddedTextResolver.GetString(-1261791675)), ((IEnumerable)parts).Join((EmbeddedTextResolver.GetString(-1261791714))));
				}
				continue;
			}
			string secTypeName = parts[0];
			if (secTypeName != (EmbeddedTextResolver.GetString(-1261791837)) && secTypeName != (EmbeddedTextResolver.GetString(-1261791818)))
			{
				((ILoggerSource)this).LogWarn((EmbeddedTextResolver.GetString(-1261791675)), ((IEnumerable)parts).Join((EmbeddedTextResolver.GetString(-1261791714))));
				continue;
			}
			string code = parts[2];
			// Three-field lines get an empty market; Split later replaces it with the caller's
			// market.
			string market = ((parts.Length == 4) ? parts[3] : string.Empty);
			(SecType, string) item = (secTypeName.ToEnum<SecType>(), parts[1]);
			if (_mappings.TryGetValue(item, out (string, string) value))
			{
				if (logDuplicates)
				{
					((ILoggerSource)this).LogError((EmbeddedTextResolver.GetString(-1261791814)), item, value, code, market);
				}
			}
			else
			{
				_mappings.Add(item, (code, market));
			}
		}
	}

	public (string code, string market) Split(string code, string market)
	{
		string key = $"{code}{EmbeddedTextResolver.GetString(-1261792388)}{market}";
		if (_splitCache.TryGetValue(key, out (string, string) value))
		{
			return value;
		}
		Match match = _regex.Match(code);
		(string, string) result;
		if (match.Success)
		{
			string root = match.Groups[1].Value;
			string month = LookupAlias(match.Groups[2].Value);
			string year = GetSecondCharacter(match.Groups[3].Value);
			// A root without a Continuous mapping keeps its own name and the caller's market. For
			// example, in IdentitySymbolMapper, groups "AB", "Z" and "24" with no mapping give
			// "ABZ24".
			if (!_mappings.TryGetValue((SecType.Continuous, root), out (string, string) rootMapping))
			{
				rootMapping = (root, market);
			}
			result = ($"{rootMapping.Item1}{month}{year}", rootMapping.Item2);
		}
		else if (!_mappings.TryGetValue((SecType.Stocks, code), out (string, string) stockMapping))
		{
			result = (code, market);
		}
		else
		{
			result = stockMapping;
		}
		if (result.Item2.IsEmptyOrWhiteSpace())
		{
			result.Item2 = market;
		}
		string combinedKey = $"{result.Item1}{EmbeddedTextResolver.GetString(-1261792388)}{result.Item2}";
		// A hit here means a different input already split to this same result, because a repeat
		// of the same input returns from _splitCache earlier. The throw leaves both caches
		// unchanged, so that input fails again on every later call.
		if (_combineCache.TryGetValue(combinedKey, out (string, string) existing))
		{
			throw new InvalidOperationException($"{EmbeddedTextResolver.GetString(-1261791760)}{code}{EmbeddedTextResolver.GetString(-1261792630)}{combinedKey}{EmbeddedTextResolver.GetString(-1261791798)}{existing}{EmbeddedTextResolver.GetString(-1261791791)}");
		}
		_splitCache.Add(key, result);
		_combineCache.Add(combinedKey, (code, market));
		return result;
	}

	/// <summary>
	/// A pair that Split never produced is returned unchanged.
	/// </summary>
	public (string code, string market) Combine(string code, string market)
	{
		string key = code + EmbeddedTextResolver.GetString(-1261792388) + market;
		if (_combineCache.TryGetValue(key, out (string, string) value))
		{
			return value;
		}
		return (code: code, market: market);
	}
}
