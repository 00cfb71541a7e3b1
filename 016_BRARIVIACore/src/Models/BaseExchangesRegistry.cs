/*
 * Holds exchanges indexed both by id and by code, filled through Add by subclasses that implement
 * Refresh and Save. Exchanges hides deleted entries, while lookups by id or code still return
 * them.
 */
using Utils.Common.Collections;

namespace BRARIVIA.Core.Models;

public abstract class BaseExchangesRegistry : IExchangesRegistry
{

	private readonly MultiKeyStorage<long, string, Exchange> m_exchanges = new(false);
	protected BaseExchangesRegistry()
	{
	}

	public IEnumerable<Exchange> Exchanges => m_exchanges.Values.Where(static e => !e.IsDeleted);

	public Exchange TryGetExchangeById(long id)
		=> m_exchanges.TryGetValue1(id);

	public Exchange TryGetExchangeByCode(string code)
		=> code == null ? throw new ArgumentNullException(nameof(code)) : m_exchanges.TryGetValue2(code);

	protected void Add(Exchange exchange) => m_exchanges.Add(exchange.Id, exchange.Code, exchange);


	public abstract void Refresh();
	public abstract void Save(Exchange exchange);
}
