/*
 * Exposes the client model tables over a linq2db DataConnection and creates those of the eight
 * tables that the live database schema does not yet list. TryCreateTables reads the schema once
 * through the provider's schema provider. OnTryCreateTables then checks each expected table name
 * against that snapshot and calls CreateTable only when no name matches, so tables that already
 * exist are skipped.
 */
using LinqToDB;
using LinqToDB.Data;
using BRARIVIA.Core.Models;
using Utils.Common;

namespace BRARIVIA.Core.Database;

public class ClientDatabaseConnection : DataConnection
{
    public ClientDatabaseConnection(string providerName, string connectionString)
        : base(providerName, connectionString)
    {
    }

    /// <summary>
    /// Each property returns a linq2db table query from GetTable, and no rows are read until that
    /// query is enumerated.
    /// </summary>
    public ITable<InstrumentGroup> InstrumentGroups => this.GetTable<InstrumentGroup>();
    public ITable<Instrument> Instruments => this.GetTable<Instrument>();
    public ITable<Contract> Contracts => this.GetTable<Contract>();

    public ITable<InstrumentExpirationGroup> InstrumentExpirationGroups => this.GetTable<InstrumentExpirationGroup>();
    public ITable<InstrumentExpiration> InstrumentExpirations => this.GetTable<InstrumentExpiration>();

    public ITable<Exchange> Exchanges => this.GetTable<Exchange>();
    public ITable<WorkingTime> WorkingTimes => this.GetTable<WorkingTime>();
    public ITable<CurrentContract> CurrentContracts => this.GetTable<CurrentContract>();


    /// <summary>
    /// The schema snapshot is taken before any table is created, so every check sees only the
    /// tables that existed when this call began.
    /// </summary>
    public void TryCreateTables()
    {
        var scheme = DataProvider.GetSchemaProvider().GetSchema(this);
        this.OnTryCreateTables(scheme);
    }

    /// <summary>
    /// Derived connections can override this to check further tables against the same snapshot.
    /// </summary>
    protected virtual void OnTryCreateTables(LinqToDB.SchemaProvider.DatabaseSchema scheme)
    {
        // A table is created only when no schema table name matches it by CompareInvariant, so an
        // empty schema leads to all eight being created.
        if (scheme.Tables.All(t => !t.TableName.CompareInvariant("InstrumentGroup")))
            this.CreateTable<InstrumentGroup>();
        if (scheme.Tables.All(t => !t.TableName.CompareInvariant("Instrument")))
            this.CreateTable<Instrument>();
        if (scheme.Tables.All(t => !t.TableName.CompareInvariant("Contract")))
            this.CreateTable<Contract>();

        if (scheme.Tables.All(t => !t.TableName.CompareInvariant("InstrumentExpirationGroup")))
            this.CreateTable<InstrumentExpirationGroup>();
        if (scheme.Tables.All(t => !t.TableName.CompareInvariant("InstrumentExpiration")))
            this.CreateTable<InstrumentExpiration>();

        if (scheme.Tables.All(t => !t.TableName.CompareInvariant("Exchange")))
            this.CreateTable<Exchange>();
        if (scheme.Tables.All(t => !t.TableName.CompareInvariant("WorkingTime")))
            this.CreateTable<WorkingTime>();
        if (scheme.Tables.All(t => !t.TableName.CompareInvariant("CurrentContract")))
            this.CreateTable<CurrentContract>();
    }
}
