/*
 * Splits a code of the form symbol@exchange into its two parts, which the getters return
 * unchanged.
 */
#nullable enable

using System;

internal sealed class SymbolSpec
{
	#region Public properties

	public string GetSymbol()
	{
		return symbol;
	}

	public string GetExchange()
	{
		return exchange;
	}

	#endregion

	#region Constructors

	public SymbolSpec(string code)
	{
		if (code == null)
		{
			throw new ArgumentNullException(nameof(code));
		}

		string[] parts = code.Split('@', StringSplitOptions.None);
		// Exactly one '@' is allowed: "ES@CME" gives ES and CME, "ES" or "A@B@C" throw, and an
		// empty side such as "@CME" passes.
		if (parts.Length != 2)
		{
			throw new ArgumentOutOfRangeException(nameof(code));
		}

		this.symbol = parts[0];
		this.exchange = parts[1];
	}

	#endregion

	#region Private members

	private readonly string symbol;
	private readonly string exchange;

	#endregion
}
