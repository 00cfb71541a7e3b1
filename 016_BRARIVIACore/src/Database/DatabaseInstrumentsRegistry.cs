/*
 * Keeps an in-memory registry of expiration groups, instrument groups, instruments, contracts and
 * current contracts in step with a database. On construction and on Refresh it passes
 * InitializeDatabase, which takes a connection, to Database.Init, and InitializeDatabase runs five
 * load steps in dependency order. Each step looks up an already registered object by id, copies
 * the row's values into it so references held elsewhere stay valid, resolves links to objects
 * loaded by earlier steps, and calls Add only for ids not yet registered. The Save overloads write
 * through the database helper and pass Add as the callback that hands the stored objects to the
 * registry.
 */
namespace BRARIVIA.Core.Database
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using LinqToDB;
    using LinqToDB.Data;
    using BRARIVIA.Core.Models;

    using Utils.Common.Database;
    using Utils.Common.Logging;

    /// <summary>
    /// Registry of instruments that takes data from database.
    /// </summary>
    public sealed class DatabaseInstrumentsRegistry : BaseInstrumentsRegistry
    {
        /// <summary>
        /// Exchanges registry.
        /// </summary>
        private readonly IExchangesRegistry exchangesRegistry;

        /// <summary>
        /// Database where data is stored.
        /// </summary>
        private readonly IClientDatabase<ClientDatabaseConnection> database;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseInstrumentsRegistry"/> class.
        /// </summary>
        /// <param name="database">Database to load data from.</param>
        /// <param name="exchangesRegistry">Exchanges registry.</param>
        /// <exception cref="ArgumentNullException"><paramref name="exchangesRegistry" /> is null or <paramref name="database"/> is null.</exception>
        public DatabaseInstrumentsRegistry(IClientDatabase<ClientDatabaseConnection> database, IExchangesRegistry exchangesRegistry)
        {
            // Both arguments are checked before any field is assigned, so a failed construction
            // never starts loading.
            if (database == null)
            {
                throw new ArgumentNullException(nameof(database));
            }

            if (exchangesRegistry == null)
            {
                throw new ArgumentNullException(nameof(exchangesRegistry));
            }

            this.exchangesRegistry = exchangesRegistry;
            this.database = database;

            // The database field must be assigned before this call, because the Database property
            // reads it.
            this.Database.Init(this.InitializeDatabase);
        }

        /// <summary>
        /// Using database connection.
        /// </summary>
        public IClientDatabase<ClientDatabaseConnection> Database => this.database;

        /// <summary>
        /// Refreshes instruments info.
        /// </summary>
        public override void Refresh()
        {
            // Reruns the same loader as the constructor; existing objects are updated in place by
            // id rather than replaced, so callers holding them see the new values.
            this.Database.Init(this.InitializeDatabase);
        }

        /// <summary>
        /// Initializes Database connection.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        private void InitializeDatabase(ClientDatabaseConnection connection)
        {
            LoggerHelper.LogInfo(this.Database, nameof(this.InitializeDatabase));

            // The order matters because lookups by id only find objects added by earlier steps:
            // instruments link to instrument groups and expiration groups, contracts link to
            // instruments, and current contracts link to contracts. Swapping steps would leave
            // those links null on the first load.
            this.LoadExpirationGroups(connection);
            this.LoadInstrumentGroups(connection);
            this.LoadInstruments(connection);
            this.LoadContracts(connection);
            this.LoadCurrentContracts(connection);

            LoggerHelper.LogInfo(this.Database, $"{nameof(this.InitializeDatabase)} completed.");
        }

        /// <summary>
        /// Loads expiration groups into instruments registry.
        /// </summary>
        /// <param name="connection">Database connection.</param>
        private void LoadExpirationGroups(ClientDatabaseConnection connection)
        {
            // ToArray reads every group row up front, and the loop body then queries the
            // expirations for each group on the same connection.
            foreach (var group in connection
                     .InstrumentExpirationGroups.ToArray())
            {
                // When the id is already registered, the row's values are copied into that object;
                // otherwise the freshly read row object becomes the one that is registered.
                var loadedGroup = this.TryGetExpirationGroupById(group.Id);

                if (loadedGroup == null)
                {
                    loadedGroup = group;
                }
                else
                {
                    group.CopyTo(loadedGroup);
                }

                var expirations = connection.InstrumentExpirations
                    .Where(e => e.ExpirationGroupId == loadedGroup.Id)
                    .ToArray();

                // The list is rebuilt on every load, so the group ends up holding exactly the
                // expiration rows currently stored for its id. Each expiration also gets a
                // back-reference to the group.
                loadedGroup.Expirations = new List<InstrumentExpiration>();

                foreach (var expiration in expirations)
                {
                    expiration.ExpirationGroup = loadedGroup;
                    loadedGroup.Expirations.Add(expiration);
                }

                // This reference comparison is true only when no group with this id was registered
                // before, so Add runs once per id and updated groups are not added again.
                if (loadedGroup == group)
                {
                    this.Add(group);
                }
            }
        }

        /// <summary>
        /// Loads instrument groups into instruments registry.
        /// </summary>
        /// <param name="connection">Connection to the database.</param>
        private void LoadInstrumentGroups(ClientDatabaseConnection connection)
        {
            foreach (var group in connection.InstrumentGroups.ToArray())
            {
                // Same reuse-by-id pattern as the expiration groups, without any child
                // collections.
                var oldGroup = this.TryGetInstrumentGroupById(group.Id);

                if (oldGroup == null)
                {
                    oldGroup = group;
                }
                else
                {
                    group.CopyTo(oldGroup);
                }

                if (oldGroup == group)
                {
                    this.Add(group);
                }
            }
        }

        /// <summary>
        /// Loads instruments into instruments registry.
        /// </summary>
        /// <param name="connection">Connection to the database.</param>
        private void LoadInstruments(ClientDatabaseConnection connection)
        {
            foreach (var instrument in connection.Instruments.ToArray())
            {
                var info = this.TryGetInstrumentById(instrument.Id);

                if (info == null)
                {
                    info = instrument;
                }
                else
                {
                    instrument.CopyTo(info);
                }

                // The exchange comes from the separate exchanges registry. When it is not found,
                // the error is logged and the instrument is still loaded with a null exchange.
                info.Exchange = this.exchangesRegistry
                    .TryGetExchangeById(instrument.ExchangeId);

                if (info.Exchange == null)
                {
                    LoggerHelper.LogError(
                        this.Database,
                        "Failed to find exchange for instrument id = '{0}', code = '{1}'",
                        instrument.ExchangeId,
                        info.Code);
                }

                // Both lookups can yield null: the group when its id was not loaded, and the
                // expiration group when the instrument has no ExpirationGroupId or the id is
                // unknown.
                info.Group = this.TryGetInstrumentGroupById(instrument.GroupId);
                info.ExpirationGroup = instrument.ExpirationGroupId.HasValue
                    ? this.TryGetExpirationGroupById(instrument.ExpirationGroupId.Value)
                    : null;

                if (info == instrument)
                {
                    this.Add(instrument);
                }
            }
        }

        /// <summary>
        /// Loads contracts into instruments registry.
        /// </summary>
        /// <param name="connection">Connection to the database.</param>
        private void LoadContracts(ClientDatabaseConnection connection)
        {
            foreach (var contract in connection.Contracts.ToArray())
            {
                var info = this.TryGetContractById(contract.Id);

                if (info == null)
                {
                    info = contract;
                }
                else
                {
                    contract.CopyTo(info);
                }

                // Resolved from the instruments loaded in the previous step; a missing instrument
                // is logged and the contract is kept with a null instrument.
                info.Instrument = this.TryGetInstrumentById(contract.InstrumentId);

                if (info.Instrument == null)
                {
                    LoggerHelper.LogError(
                        this.Database,
                        "Failed to find instrument for contract id = '{0}', code = '{1}'",
                        contract.InstrumentId,
                        info.Code);
                }

                if (info == contract)
                {
                    this.Add(contract);
                }
            }
        }

        /// <summary>
        /// Loads current contracts into instruments registry.
        /// </summary>
        /// <param name="connection">Connection to the database.</param>
        private void LoadCurrentContracts(ClientDatabaseConnection connection)
        {
            foreach (var currentContract in connection.CurrentContracts.ToArray())
            {
                // Current contracts are looked up by ContinuousId rather than an id of their own.
                // An existing entry is not copied over, and only Continuous, Current and Date are
                // refreshed below.
                var info = this.TryGetCurrentContract(currentContract.ContinuousId);

                if (info == null)
                {
                    info = currentContract;
                }

                // Both ids are contract ids. For example, a row with ContinuousId 10 and CurrentId
                // 42 links Continuous to contract 10 and Current to contract 42, provided both
                // were loaded by LoadContracts.
                info.Continuous = this.TryGetContractById(currentContract.ContinuousId);
                info.Current = this.TryGetContractById(currentContract.CurrentId);
                info.Date = currentContract.Date;

                if (info == currentContract)
                {
                    this.Add(info);
                }
            }
        }

        /// <summary>
        /// Saves group into registry.
        /// </summary>
        /// <param name="group">Instrument group.</param>
        /// <exception cref="ArgumentNullException"><paramref name="group" /> is null.</exception>
        public override void Save(InstrumentGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            // The group is not added here directly. Add is given to the database helper as a
            // callback, so the registry receives the group through that call.
            this.Database.InsertWithIdentityOrUpdate(group, this.Add);
        }

        /// <summary>
        /// Saves instrument into registry.
        /// </summary>
        /// <param name="instrument">Instrument.</param>
        /// <exception cref="ArgumentNullException"><paramref name="instrument" /> is null.</exception>
        public override void Save(Instrument instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException(nameof(instrument));
            }

            this.Database.InsertWithIdentityOrUpdate(instrument, this.Add);
        }

        /// <summary>
        /// Saves contract into registry.
        /// </summary>
        /// <param name="contract">Contract.</param>
        /// <exception cref="ArgumentNullException"><paramref name="contract" /> is null.</exception>
        public override void Save(Contract contract)
        {
            if (contract == null)
            {
                throw new ArgumentNullException(nameof(contract));
            }

            this.Database.InsertWithIdentityOrUpdate(contract, this.Add);
        }

        /// <summary>
        /// Saves current contract into registry.
        /// </summary>
        /// <param name="currentContract">Contract.</param>
        /// <exception cref="ArgumentNullException"><paramref name="currentContract" /> is null.</exception>
        public override void Save(CurrentContract currentContract)
        {
            if (currentContract == null)
            {
                throw new ArgumentNullException(nameof(currentContract));
            }

            this.Database.InsertWithIdentityOrUpdate(currentContract, this.Add);
        }

        /// <inheritdoc />
        public override void Save(IEnumerable<Instrument> instruments)
        {
            if (instruments == null)
            {
                throw new ArgumentNullException(nameof(instruments));
            }

            // Batch form: the callback receives the instruments from the helper and adds each one
            // to the registry in turn.
            this.Database.InsertOrUpdate(
                instruments,
                instrumentAssets =>
                {
                    Instrument? current = null;
                    foreach (var instrument in instrumentAssets)
                    {
                        current = instrument;

                        this.Add(current);
                    }
                });
        }

        /// <inheritdoc />
        public override void Save(IEnumerable<Contract> contracts)
        {
            if (contracts == null)
            {
                throw new ArgumentNullException(nameof(contracts));
            }

            // Same batch pattern as the instrument overload, adding each contract through the
            // callback.
            this.Database.InsertOrUpdate(
                contracts,
                contractAssets =>
                {
                    Contract? current = null;
                    foreach (var contract in contractAssets)
                    {
                        current = contract;

                        this.Add(current);
                    }
                });
        }

        /// <summary>
        /// Saves expiration group into registry.
        /// </summary>
        /// <param name="expiration">Expiration group.</param>
        /// <exception cref="ArgumentNullException"><paramref name="expiration" /> is null.</exception>
        public override void Save(InstrumentExpirationGroup expiration)
        {
            if (expiration == null)
            {
                throw new ArgumentNullException(nameof(expiration));
            }

            // The first delegate does the database work on a connection. The second delegate then
            // adds the expiration group to the registry.
            this.Database.Update(
                connection =>
            {
                // A default Id marks a group that has not been stored yet, so it has no child rows
                // to remove. For a stored group, all of its expiration rows are deleted and
                // rewritten from the Expirations list, which makes that list the complete set.
                if (expiration.Id != default)
                {
                    connection.InstrumentExpirations
                        .Where(i => i.ExpirationGroupId == expiration.Id)
                        .Delete();
                }

                // The group is written before its children so that expiration.Id is available as
                // the foreign key for the rows below.
                connection.InsertWithIdentityOrUpdate(expiration);

                foreach (var exp in expiration.Expirations)
                {
                    // Resetting the Id makes each expiration insert as a new row, which matches
                    // the deletion of the old rows above. Setting ExpirationGroupId ties the row
                    // to this group even if it came from another one.
                    exp.Id = default;
                    exp.ExpirationGroupId = expiration.Id;
                    connection.InsertWithIdentityOrUpdate(exp);
                }
            },
                () => this.Add(expiration));
        }
    }
}
