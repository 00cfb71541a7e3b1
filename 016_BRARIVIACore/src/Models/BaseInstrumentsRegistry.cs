/*
 * Base registry holding instrument groups, instruments, contracts, expiration groups and current
 * contracts, each in a store reachable by two keys; subclasses fill it through the Add overloads
 * and implement Refresh and Save. Instruments and contracts get a second key made of code, '@' and
 * exchange code, so one code on two exchanges stays two entries. Deleted instruments and contracts
 * are hidden from the enumerations but remain reachable by lookup.
 */
using Utils.Common.Collections;

namespace BRARIVIA.Core.Models;

public abstract class BaseInstrumentsRegistry : IInstrumentsRegistry
{
	private readonly MultiKeyStorage<long, string, InstrumentGroup> m_instrumentGroups = new(false);
	private readonly MultiKeyStorage<long, string, Instrument> m_instruments = new(false);
	private readonly MultiKeyStorage<long, string, Contract> m_contracts = new(true);
	private readonly MultiKeyStorage<long, string, InstrumentExpirationGroup> m_instrumentExpirationGroups = new(false);
	private readonly MultiKeyStorage<long, long, CurrentContract> m_currentContracts = new(false);

	protected void Add(InstrumentGroup group) => m_instrumentGroups.Add(group.Id, group.Name, group);

	/// <summary>
	/// The key uses the instrument's own exchange code, e.g. code ABC on exchange XYZ gives
	/// ABC@XYZ; TryGetInstrumentByCode rebuilds the same string from its arguments.
	/// </summary>
	protected void Add(Instrument instrument) =>
		m_instruments.Add(instrument.Id, instrument.Code + '@' + instrument.Exchange.ExchangeCode, instrument);

	/// <summary>
	/// Contracts take the exchange code from their instrument, so a contract is found under the
	/// same exchange as its instrument.
	/// </summary>
	protected void Add(Contract contract) =>
		m_contracts.Add(contract.Id, contract.Code + '@' + contract.Instrument.Exchange.ExchangeCode, contract);

	protected void Add(InstrumentExpirationGroup expiration) =>
		m_instrumentExpirationGroups.Add(expiration.Id, expiration.Name, expiration);

	/// <summary>
	/// The second key is the continuous contract id, which is what TryGetCurrentContract searches
	/// by.
	/// </summary>
	protected void Add(CurrentContract currentContract) =>
		m_currentContracts.Add(currentContract.Id, currentContract.ContinuousId, currentContract);

	public IEnumerable<InstrumentGroup> InstrumentGroups => m_instrumentGroups.Values;

	public IEnumerable<InstrumentExpirationGroup> InstrumentExpirationGroups => m_instrumentExpirationGroups.Values;

	/// <summary>
	/// Groups, expiration groups and current contracts are returned unfiltered; only instruments
	/// and contracts drop deleted entries.
	/// </summary>
	public IEnumerable<Instrument>
		Instruments =>
		m_instruments.Values.Where(static i => !Extensions.IsDeleted(i));

	public IEnumerable<Contract> Contracts => m_contracts.Values.Where(static c => !Extensions.IsDeleted(c));

	public IEnumerable<CurrentContract> CurrentContracts => m_currentContracts.Values;

	public InstrumentGroup TryGetInstrumentGroupById
		(long id)
		=> m_instrumentGroups.TryGetValue1(id);

	public InstrumentGroup TryGetInstrumentGroupByName
		(string name)
		=> name == null ? throw new ArgumentNullException(nameof(name)) : m_instrumentGroups.TryGetValue2(name);

	public InstrumentExpirationGroup TryGetExpirationGroupById
		(long id)
		=> m_instrumentExpirationGroups.TryGetValue1(id);

	public InstrumentExpirationGroup TryGetExpirationGroupByName(string name) =>
		name == null ? throw new ArgumentNullException(nameof(name)) : m_instrumentExpirationGroups.TryGetValue2(name);

	public Instrument TryGetInstrumentById(long id)
		=> m_instruments.TryGetValue1(id);

	public Instrument TryGetInstrumentByCode(string code, string exchange)
	{
		if (code == null)
		{
			throw new ArgumentNullException(nameof(code));
		}

		if (exchange == null)
		{
			throw new ArgumentNullException(nameof(exchange));
		}

		return m_instruments.TryGetValue2(code + '@' + exchange);
	}

	public Contract TryGetContractById(long id)
		=> m_contracts.TryGetValue1(id);

	/// <summary>
	/// Only code is checked for null; exchange goes into the key as given.
	/// </summary>
	public Contract TryGetContractByCode(string code, string exchange)
		=> code == null
			? throw new ArgumentNullException(nameof(code))
			: m_contracts.TryGetValue2(code + '@' + exchange);

	public CurrentContract TryGetCurrentContract(long continuousContractId) =>
		m_currentContracts.TryGetValue2(continuousContractId);


	public abstract void Refresh();
	public abstract void Save(InstrumentGroup group);
	public abstract void Save(Instrument instrument);
	public abstract void Save(Contract contract);
	public abstract void Save(CurrentContract instrumentContract);
	public abstract void Save(IEnumerable<Instrument> instruments);
	public abstract void Save(IEnumerable<Contract> contracts);
	public abstract void Save(InstrumentExpirationGroup expiration);
}
