/*
 * Exchange repository keyed by string, with lookup by an Exchange value and a check for whether a
 * key exists.
 */
using OBVENO.DataFeedsCore;

internal interface IExchangeLookup : IRepository<Exchange, string>
{
	Exchange FindExchange(Exchange p0);

	bool HasExchange(string p0);
}
