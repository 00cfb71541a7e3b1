using LinqToDB.Data;
using BRARIVIA.Core.Models;
using Utils.Common.Logging;

namespace BRARIVIA.Core.Database;

/// <summary>
/// The client database: each call opens a connection, runs the work on it and closes it; the
/// callbacks run after the work has been written.
/// </summary>
public interface IClientDatabase<TConnection> : ILoggerSource
    where TConnection : DataConnection
{
    void CreateTables();

    void Init(Action<TConnection> action);

    void Update(Action<TConnection> action, Action onUpdated = null);

    void InsertWithIdentityOrUpdate<T>(T entity, Action<T> onSaved) where T : class;

    void InsertOrUpdate<T>(IEnumerable<T> entities, Action<IEnumerable<T>> onSaved) where T : class;
}
