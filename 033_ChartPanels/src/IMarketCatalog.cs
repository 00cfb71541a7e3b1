/*
 * Catalog of market CodeEntry records. It looks up names and entries by int id or Markets value,
 * maps a name back to an id, and registers market-change handlers.
 */
using System;
using System.Collections.Generic;
using OBVENO.Types;

internal interface IMarketCatalog
{
	void AddMarketChangedHandler(EventHandler<TimeFrameContextEventArgs> p0);

	void RemoveMarketChangedHandler(EventHandler<TimeFrameContextEventArgs> p0);

	IEnumerable<CodeEntry> GetMarkets();

	string GetMarketName(int p0);

	string GetMarketName(Markets p0);

	int GetMarketId(string p0);

	CodeEntry FindMarket(int p0);

	CodeEntry FindMarket(Markets exchangeId);
}
