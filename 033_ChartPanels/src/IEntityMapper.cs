/*
 * Fluent mapping rules for one value of an entity; each call returns the mapper, so rules can be
 * chained in one expression.
 */
using System;

internal interface IEntityMapper<out TEntity, TValue>
	where TEntity : class
{
	IEntityMapper<TEntity, TValue> Ignore();

	IEntityMapper<TEntity, TValue> ConvertTo(Func<TEntity, TValue, string> converter);

	IEntityMapper<TEntity, TValue> ConvertFrom(Func<TEntity, string, TValue> converter);

	/// <summary>
	/// TRegistry must be a class implementing IDataFeedBase; one overload reads a TValue from it,
	/// the other takes an action over entity and registry.
	/// </summary>
	IEntityMapper<TEntity, TValue> From<TRegistry>(Func<TEntity, TRegistry, TValue> getter)
		where TRegistry : class, IDataFeedBase;

	IEntityMapper<TEntity, TValue> From<TRegistry>(Action<TEntity, TRegistry> setter)
		where TRegistry : class, IDataFeedBase;

	IEntityMapper<TEntity, TValue> ColumnName(string name);

	IEntityMapper<TEntity, TValue> Store();

	IEntityMapper<TEntity, TValue> IsKey();
}
