namespace BRARIVIA.Core.Models;

using System.Collections.Generic;

/// <summary>
///     Represents instruments registry.
/// </summary>
public interface IInstrumentsRegistry
{
    /// <summary>
    ///     Gets all instrument groups.
    /// </summary>
    IEnumerable<InstrumentGroup> InstrumentGroups { get; }

    /// <summary>
    ///     Get all instrument expiration groups.
    /// </summary>
    IEnumerable<InstrumentExpirationGroup> InstrumentExpirationGroups { get; }

    /// <summary>
    ///     Gets all instruments.
    /// </summary>
    IEnumerable<Instrument> Instruments { get; }

    /// <summary>
    ///     Gets all contracts.
    /// </summary>
    IEnumerable<Contract> Contracts { get; }

    /// <summary>
    ///     Gets all continuous contracts.
    /// </summary>
    IEnumerable<CurrentContract> CurrentContracts { get; }

    /// <summary>
    ///     Tries get instrument group by id.
    /// </summary>
    /// <param name="id">Instrument group id.</param>
    /// <returns><see cref="InstrumentGroup" />.</returns>
    InstrumentGroup TryGetInstrumentGroupById(long id);

    /// <summary>
    ///     Tries get instrument group by name.
    /// </summary>
    /// <param name="name">Instrument group name.</param>
    /// <returns><see cref="InstrumentGroup" />.</returns>
    InstrumentGroup TryGetInstrumentGroupByName(string name);

    /// <summary>
    ///     Tries get expiration group by id.
    /// </summary>
    /// <param name="id">Expiration group id.</param>
    /// <returns><see cref="InstrumentExpirationGroup" />.</returns>
    InstrumentExpirationGroup TryGetExpirationGroupById(long id);

    /// <summary>
    ///     Tries get expiration group by name.
    /// </summary>
    /// <param name="name">Expiration group name.</param>
    /// <returns><see cref="InstrumentExpirationGroup" />.</returns>
    InstrumentExpirationGroup TryGetExpirationGroupByName(string name);

    /// <summary>
    ///     Tries get instrument by id.
    /// </summary>
    /// <param name="id">Instrument id.</param>
    /// <returns><see cref="Instrument" />.</returns>
    Instrument TryGetInstrumentById(long id);

    /// <summary>
    ///     Tries get instrument by code and exchange name.
    /// </summary>
    /// <param name="code">Instrument code.</param>
    /// <param name="exchange">Exchange name.</param>
    /// <returns><see cref="Instrument" />.</returns>
    Instrument TryGetInstrumentByCode(string code, string exchange);

    /// <summary>
    ///     Tries get contract by id.
    /// </summary>
    /// <param name="id">Contract id.</param>
    /// <returns><see cref="Contract" />.</returns>
    Contract TryGetContractById(long id);

    /// <summary>
    ///     Tries get contract by code and exchange name.
    /// </summary>
    /// <param name="code">Contract code.</param>
    /// <param name="exchange">Exchange name.</param>
    /// <returns><see cref="Contract" />.</returns>
    Contract TryGetContractByCode(string code, string exchange);

    /// <summary>
    ///     Tries get continuous contract by <see cref="Contract.ContinuousContractId" />.
    /// </summary>
    /// <param name="continuousContractId">Continuous contract id.</param>
    /// <returns>Continuous contract.</returns>
    CurrentContract TryGetCurrentContract(long continuousContractId);

    /// <summary>
    ///     Refresh all instruments.
    /// </summary>
    void Refresh();

    /// <summary>
    ///     Save instrument group.
    /// </summary>
    /// <param name="group">An instrument group.</param>
    void Save(InstrumentGroup group);

    /// <summary>
    ///     Save expiration group.
    /// </summary>
    /// <param name="expiration">An expiration group.</param>
    void Save(InstrumentExpirationGroup expiration);

    /// <summary>
    ///     Save instrument with its contracts.
    /// </summary>
    /// <param name="instrument">An instrument.</param>
    void Save(Instrument instrument);

    /// <summary>
    ///     Save contract.
    /// </summary>
    /// <param name="contract">A contract.</param>
    void Save(Contract contract);

    /// <summary>
    ///     Save continuous contract.
    /// </summary>
    /// <param name="instrumentContract">A continuous contract.</param>
    void Save(CurrentContract instrumentContract);

    /// <summary>
    ///     Save instruments with their contracts.
    /// </summary>
    /// <param name="instruments">A set of instruments.</param>
    void Save(IEnumerable<Instrument> instruments);

    /// <summary>
    ///     Save contracts.
    /// </summary>
    /// <param name="contracts">A set of contracts.</param>
    void Save(IEnumerable<Contract> contracts);
}
