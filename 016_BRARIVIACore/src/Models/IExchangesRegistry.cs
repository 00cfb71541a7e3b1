/*
 * Registry of exchanges with lookup by id or code, reload through Refresh, and persistence through
 * Save.
 */
namespace BRARIVIA.Core.Models;

using System.Collections.Generic;

public interface IExchangesRegistry
{
    IEnumerable<Exchange> Exchanges { get; }

    Exchange TryGetExchangeById(long id);

    Exchange TryGetExchangeByCode(string code);

    void Refresh();

    void Save(Exchange exchange);
}
