/*
 * Each call opens its own connection through the subclass's CreateConnection and disposes it
 * before any callback runs. Update groups one action's writes in a transaction, and the save
 * methods choose insert or update per row through the connection extension.
 */
using LinqToDB.Data;
using BRARIVIA.Core.Models;
using Utils.Common.Logging;

namespace BRARIVIA.Core.Database;

/// <summary>
/// A database reached through one provider and connection string; every call works on a fresh
/// connection, and the writes of one call share a transaction.
/// </summary>
public abstract class SimpleDatabase<TConnection> : BaseLoggerSource, IClientDatabase<TConnection>
    where TConnection : DataConnection
{
    public string ProviderName { get; set; }

    public string ConnectionString { get; set; }

    protected abstract TConnection CreateConnection();

    public abstract void CreateTables();

    public void Init(Action<TConnection> action)
    {
        using var connection = CreateConnection();
        action(connection);
    }

    public void Update(Action<TConnection> action, Action onUpdated = null)
    {
        using (var connection = CreateConnection())
        {
            using var transaction = connection.BeginTransaction();
            action(connection);
            // Reached only if the action returns; a throw skips both the commit and the callback.
            transaction.Commit();
        }

        onUpdated?.Invoke();
    }

    public void InsertWithIdentityOrUpdate<T>(T entity, Action<T> onSaved) where T : class
    {
        using (var connection = CreateConnection())
            connection.InsertWithIdentityOrUpdate(entity);

        // Runs after the connection has closed; a newly inserted entity already carries the
        // identity the database assigned.
        onSaved?.Invoke(entity);
    }

    public void InsertOrUpdate<T>(IEnumerable<T> entities, Action<IEnumerable<T>> onSaved) where T : class
    {
        // Materialized once so rows are saved and reported from the same array; an empty input
        // writes nothing and reports an empty array.
        var items = entities.ToArray();

        Update(connection =>
        {
            foreach (var entity in items)
                connection.InsertWithIdentityOrUpdate(entity);
        }, null);

        onSaved?.Invoke(items);
    }
}
