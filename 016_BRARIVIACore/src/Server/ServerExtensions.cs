/*
 * Extends collections of SupportedInstrumentType and SupportedMarketDataType entries so a whole
 * set can be asked about one item. A contract, instrument or instrument type counts as supported
 * when at least one entry accepts it, so an empty collection gives false. Each method checks its
 * arguments for null before it queries the entries.
 */
namespace BRARIVIA.Core.Server;

using System;
using System.Collections.Generic;
using System.Linq;

using BRARIVIA.Core.Models;

public static class ServerExtensions
{
	#region SupportedInstrumentType

	public static Boolean IsSupported(this IEnumerable<SupportedInstrumentType> types, Contract contract)
	{
		if (types is null) throw new ArgumentNullException(nameof(types));
		if (contract is null) throw new ArgumentNullException(nameof(contract));

		// Any stops at the first entry that accepts the contract. A null entry in the collection
		// throws NullReferenceException when the lambda reaches it.
		return types.Any(_ => _.IsSupported(contract));
	}

	public static Boolean IsSupported(this IEnumerable<SupportedInstrumentType> types, Instrument instrument)
	{
		if (types is null) throw new ArgumentNullException(nameof(types));
		if (instrument is null) throw new ArgumentNullException(nameof(instrument));

		return types.Any(_ => _.IsSupported(instrument));
	}

	/// <summary>
	/// IEnumerable is covariant, so a sequence of SupportedMarketDataType also fits the overloads
	/// above. Those overloads ignore MarketDataType; only these two overloads test the requested
	/// subscription flags.
	/// </summary>
	public static Boolean IsSupported(this IEnumerable<SupportedMarketDataType> types, Contract contract, SubscriptionTypes marketDataType)
	{
		if (types is null) throw new ArgumentNullException(nameof(types));
		if (contract is null) throw new ArgumentNullException(nameof(contract));

		return types.Any(_ => _.IsSupported(contract, marketDataType));
	}

	public static Boolean IsSupported(this IEnumerable<SupportedMarketDataType> types, Instrument instrument, SubscriptionTypes marketDataType)
	{
		if (types is null) throw new ArgumentNullException(nameof(types));
		if (instrument is null) throw new ArgumentNullException(nameof(instrument));

		return types.Any(_ => _.IsSupported(instrument, marketDataType));
	}

	/// <summary>
	/// Compares only InstrumentType. The exchange, instrument and contract code lists are not
	/// consulted, so an entry limited to certain codes still matches here.
	/// </summary>
	public static Boolean IsSupported(this IEnumerable<SupportedInstrumentType> types, InstrumentTypes instrumentType)
	{
		if (types is null) throw new ArgumentNullException(nameof(types));

		return types.Any(_ => _.InstrumentType == instrumentType);
	}

	#endregion
}
