/*
 * Server-side view of instrument groups, instruments and contracts. An event is raised as each new
 * one arrives. Lookups go by id, by code with exchange, by security id, or by ContractIdentifier.
 */
namespace BRARIVIA.Core.Server;

using System;
using System.Collections.Generic;
using Models;

public interface IInstrumentsProvider
{
    IEnumerable<InstrumentGroup> InstrumentGroups { get; }

    IEnumerable<Instrument> Instruments { get; }

    IEnumerable<Contract> Contracts { get; }

    event Action<InstrumentGroup> NewInstrumentGroup;

    event Action<Instrument> NewInstrument;

    event Action<Contract> NewContract;

    Instrument TryGetInstrumentById(long id);

    Instrument TryGetInstrumentByCode(string code, string exchange);

    Contract TryGetContractById(long id);

    Contract TryGetContractById(ContractIdentifier identifier);

    Contract TryGetContractBySecurityId(string securityId);

    Contract TryGetContractByCode(string code, string exchange);

    /// <summary>
    /// Unlike the registry's lookup, which returns a CurrentContract, this returns the Contract
    /// standing for a continuous contract id.
    /// </summary>
    Contract TryGetCurrentContract(long continuousContractId);

    Contract TryGetCurrentContract(ContractIdentifier identifier);
}
