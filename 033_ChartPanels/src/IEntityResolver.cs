/*
 * Resolves data feeds by type and keys or aliases by string, and registers entity types against
 * settings pages.
 */
using System;

internal interface IEntityResolver
{
	IDataFeedBase GetDataFeed(Type p0);

	string ResolveKey(string p0);

	string ResolveAlias(string p0);

	void RegisterEntity<TEntity>(ISettingsPage p0) where TEntity : class;
}
