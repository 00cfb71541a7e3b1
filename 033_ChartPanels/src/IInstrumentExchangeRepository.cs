/*
 * Exchange repository keyed by string that adds a Connect step.
 */
using OBVENO.DataFeedsCore;

internal interface IInstrumentExchangeRepository : IRepository<InstrumentExchange, string>
{
	void Connect();
}
