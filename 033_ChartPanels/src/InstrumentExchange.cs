using OBVENO.DataFeedsCore;

/// <summary>
/// The exchange bound to a contract: the contract key (Code), the code of the exchange, and the
/// exchange itself, looked up by that code when the binding is loaded (InstrumentExchangeMap).
/// </summary>
internal sealed class InstrumentExchange
{
	public string Code { get; set; }

	public string ExchangeCode { get; set; }

	public Exchange Exchange { get; set; }
}
