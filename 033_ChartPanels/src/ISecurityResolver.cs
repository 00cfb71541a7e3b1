/*
 * Finds securities by feed or by symbol within a portfolio, and applies security filters.
 */
using OBVENO.DataFeedsCore;

public interface ISecurityResolver
{
	Security FindSecurity(InstrumentFeed p0, Portfolio p1);

	void ApplyFilter(SecurityFilter p0, Portfolio p1);

	Security FindSecurityBySymbol(Portfolio p0, string p1);
}
