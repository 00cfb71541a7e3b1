/*
 * Exchanges known from the server, with a NewExchange event for additions and a Try-pattern lookup
 * by code.
 */
namespace BRARIVIA.Core.Server;

using System;
using System.Collections.Generic;
using Models;

public interface IExchangesProvider
{
    event Action<Exchange> NewExchange;

    IEnumerable<Exchange> Exchanges { get; }

    bool TryGetExchange(string code, out Exchange exchange);
}
