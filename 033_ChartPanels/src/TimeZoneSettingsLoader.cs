/*
 * Supplies per-exchange time zone settings derived from the securities the security provider
 * knows. GetSourceZones groups all securities by exchange code and builds one zone per code, using
 * the time zone of the group's first security (0 when that value is null), sorted by target.
 * LoadZones takes the zones the base catalog loads and rewrites their target and exchange through
 * a map from each mapped exchange code to the exchange code of the first security in that group. A
 * handler registered in the constructor updates a stored zone's exchange whenever the provider
 * reports a loaded security.
 */
using BRARIVIA.Core;
using BRARIVIA.Platform.Constants;
using BRARIVIA.Platform.Settings;
using BRARIVIA.Platform.Settings.Common;
using System.Collections.Generic;
using System;
using System.Linq;
using Utils.Common.Settings;

sealed class TimeZoneSettingsLoader : SettingsZoneCatalogBase
{
    private readonly ISecurityProvider securityProvider;
    public TimeZoneSettingsLoader(ISecurityProvider securityProvider, SettingsGroup settingsGroup) : base(GroupNames.TimeZoneSettings, settingsGroup)
    {
        if (securityProvider == null)
        {
            throw new ArgumentNullException("quoteFeed");
        }
        this.securityProvider = securityProvider;
        // The handler is registered as soon as the instance exists, so securities loaded later
        // also update the stored zones.
        securityProvider.AddSecurityLoaded(this.OnSecurityLoaded);
    }
    private void OnSecurityLoaded(InstrumentFeed security)
    {
        var exchangeCode = this.GetExchangeCode(security);
        TimeZoneSettings zone;
        this.TryGetZone(exchangeCode, out zone);
        zone.Exchange = this.GetExchangeCode(security);
    }
    protected override IEnumerable<TimeZoneSettings> GetSourceZones()
    {
        var groups = from security in this.securityProvider.GetAllSecurities()
                     group security by this.GetExchangeCode(security);
        var zones = from grouping in groups
                    select new TimeZoneSettings
                    {
                        // Target and Exchange both take the group key, so a freshly built zone
                        // maps an exchange onto itself.
                        Target = grouping.Key,
                        Exchange = grouping.Key,
                        TimeZone = (grouping.FirstOrDefault()?.TimeZone ?? 0)
                    };
        var ordered = from c in zones
                      orderby c.Target
                      select c;
        return ordered;
    }
    protected override IEnumerable<TimeZoneSettings> LoadZones()
    {
        var baseZones = base.LoadZones();
        var exchangeMap = new Dictionary<string, string>();
        // GroupBy yields each mapped code once, so the Add in the loop below never meets a
        // duplicate key.
        var targets = from security in this.securityProvider.GetAllSecurities()
                      group security by security.ExchangeCodeMapped() into grouping
                      select new
                      {
                          grouping.Key,
                          Exchange = this.GetExchangeCode(grouping.First())
                      };
        foreach (var concreteTarget in targets)
        {
            exchangeMap.Add(concreteTarget.Key, concreteTarget.Exchange);
        }
        // The query is deferred, so MapExchange runs every time the returned sequence is
        // enumerated.
        var zones = from c in baseZones
                    select MapExchange(c, exchangeMap);
        return zones;
    }
    /// <summary>
    /// With a map of "A" to "B", a zone whose Target is "A" gets Target and Exchange "B"; a zone
    /// whose target is not in the map is returned unchanged.
    /// </summary>
    private static TimeZoneSettings MapExchange(TimeZoneSettings zone, Dictionary<string, string> exchangeMap)
    {
        string exchange;
        if (exchangeMap.TryGetValue(zone.Target, out exchange))
        {
            zone.Target = exchange;
            zone.Exchange = exchange;
        }
        return zone;
    }
}
