/*
 * Returns the symbol strings for a given security within a portfolio.
 */
using System.Collections.Generic;
using OBVENO.DataFeedsCore;

public interface IPortfolioSymbols
{
	IEnumerable<string> GetSymbolsFor(Security p0, Portfolio p1);
}
