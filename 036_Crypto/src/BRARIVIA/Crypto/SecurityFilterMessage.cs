/*
 * Wraps a non-null SecurityFilter in a StockSharp Message with the custom type value -1000. Clone
 * builds a new message around the same filter instance instead of copying the filter.
 */
using System;
using OBVENO.DataFeedsCore;
using StockSharp.Messages;

namespace BRARIVIA.Crypto;

internal sealed class SecurityFilterMessage : Message
{
	private readonly SecurityFilter _securityFilter;

	public SecurityFilterMessage(SecurityFilter securityFilter)
		: base((MessageTypes)(-1000))
	{
		if (securityFilter == null)
		{
			throw new ArgumentNullException((EmbeddedTextResolver.GetString(-1261790229)));
		}
		_securityFilter = securityFilter;
	}

	public SecurityFilter GetSecurityFilter()
	{
		return _securityFilter;
	}

	public override Message Clone()
	{
		return new SecurityFilterMessage(GetSecurityFilter());
	}
}
