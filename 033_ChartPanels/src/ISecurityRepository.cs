/*
 * Security store keyed by string that can also return every security as one collection.
 */
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

internal interface ISecurityRepository : IKeyedLookup<string, Security>, IItemCollection<Security>, IDataFeedBase, ILoggerSource
{
	ICollection<Security> GetSecurities();
}
