/*
 * Keyed Exchange lookup that can also resolve an exchange from two strings.
 */
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

internal interface IExchangeCatalog : IKeyedLookup<string, Exchange>, IItemCollection<Exchange>, IDataFeedBase, ILoggerSource
{
	Exchange ResolveExchange(string p0, string p1);
}
