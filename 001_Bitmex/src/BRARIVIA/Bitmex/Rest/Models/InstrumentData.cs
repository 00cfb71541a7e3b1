/*
 * Holds one instrument's JSON fields as typed properties; JSON nulls are skipped, so such a
 * property keeps its default.
 */
using System;

using Newtonsoft.Json;

namespace BRARIVIA.Bitmex.Rest.Models;

class InstrumentData
{
    [JsonProperty("symbol", NullValueHandling = NullValueHandling.Ignore)]
    public string Symbol { get; set; }

    [JsonProperty("rootSymbol", NullValueHandling = NullValueHandling.Ignore)]
    public string RootSymbol { get; set; }

    [JsonProperty("state", NullValueHandling = NullValueHandling.Ignore)]
    public string State { get; set; }

    /// <summary>
    /// The JSON field "typ" binds to Type.
    /// </summary>
    [JsonProperty("typ", NullValueHandling = NullValueHandling.Ignore)]
    public string Type { get; set; }

    /// <summary>
    /// Non-nullable decimal: a missing or null lotSize reads as 0, not as absent; the same holds
    /// for tickSize and multiplier.
    /// </summary>
    [JsonProperty("lotSize", NullValueHandling = NullValueHandling.Ignore)]
    public decimal LotSize { get; set; }

    [JsonProperty("tickSize", NullValueHandling = NullValueHandling.Ignore)]
    public decimal TickSize { get; set; }

    /// <summary>
    /// Nullable, so a missing expiry stays null.
    /// </summary>
    [JsonProperty("expiry", NullValueHandling = NullValueHandling.Ignore)]
    public DateTime? Expiry { get; set; }

    [JsonProperty("multiplier", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Multiplier { get; set; }
}
