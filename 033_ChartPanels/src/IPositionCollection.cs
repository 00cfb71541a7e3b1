using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

/// <summary>
/// The positions as the local database keeps them (PositionRepository), looked up by account.
/// </summary>
internal interface IPositionCollection : IItemCollection<Position>, IDataFeedBase, ILoggerSource
{
	IReadOnlyCollection<Position> GetPositionsByAccount(string accountId);
}
