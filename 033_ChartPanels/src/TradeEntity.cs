/*
 * Wraps a required, non-null trade as an entity with a fixed entity type value and returns it
 * through GetTrade.
 */
using System;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Models;

internal readonly struct TradeEntity : IEntity
{
	private readonly MyTrade _execution;

	public TradeEntity(MyTrade execution)
	{
		if (execution == null)
			throw new ArgumentNullException(nameof(execution));

		_execution = execution;
	}

	#region Implementation of IEntity

	public EntityTypes EntityType => (EntityTypes)(-9);

	#endregion

	public MyTrade GetTrade()
	{
		return _execution;
	}
}
