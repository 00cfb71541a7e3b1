/*
 * Keeps a catalog of time zone settings tied to a settings group and pushes those zones onto
 * instrument feeds. From construction onward, each newly loaded feed has its zone looked up by
 * contract key, has its exchange code written into those settings, and takes on their time zone.
 * Setting zones stores them through the base class and then applies each zone to every known feed
 * whose contract key equals the zone's target.
 */
using System.Linq;
using BRARIVIA.Platform.Settings.Common;
using Utils.Common.Collections;

internal sealed class TimeZoneSettingsViewModel2 : SettingsZoneCatalogBase
{
    private readonly ISecurityProvider _securityProvider;

    public TimeZoneSettingsViewModel2(ISecurityProvider securityProvider, Utils.Common.Settings.SettingsGroup group) : base(EmbeddedStringLoader.Lookup(1805383788), group) {
        if (securityProvider == null) {
            throw new System.ArgumentNullException(EmbeddedStringLoader.Lookup(1805383754));
        } _securityProvider = securityProvider;
        _securityProvider.AddSecurityLoaded(OnSecurityLoaded);
    }

    private void OnSecurityLoaded(InstrumentFeed feed) { TimeZoneSettings settings;
        TryGetZone(feed.ContractKey(), out settings); settings.Exchange = GetExchangeCode(feed); feed.TimeZone = settings.TimeZone;
    }

    /// <summary>
    /// Feeds are first grouped by contract key, so every feed sharing a key receives the zone.
    /// Zones whose target matches no feed are skipped. If two zones name the same target, the later
    /// one is applied last and wins.
    /// </summary>
    private void ApplyTimeZones(System.Collections.Generic.IEnumerable<TimeZoneSettings> zones) { System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<InstrumentFeed>> feedsByKey = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<InstrumentFeed>>(); foreach (InstrumentFeed feed in _securityProvider.GetAllSecurities()) { Utils.Common.Collections.DictionaryExtensions.GetOrAdd<string, System.Collections.Generic.List<InstrumentFeed>>((System.Collections.Generic.IDictionary<string, System.Collections.Generic.List<InstrumentFeed>>)feedsByKey, feed.ContractKey()).Add(feed); } foreach (TimeZoneSettings zone in zones) { System.Collections.Generic.List<InstrumentFeed> feeds; if (feedsByKey.TryGetValue(zone.Target, out feeds)) { foreach (InstrumentFeed target in feeds) { target.TimeZone = zone.TimeZone; } } } }

    /// <summary>
    /// The catalog starts from no source zones.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<TimeZoneSettings> GetSourceZones() => System.Array.Empty<TimeZoneSettings>();

    /// <summary>
    /// The zones are materialized once so that the base class and ApplyTimeZones see the same items
    /// from a single enumeration.
    /// </summary>
    public override void SetTimeZones(System.Collections.Generic.IEnumerable<TimeZoneSettings> zones) { TimeZoneSettings[] array = zones.CastToArray<TimeZoneSettings>(); base.SetTimeZones(array); ApplyTimeZones(array); }

    public void Refresh() { }
}
