/*
 * Generic store contract: get by key, list all, and add, update or delete entities.
 */
using System.Collections.Generic;

public interface IRepository<TEntity, TKey>
{
	TEntity Get(TKey key);

	IEnumerable<TEntity> GetAll();

	void Update(TEntity entity);

	void Add(TEntity entity);

	void Delete(TEntity entity);
}
