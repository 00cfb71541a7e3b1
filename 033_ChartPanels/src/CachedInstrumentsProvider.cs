/*
 * Wraps an inner IInstrumentsProvider and merges its instruments, contracts and groups with those
 * brought by started connectors that provide candles. Lookups answer from the connector caches
 * first and fall back to the inner provider. ConnectorOnNewContract fills those caches and raises
 * NewInstrumentGroup, NewInstrument and NewContract, and events from the inner provider are
 * forwarded through the same events. Once ResetCache has run, each contract reaching NewContract
 * goes to AddSecurity, which wraps it in an InstrumentFeed kept in resolvedContracts for
 * GetSecurity and GetAllSecurities. Favorite contracts are read lazily from the settings group and
 * saved by SetFavoriteContracts, which notifies subscribers.
 */
using OBVENO.DataFeedsCore;
using DevExpress.Xpf.Grid.Native;
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using BRARIVIA.Core.Server;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Properties;
using BRARIVIA.Platform.Settings.Instruments;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Settings;

sealed class CachedInstrumentsProvider : ISecurityProvider, IInstrumentsProvider
{
    /// <summary>
    /// Matched against Contract.Name when no instrument settings exist yet; a name's position in
    /// this array sets its default favorite order.
    /// </summary>
    private readonly string[] DEFAULT_FAVORITE_CONTRACTS = { "NQ", "ES", "RTY", "CL", "QO", "GC", "SI", "BTC"};

    /// <summary>
    /// Deferred so settings are first loaded on the first read; SetFavoriteContracts clears and
    /// refills this same list in place, so later readers see the change.
    /// </summary>
    private readonly Lazy<IList<FavoriteContract>> favoriteContracts;

    /// <summary>
    /// One entry per started connector, holding its full contract list, duplicates included. The
    /// Instruments and Contracts enumerations read it, and ContainsKey stops a connector from being
    /// processed twice.
    /// </summary>
    private readonly Dictionary<IDataFeedConnector, IReadOnlyList<Contract>> connectorContracts = new Dictionary<IDataFeedConnector, IReadOnlyList<Contract>>();
    /// <summary>
    /// Filled only from connector contracts. TryGetContractById and TryGetCurrentContract consult
    /// it before the inner provider.
    /// </summary>
    private readonly Dictionary<ContractIdentifier, Contract> contractsById = new Dictionary<ContractIdentifier, Contract>();
    /// <summary>
    /// Keyed by Contract.SecurityId and filled alongside contractsById, so both hold the same
    /// connector contracts.
    /// </summary>
    private readonly Dictionary<string, Contract> securityIdToContract = new Dictionary<string, Contract>();
    private readonly List<InstrumentGroup> instrumentGroups = new List<InstrumentGroup>();
    /// <summary>
    /// Identifier-to-feed map written only by AddSecurity; its ContainsKey check keeps one feed per
    /// identifier.
    /// </summary>
    private readonly SyncDictionary<ContractIdentifier, InstrumentFeed> resolvedContracts = new SyncDictionary<ContractIdentifier, InstrumentFeed>();

    private readonly IInstrumentsProvider instrumentsProvider;
    private readonly IExchangeLookup customDataFeedConnection;
    private readonly IConnectorManager connectorManager;
    private readonly SettingsGroup settingsGroup;
    private readonly IAccountInfoProvider accountInfoProvider;

    /// <summary>
    /// Memo of the connector found for each contract; only hits are stored, so a contract with no
    /// provider is searched again on every call.
    /// </summary>
    private readonly Dictionary<Contract, ICandleProvider> contractCandleProvider = new Dictionary<Contract, ICandleProvider>();

    public CachedInstrumentsProvider(IInstrumentsProvider instrumentsProvider, IExchangeLookup customDataFeedConnection, IConnectorManager connectorManager, SettingsGroup settingsGroup, IAccountInfoProvider accountInfoProvider)
    {
        if (instrumentsProvider == null) throw new ArgumentNullException(nameof(instrumentsProvider));
        if (customDataFeedConnection == null) throw new ArgumentNullException(nameof(customDataFeedConnection));
        if (connectorManager == null) throw new ArgumentNullException(nameof(connectorManager));
        if (settingsGroup == null) throw new ArgumentNullException(nameof(settingsGroup));
        if (accountInfoProvider == null) throw new ArgumentNullException(nameof(accountInfoProvider));

        this.instrumentsProvider = instrumentsProvider;
        this.customDataFeedConnection = customDataFeedConnection;
        this.connectorManager = connectorManager;
        this.settingsGroup = settingsGroup;
        this.accountInfoProvider = accountInfoProvider;
        // Only wraps the loader; settings are not read until the first GetFavoriteContracts or
        // SetFavoriteContracts call.
        favoriteContracts = new Lazy<IList<FavoriteContract>>(InitializeFavoriteContracts);

        // ConnectorOnNewContract is called for each connector start, so connector contracts enter
        // the caches only after this registration.
        connectorManager.AddConnectorStarted(ConnectorOnNewContract);

        // The three forwarders re-raise inner events through this class's own events, which
        // ConnectorOnNewContract raises too, so subscribers get both sources on one event.
        this.instrumentsProvider.NewInstrument += OnNewInstrument;
        this.instrumentsProvider.NewContract += OnNewContract;
        this.instrumentsProvider.NewInstrumentGroup += OnNewInstrumentGroup;
    }

    public event Action<InstrumentGroup> NewInstrumentGroup;
    public event Action<Instrument> NewInstrument;
    public event Action<Contract> NewContract;
    /// <summary>
    /// Kept private; subscribers attach through AddContractsLoaded and RemoveContractsLoaded and
    /// receive the resolved favorite contracts after a change.
    /// </summary>
    private event Action<ISecurityProvider, IEnumerable<Contract>> FavoriteContractsChanged;
    private event Action<InstrumentFeed> SecurityLoaded;

    public void AddContractsLoaded(Action<ISecurityProvider, IEnumerable<Contract>> handler)
    {
        FavoriteContractsChanged += handler;
    }

    public void RemoveContractsLoaded(Action<ISecurityProvider, IEnumerable<Contract>> handler)
    {
        FavoriteContractsChanged -= handler;
    }

    public void AddSecurityLoaded(Action<InstrumentFeed> handler)
    {
        SecurityLoaded += handler;
    }

    public void RemoveSecurityLoaded(Action<InstrumentFeed> handler)
    {
        SecurityLoaded -= handler;
    }

    #region IInstrumentsProvider

    IEnumerable<InstrumentGroup> IInstrumentsProvider.InstrumentGroups
    {
        get
        {
            // Lazy iterator: each enumeration re-reads the inner provider and then the groups
            // gathered from connectors, so it reflects connectors started up to that moment.
            foreach (var instrumentGroup in instrumentsProvider.InstrumentGroups)
            {
                yield return instrumentGroup;
            }

            // Добавляем группы, которые собираются на лету.
            foreach (var instrumentGroup in this.instrumentGroups)
            {
                yield return instrumentGroup;
            }
        }
    }

    IEnumerable<Instrument> IInstrumentsProvider.Instruments
    {
        get
        {
            foreach (Instrument instrument in instrumentsProvider.Instruments)
            {
                yield return instrument;
            }

            // Yields one instrument per connector contract, so an instrument with several
            // contracts appears more than once.
            foreach (KeyValuePair<IDataFeedConnector, IReadOnlyList<Contract>> pair in connectorContracts)
            {
                foreach (Contract contract in pair.Value)
                {
                    yield return contract.Instrument;
                }
            }
        }
    }

    IEnumerable<Contract> IInstrumentsProvider.Contracts
    {
        get
        {
            foreach (var contract in instrumentsProvider.Contracts)
            {
                yield return contract;
            }
            // Connector contracts whose identifier was a duplicate were skipped in contractsById
            // but stay in their connector's list, so they are still yielded here.
            foreach (KeyValuePair<IDataFeedConnector, IReadOnlyList<Contract>> pair in connectorContracts)
            {
                foreach (Contract contract in pair.Value)
                {
                    yield return contract;
                }
            }
        }
    }

    Instrument IInstrumentsProvider.TryGetInstrumentById(long instrumentId)
    {
        return instrumentsProvider.TryGetInstrumentById(instrumentId);
    }

    Instrument IInstrumentsProvider.TryGetInstrumentByCode(string code, string exchangeCode)
    {
        // The cache key is code, a slash and exchangeCode, for example "X/Y"; it hits only when a
        // connector contract's SecurityId has exactly that form.
        if (securityIdToContract.TryGetValue(code + "/" + exchangeCode, out var cachedContract))
            return cachedContract.Instrument;

        return instrumentsProvider.TryGetInstrumentByCode(code, exchangeCode);
    }

    Contract IInstrumentsProvider.TryGetContractById(long contractId)
    {
        return instrumentsProvider.TryGetContractById(contractId);
    }

    Contract IInstrumentsProvider.TryGetContractById(ContractIdentifier contractId)
    {
        // Only connector contracts live in contractsById; everything else is resolved by the inner
        // provider.
        if (contractsById.TryGetValue(contractId, out var cachedContract))
            return cachedContract;

        return instrumentsProvider.TryGetContractById(contractId);
    }

    Contract IInstrumentsProvider.TryGetContractBySecurityId(string securityId)
    {
        if (securityIdToContract.TryGetValue(securityId, out var cachedContract))
            return cachedContract;

        return instrumentsProvider.TryGetContractBySecurityId(securityId);
    }

    Contract IInstrumentsProvider.TryGetContractByCode(string code, string exchangeCode)
    {
        if (securityIdToContract.TryGetValue(code + "/" + exchangeCode, out var cachedContract))
            return cachedContract;

        return instrumentsProvider.TryGetContractByCode(code, exchangeCode);
    }

    Contract IInstrumentsProvider.TryGetCurrentContract(long contractIdentifier)
    {
        return instrumentsProvider.TryGetCurrentContract(contractIdentifier);
    }

    Contract IInstrumentsProvider.TryGetCurrentContract(ContractIdentifier contractIdentifier)
    {
        if (contractsById.TryGetValue(contractIdentifier, out var cachedContract))
            return cachedContract;

        // Cached connector contracts are found without an ObvenoId. Any other identifier must carry
        // one, or this throws ArgumentOutOfRangeException.
        var obvenoId = contractIdentifier.ObvenoId;

        if (obvenoId == null)
            throw new ArgumentOutOfRangeException(nameof(contractIdentifier));

        return instrumentsProvider.TryGetCurrentContract(obvenoId.Value);
    }

    public InstrumentFeed GetSecurity(Contract contract)
    {
        if (contract == null)
            throw new ArgumentNullException(nameof(contract));

        // Finds a feed only after ResetCache or a later NewContract has passed this contract's
        // identifier through AddSecurity.
        return resolvedContracts.TryGetValue(contract.Identifier);
    }

    public InstrumentFeed GetSecurityById(ContractIdentifier identifier)
    {
        return resolvedContracts.TryGetValue(identifier);
    }

    public InstrumentFeed[] GetAllSecurities()
    {
        // Returns the dictionary's Cache array of all feeds that AddSecurity has registered.
        return resolvedContracts.Cache;
    }

    private void OnNewInstrument(Instrument instrument)
    {
        NewInstrument?.Invoke(instrument);
    }

    private void OnNewContract(Contract contract)
    {
        NewContract?.Invoke(contract);
    }

    private void OnNewInstrumentGroup(InstrumentGroup group)
    {
        NewInstrumentGroup?.Invoke(group);
    }

    internal static InstrumentGroup GetRootGroup(InstrumentGroup group)
    {
        // Recurses up ParentGroup until a group without a parent, for example C under B under A
        // returns A. A null group throws NullReferenceException on the property access.
        if (group.ParentGroup == null)
            return group;

        return GetRootGroup(group.ParentGroup);
    }

    #endregion

    #region InstrumentsProvider

    public void ResetCache()
    {
        // Exchanges are registered before any feed is built, so AddSecurity finds them in the
        // lookup instead of converting new ones.
        ConnectionAdd();

        foreach (var contract in instrumentsProvider.Contracts)
            AddSecurity(contract);

        // AddSecurity is attached to both the inner event and this class's own event, which
        // forwards it too. An inner contract therefore arrives twice, and the second arrival is
        // logged and skipped by the ContainsKey check in AddSecurity.
        instrumentsProvider.NewContract += AddSecurity;
        NewContract += AddSecurity;
    }

    private void ConnectionAdd()
    {
        // Distinct over the inner provider's instruments, so each exchange is handled once.
        var systemExchanges = instrumentsProvider.Instruments.Select(i => i.Exchange).Distinct().ToArray();

        foreach (var exchange in systemExchanges)
        {
            // An exchange already in the lookup is refreshed from the system data, marked as a
            // system exchange and passed to Add.
            var instrumentExchange = customDataFeedConnection.Get(exchange.Code);

            if (instrumentExchange != null)
            {
                instrumentExchange.UpdateInstrumentExchange(exchange);
                instrumentExchange.IsSystemExchange = true;
                customDataFeedConnection.Add(instrumentExchange);
                continue;
            }

            // An exchange missing from the lookup is converted, marked as a system exchange and
            // passed to Update.
            instrumentExchange = exchange.ConvertToInstrumentExchange();
            instrumentExchange.IsSystemExchange = true;
            customDataFeedConnection.Update(instrumentExchange);
        }
    }

    private void AddSecurity(Contract contract)
    {
        // Keeps the first feed for an identifier; repeats only log a warning.
        if (resolvedContracts.ContainsKey(contract.Identifier))
        {
            LoggerHelper.LogWarn(this, "Security for contract {0} is already registered.", contract);
            return;
        }

        // Reuses the lookup's exchange for the contract's exchange code, or converts and stores
        // one, so every feed is built with an exchange.
        var instrumentExchange = customDataFeedConnection.Get(contract.Instrument.Exchange.Code);

        if (instrumentExchange == null)
        {
            instrumentExchange = contract.Instrument.Exchange.ConvertToInstrumentExchange();
            customDataFeedConnection.Update(instrumentExchange);
        }

        var security = new InstrumentFeed(contract, instrumentExchange);
        resolvedContracts.Add(contract.Identifier, security);
        SecurityLoaded?.Invoke(security);
    }

    private void ConnectorOnNewContract(IDataFeedConnector connection)
    {
        // Connector contracts are taken only when the account has the default feature; otherwise
        // the connector is ignored.
        if (!AccountInfoExtensions.HasDefaultFeature(accountInfoProvider))
            return;

        // Only candle-providing connectors qualify, and each one is processed once.
        if (connection is not ICandleProvider candleProvider || connectorContracts.ContainsKey(connection))
            return;

        var contracts = candleProvider.Contracts;

        // First() throws InvalidOperationException for a connector with no contracts. The root of
        // the first contract's group is raised before the per-contract groups.
        var instrumentGroup = GetRootGroup(contracts.First().Instrument.Group);
        NewInstrumentGroup?.Invoke(instrumentGroup);

        connectorContracts.Add(connection, contracts);

        // GroupBy keyed on the group gives each distinct group once, in order of first appearance.
        var newInstrumentGroups = contracts.GroupBy(contract => contract.Instrument.Group).Select(g => g.Key).ToList();
        instrumentGroups.AddRange(newInstrumentGroups);

        foreach (InstrumentGroup newInstrumentGroup in newInstrumentGroups)
            NewInstrumentGroup?.Invoke(newInstrumentGroup);

        // Per-call sets, so NewInstrument fires once per instrument in this batch, and each
        // exchange is refreshed once after the loop.
        HashSet<Instrument> notificationHashSetInstrument = new HashSet<Instrument>();
        HashSet<BRARIVIA.Core.Models.Exchange> notificationHashSetExchange = new HashSet<BRARIVIA.Core.Models.Exchange>();

        foreach (var contract in contracts)
        {
            // A contract whose identifier is already cached, from this or an earlier connector, is
            // logged and not re-announced.
            if (contractsById.ContainsKey(contract.Identifier))
            {
                LoggerHelper.LogDebug(this, LocalizationStrings.DuplicateDetected, contract);
                continue;
            }
            else
            {
                contractsById.Add(contract.Identifier, contract);
                // Dictionary.Add throws ArgumentException if another identifier already used this
                // SecurityId.
                securityIdToContract.Add(contract.SecurityId, contract);

                notificationHashSetExchange.Add(contract.Instrument.Exchange);

                // An instrument is raised before its first contract, so listeners know it before
                // any of its contracts.
                if (notificationHashSetInstrument.Contains(contract.Instrument) == false)
                {
                    notificationHashSetInstrument.Add(contract.Instrument);
                    NewInstrument?.Invoke(contract.Instrument);
                }

                NewContract?.Invoke(contract);
            }
        }

        // Only exchanges already present in the lookup are refreshed and marked as system
        // exchanges. Missing ones are created later by AddSecurity.
        foreach (var systemExchange in notificationHashSetExchange)
        {
            if (customDataFeedConnection.Get(systemExchange.Code) is { } instrumentExchange)
            {
                instrumentExchange.UpdateInstrumentExchange(systemExchange);
                instrumentExchange.IsSystemExchange = true;

                customDataFeedConnection.Add(instrumentExchange);
            }
        }
    }

    #endregion

    #region FavoriteContracts

    /// <inheritdoc/>
    public IEnumerable<Contract> GetContracts()
    {
        // Forces the lazy settings load before resolving.
        var favorites = GetFavoriteContracts();

        // Resolves only against the inner provider's contracts, so connector contracts never
        // appear among favorites here.
        return GetFavoriteContracts(instrumentsProvider.Contracts, favorites);
    }

    /// <inheritdoc/>
    public IEnumerable<FavoriteContract> GetFavoriteContracts()
    {
        return favoriteContracts.Value;
    }

    /// <inheritdoc/>
    public void SetFavoriteContracts(IEnumerable<FavoriteContract> contracts)
    {
        if (contracts == null)
            throw new ArgumentNullException(nameof(contracts));

        // Загружаем и обновляем настройки
        var instrumentsSettings = settingsGroup.Load<InstrumentsSettings>(AppSettingsSection.INSTRUMENTS_SETTINGS);
        // Materialized once so the comparison, the cache refill and the saved settings all use the
        // same items.
        var newContracts = contracts.ToList();

        // Флаг, который будет указывать, вызывать ли событие
        bool equalsFlag = EqualsFavoriteContracts(instrumentsSettings.FavoriteContracts, newContracts);

        // Compares with the stored settings, not with the cache. When stored favorites are null
        // the lists count as unequal, so the new list is always saved.
        if (equalsFlag == false)
        {
            // The cache is refilled in place, keeping the list instance the Lazy hands out.
            var cache = favoriteContracts.Value;
            cache.Clear();
            Utils.Common.Collections.CollectionExtensions.AddRange(cache, newContracts);

            instrumentsSettings.FavoriteContracts = newContracts;
            settingsGroup.Save(AppSettingsSection.INSTRUMENTS_SETTINGS, instrumentsSettings);
        }

        // Raised only when something changed, with contracts resolved from the saved list and
        // ordered by Order.
        var handler = FavoriteContractsChanged;
        if (handler != null && !equalsFlag)
        {
            var newFavoriteContracts = GetFavoriteContracts(instrumentsProvider.Contracts, instrumentsSettings.FavoriteContracts).ToArray();
            handler.Invoke(this, newFavoriteContracts);
        }
    }

    public bool TryGetCandleProvider(Contract contract, out ICandleProvider provider)
    {
        // A memo hit skips scanning the connectors.
        if (contractCandleProvider.TryGetValue(contract, out provider))
            return true;

        // The first connector whose Contracts include the contract wins and is memoized; a later
        // connector with the same contract is not considered.
        foreach (ICandleProvider candleProvider in connectorManager.GetConnectors().OfType<ICandleProvider>())
        {
            if (!candleProvider.Contracts.Contains(contract))
                continue;

            contractCandleProvider.Add(contract, candleProvider);
            provider = candleProvider;

            return true;
        }

        return false;
    }

    public IEnumerable<CandleTypes> GetSupportedCandleTypes(InstrumentFeed security)
    {
        // Contracts of outer connectors take their candle types from the serving connector, and
        // without one this logs and throws InvalidOperationException.
        if (InstrumentExtensions2.IsOuterContract(security))
        {
            if (TryGetCandleProvider(security.GetContract(), out ICandleProvider provider))
            {
                return provider.SupportedCandleTypes;
            }
            else
            {
                LoggerHelper.LogWarn(this, LocalizationStrings.SupportedCandleTypesNoConnection);
                throw new InvalidOperationException(LocalizationStrings.SupportedCandleTypesConnectionNotFound);
            }
        }

        // A custom symbol gets a one-element array holding the default value of CandleTypes; all
        // other securities get every enum value.
        if (security.Type == OBVENO.Types.SymbolType.Custom)
            return new CandleTypes[1];

        return Enum.GetValues<CandleTypes>();
    }

    /// <summary>
    /// Получить перечень основных активов.
    /// </summary>
    /// <returns>Список.</returns>
    private IList<FavoriteContract> InitializeFavoriteContracts()
    {
        // The fallback returns null when the section is missing, which triggers creating and
        // saving default favorites.
        var s = settingsGroup.Load<InstrumentsSettings>(AppSettingsSection.INSTRUMENTS_SETTINGS, () => null);

        if (s == null)
        {
            s = CreateFavoriteInstrumentSettings();
            settingsGroup.Save(AppSettingsSection.INSTRUMENTS_SETTINGS, s);
        }

        // Sorted by Order, then deduplicated on the identifier from GetContractIdentifier, keeping
        // the lowest Order: entries for one contract with orders 2 and 1 keep order 1.
        return s?.FavoriteContracts?.OrderBy(o => o.Order)
                                   .GroupBy(o => InstrumentExtensions2.GetContractIdentifier(o))
                                   .Select(o => o.First())
                                   .ToList()
            ?? new List<FavoriteContract>();
    }

    private InstrumentsSettings CreateFavoriteInstrumentSettings()
    {
        // Order numbering starts at 1 because of the pre-increment below.
        var startOrder = 0;

        // Contracts named in the defaults array are ordered by that array's position and numbered
        // in sequence. For contracts named "ES" and "NQ", NQ comes first in the array and gets
        // Order 1, and ES gets Order 2.
        var collection = instrumentsProvider.Contracts
            .Where(o => DEFAULT_FAVORITE_CONTRACTS.Contains(o.Name))
            .OrderBy(o => DevExpress.Mvvm.Native.LinqExtensions.IndexOf(DEFAULT_FAVORITE_CONTRACTS, c => c == o.Name))
            .Select(o => new FavoriteContract { ContractId = o.Id, Order = ++startOrder })
            .ToArray();

        return new InstrumentsSettings { FavoriteContracts = collection };
    }

    /// <summary>
    /// Выбор избранных инструментов. Используется, что бы скрыть дубликаты
    /// </summary>
    /// <param name="source">Список контрактов</param>
    /// <param name="favorites">Список Id избранных контрактов</param>
    /// <returns>Список избранных контрактов</returns>
    private static IEnumerable<Contract> GetFavoriteContracts(IEnumerable<Contract> source, IEnumerable<FavoriteContract> favorites)
    {
        // Pairs each contract with every favorite of the same Id and sorts by the favorite's
        // Order. Contracts without a favorite drop out, and a contract listed twice appears twice.
        // Evaluation is deferred until enumerated.
        return source.SelectMany(x => favorites.Where(f => f.ContractId == x.Id), (x, y) => new ContractFavoritePair<Contract, FavoriteContract>(x, y))
                        .OrderBy(o => o.GetSecond().Order)
                        .Select(o => o.GetFirst());
    }

    /// <summary>
    /// Сравнение двух списков инструментов
    /// </summary>
    /// <param name="currentFavoriteContracts">Текущий список мгновенно избранных инструментов</param>
    /// <param name="newFavoritesContracts">Новый список мгновенно избранных инструментов</param>
    /// <returns>Результат сравнения. True - списки равны.</returns>
    private static bool EqualsFavoriteContracts(IEnumerable<FavoriteContract> currentFavoriteContracts, IEnumerable<FavoriteContract> newFavoritesContracts)
    {
        if (currentFavoriteContracts == null || newFavoritesContracts == null)
            return false;

        // Items match when both ContractId and Order are equal, and SequenceEqual also requires
        // the same positions, so a reordered list counts as changed.
        var equates = new AnonymousEqualityComparer<FavoriteContract>((x, y) => x.ContractId == y.ContractId && x.Order == y.Order, e => e.GetHashCode());
        return currentFavoriteContracts.SequenceEqual(newFavoritesContracts, equates);
    }

    #endregion

}
