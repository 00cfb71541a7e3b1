using LinqToDB;
using LinqToDB.Data;
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Database;

public static class DataConnectionExtensions
{
    /// <summary>
    /// A row with no identity yet is inserted and takes the identity the database gives it; any
    /// other row is updated in place.
    /// </summary>
    public static void InsertWithIdentityOrUpdate<T>(this DataConnection connection, T entity) where T : class, IDatabaseEntity
    {
        if (entity.Id == default)
            entity.Id = Convert.ToInt64(connection.InsertWithIdentity(entity));
        else
            connection.Update(entity);
    }
}
