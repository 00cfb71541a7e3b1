/*
 * Exposes a data-feed session's portfolios as an observable collection. The constructor hooks
 * three session notifications and relays each portfolio they carry to Added, Changed or Removed,
 * with one event call per portfolio. Enumeration reads the session live rather than keeping its
 * own list, and it hides locked portfolios. Dispose detaches the same three handlers and may run
 * only once.
 */
using OBVENO.DataFeedsCore;

using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common.Collections;

internal sealed class PortfolioCollection : IMutableEnumerable<Portfolio>
{
    #region Fields

    private readonly IDataFeedSession __target;
    private bool __disposed;

    #endregion

    #region Constructor

    public PortfolioCollection(IDataFeedSession target)
    {
        if (target == null)
            throw new ArgumentNullException(nameof(target));

        __target = target;
        __target.NewPortfolios += OnNewPortfolios;
        // Removals arrive through a subscription call rather than an event, so Dispose must pass
        // this same handler to UnsubscribePortfolioUpdates.
        __target.SubscribePortfolioUpdates(OnPortfolioRemoved);
        __target.PortfoliosChanged += OnPortfoliosChanged;
    } // ctor

    #endregion

    #region Internal methods

    private void OnPortfoliosChanged(IEnumerable<Portfolio> portfolios)
    {
        foreach (var portfolio in portfolios)
            Changed?.Invoke(portfolio);
    } // OnPortfoliosChanged

    private void OnPortfolioRemoved(Portfolio portfolio)
    {
        if (Removed == null)
            return;

        Removed(portfolio);
    } // OnPortfolioRemoved

    private void OnNewPortfolios(IEnumerable<Portfolio> portfolios)
    {
        foreach (var portfolio in portfolios)
            Added?.Invoke(portfolio);
    } // OnNewPortfolios

    #endregion

    #region IMutableEnumerable<...> members

    public event Action<Portfolio> Added;
    public event Action<Portfolio> Changed;
    public event Action<Portfolio> Removed;
    public event Action Cleared;

    #endregion

    #region IEnumerable<...> members

    /// <summary>
    /// Nothing is cached: each enumeration re-reads the session's Portfolios and filters out
    /// IsLocked entries, so Added and Changed can report portfolios that enumeration skips.
    /// </summary>
    public IEnumerator<Portfolio> GetEnumerator() =>
        __target.Portfolios.Where(p => !p.IsLocked).GetEnumerator();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    #endregion

    #region IDisposable members

    public void Dispose()
    {
        // A second Dispose throws instead of doing nothing.
        if (__disposed)
            throw new ObjectDisposedException(nameof(PortfolioCollection));

        __disposed = true;
        __target.NewPortfolios -= OnNewPortfolios;
        __target.UnsubscribePortfolioUpdates(OnPortfolioRemoved);
        __target.PortfoliosChanged -= OnPortfoliosChanged;
    }

    #endregion
} // PortfolioCollection
