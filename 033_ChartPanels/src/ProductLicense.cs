/*
 * Holds license data read by Json.NET, mapping camelCase JSON keys to upgrade and renew flags and
 * to the product plans.
 */
using Newtonsoft.Json;

#nullable enable

internal sealed class ProductLicense
{
    private bool _isUpgradable;

    [JsonProperty("isUpgradable")]
    public bool IsUpgradable
    {
        get => this._isUpgradable;
        set => _isUpgradable = value;
    }

    [JsonProperty("isRenew")]
    public bool IsRenew { get; set; }

    /// <summary>
    /// Nullable, so it may be null when the JSON has no plans.
    /// </summary>
    [JsonProperty("productPlans")]
    public ProductInfo[]? ProductPlans { get; set; }
}
