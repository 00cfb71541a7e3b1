using LinqToDB;
using LinqToDB.Data;

namespace BRARIVIA.Core.Database;

public static class DataConnectionExtensions
{
    /// <summary>
    /// A row whose identity (or else primary key) column still holds its default is inserted and
    /// takes the identity the database gives it; any other row is updated in place.
    /// </summary>
    public static void InsertWithIdentityOrUpdate<T>(this DataConnection connection, T entity) where T : class
    {
        var descriptor = connection.MappingSchema.GetEntityDescriptor(typeof(T));
        var identity = descriptor.Columns.FirstOrDefault(c => c.IsIdentity)
            ?? descriptor.Columns.FirstOrDefault(c => c.IsPrimaryKey)
            ?? throw new InvalidOperationException($"{typeof(T).Name} has no identity or primary key column");

        var current = identity.MemberAccessor.GetValue(entity);
        var isNew = current == null || current.Equals(Activator.CreateInstance(identity.MemberType));

        if (isNew)
        {
            var id = connection.InsertWithIdentity(entity);
            identity.MemberAccessor.SetValue(entity, Convert.ChangeType(id, identity.MemberType));
        }
        else
        {
            connection.Update(entity);
        }
    }

    /// <summary>
    /// As above, then hands the saved row to <paramref name="onSaved"/>.
    /// </summary>
    public static void InsertWithIdentityOrUpdate<T>(this DataConnection connection, T entity, Action<T> onSaved) where T : class
    {
        connection.InsertWithIdentityOrUpdate(entity);
        onSaved?.Invoke(entity);
    }
}
