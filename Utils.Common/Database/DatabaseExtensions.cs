namespace Utils.Common.Database
{
	using System;
	using LinqToDB;
	using LinqToDB.Data;

	public static class DatabaseExtensions
	{
		/// <summary>
		/// Inserts an entity that has no identity yet, taking the one the database gives it, or
		/// updates one that has; then hands it to <paramref name="saved"/>.
		/// </summary>
		public static void InsertWithIdentityOrUpdate<T>(this DataConnection connection, T entity, Action<T> saved = null)
			where T : class, IDatabaseEntity
		{
			if (entity.Id == 0)
				entity.Id = Convert.ToInt64(connection.InsertWithIdentity(entity));
			else
				connection.Update(entity);

			saved?.Invoke(entity);
		}
	}
}
