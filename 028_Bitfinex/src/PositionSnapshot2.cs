/*
 * Holds a list of ticker entries and a list of wallet balances side by side. Both lists start as
 * null and are set and read only through their get/set method pairs.
 */
using System.Collections.Generic;

internal sealed class PositionSnapshot2
{
    private List<TickerData> _entries;
    private List<WalletBalance> _balances;

    public List<TickerData> GetEntries()
    {
        return _entries;
    }

    public void SetEntries(List<TickerData> value)
    {
        _entries = value;
    }

    public List<WalletBalance> GetBalances()
    {
        return _balances;
    }

    public void SetBalances(List<WalletBalance> value)
    {
        _balances = value;
    }
}
