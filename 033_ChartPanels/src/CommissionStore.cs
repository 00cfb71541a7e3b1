/*
 * Keeps a per-instrument commission cache backed by the "Commissions" settings profile. Reset must
 * run before lookups: the cache starts empty, and it is rebuilt from the saved profile for every
 * instrument that the history data source currently lists. GetCommission and GetCommissions read
 * only that cache. SaveCommissions merges edited rows into the cache, then writes the whole cache
 * back to the profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Utils.Common.Collections;
using Utils.Common.Settings;

using JetBrains.Annotations;

using OBVENO.DataFeedsCore;

using BRARIVIA.Localization;

using BRARIVIA.Platform.Settings.Common;

internal sealed class CommissionStore : ICommissionStore
{
    private const string CommissionsProfile = "Commissions";

    private readonly SettingsGroup settings;

    private readonly HistoryMarketDataSource connectionsManager;

    private readonly IDictionary<string, CommissionDataSettings> cache;

    public CommissionStore([NotNull] SettingsGroup settings, [NotNull] HistoryMarketDataSource manager)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }

        if (manager == null)
        {
            throw new ArgumentNullException(nameof(manager));
        }

        this.settings = settings;
        this.connectionsManager = manager;

        this.cache = new Dictionary<string, CommissionDataSettings>();
    }

    public void Reset()
    {
        var profile = this.settings.Load<CommissionsSettings>(CommissionsProfile);

        // Clearing first drops saved rows for instruments the data source no longer lists, so a
        // later save will not write them back.
        this.cache.Clear();

        // ToDictionary throws if the saved profile holds two rows for the same instrument.
        var commissions = profile.Commissions.ToDictionary(
            row => row.Instrument,
            row => row.Commission);

        foreach (var instrument in this.connectionsManager.Instruments)
        {
            var symbol = instrument.ContractKey();

            var commission = commissions.TryGetValue(symbol);

            // Every known instrument gets an entry, even one with no saved commission.
            this.cache[symbol] = new CommissionDataSettings
            {
                Instrument = symbol,
                Commission = commission
            };
        }
    }

    [Pure]
    public decimal GetCommission(string instrument)
    {
        // Unknown instruments, and every instrument before the first Reset, yield zero.
        return this.cache.TryGetValue(instrument, out CommissionDataSettings commission) ?
            commission.Commission :
            decimal.Zero;
    }

    public IEnumerable<CommissionDataSettings> GetCommissions()
    {
        return this.cache.Values;
    }

    public void SaveCommissions(IEnumerable<CommissionDataSettings> profileInstruments)
    {
        foreach (var item in profileInstruments)
        {
            // Rows replace the cached row with the same instrument key, so new instruments are
            // added to the cache.
            this.cache[item.Instrument] = item;
        }

        this.settings.Save(
            CommissionsProfile, 
            new CommissionsSettings { Commissions = this.cache.Values.ToArray() });
    }
}
