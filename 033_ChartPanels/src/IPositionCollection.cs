using System.Collections.Generic;
using OBVENO.DataFeedsCore;

/// <summary>
/// The stored positions, looked up by account.
/// </summary>
internal interface IPositionCollection : IItemCollection<Position>
{
	IReadOnlyCollection<Position> GetPositionsByAccount(string accountId);
}
