/*
 * A regex-driven symbol mapper with a fixed table of twelve aliases. When the second regex group
 * has an entry in the table, that entry replaces it. The third group is cut down to its second
 * character. All splitting, caching and mapping-file work is done by SymbolMapperBase.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using OBVENO.DataFeedsCore;

namespace BRARIVIA.Crypto;

internal sealed class SymbolMapper : SymbolMapperBase
{
	/// <summary>
	/// Keys are matched exactly with the default ordinal, case-sensitive string comparer. A value
	/// without an entry passes through LookupAlias unchanged.
	/// </summary>
	private readonly Dictionary<string, string> _aliases = new Dictionary<string, string>
	{
		{
			(EmbeddedTextResolver.GetString(-1261791898)),
			(EmbeddedTextResolver.GetString(-1261791374))
		},
		{
			(EmbeddedTextResolver.GetString(-1261791892)),
			(EmbeddedTextResolver.GetString(-1261791422))
		},
		{
			(EmbeddedTextResolver.GetString(-1261791886)),
			(EmbeddedTextResolver.GetString(-1261791406))
		},
		{
			(EmbeddedTextResolver.GetString(-1261791880)),
			(EmbeddedTextResolver.GetString(-1261791582))
		},
		{
			(EmbeddedTextResolver.GetString(-1261791922)),
			(EmbeddedTextResolver.GetString(-1261791566))
		},
		{
			(EmbeddedTextResolver.GetString(-1261791916)),
			(EmbeddedTextResolver.GetString(-1261791614))
		},
		{
			(EmbeddedTextResolver.GetString(-1261791910)),
			(EmbeddedTextResolver.GetString(-1261791598))
		},
		{
			(EmbeddedTextResolver.GetString(-1261792096)),
			(EmbeddedTextResolver.GetString(-1261791518))
		},
		{
			(EmbeddedTextResolver.GetString(-1261792074)),
			(EmbeddedTextResolver.GetString(-1261791502))
		},
		{
			(EmbeddedTextResolver.GetString(-1261792068)),
			(EmbeddedTextResolver.GetString(-1261791551))
		},
		{
			(EmbeddedTextResolver.GetString(-1261792126)),
			(EmbeddedTextResolver.GetString(-1261791536))
		},
		{
			(EmbeddedTextResolver.GetString(-1261792120)),
			(EmbeddedTextResolver.GetString(-1261791697))
		}
	};

	/// <summary>
	/// The pattern is compiled once per instance. SymbolMapperBase.Split reads groups 1 to 3 from
	/// each match.
	/// </summary>
	public SymbolMapper()
		: base(new Regex((EmbeddedTextResolver.GetString(-1261792098)), RegexOptions.Compiled))
	{
	}

	protected override string LookupAlias(string value)
	{
		if (_aliases.TryGetValue(value, out var alias))
		{
			return alias;
		}
		return value;
	}

	/// <summary>
	/// A one-character value is kept as it is, and a longer value becomes just its second
	/// character, so "24" turns into "4".
	/// </summary>
	protected override string GetSecondCharacter(string value)
	{
		if (value.Length != 1)
		{
			return value[1].ToString();
		}
		return value;
	}
}
