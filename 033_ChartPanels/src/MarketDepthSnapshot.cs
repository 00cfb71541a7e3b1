/*
 * Read-only entity holding a contract's market depth levels at one time. It reports itself as the
 * market depth snapshot entity type.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Core.Models;

sealed class MarketDepthSnapshot : IEntity
{
	readonly Contract _contract;
	readonly DateTime _time;
	readonly IReadOnlyCollection<MarketDepth> _depths;

	public MarketDepthSnapshot(Contract contract, DateTime time, IReadOnlyCollection<MarketDepth> depths)
	{
		// Contract and depths must be non-null. Time is not checked, so a default DateTime is
		// accepted. The collection reference is kept as given and returned unchanged by GetDepths.
		if (contract == null)
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805327412));
		if (depths == null)
			throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805327363));

		_contract = contract;
		_time = time;
		_depths = depths;
	}

	public EntityTypes EntityType => EntityTypes.MarketDepthSnapshot;

	public Contract Contract => _contract;

	public DateTime Time => _time;

	public IReadOnlyCollection<MarketDepth> GetDepths()
	{
		return _depths;
	}
}
