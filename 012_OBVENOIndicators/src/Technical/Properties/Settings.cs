namespace OBVENO.Indicators;

/// <summary>
/// The part's application settings, as TradingDepthOfMarket.NestedTypes.cs names them (MySettings); it keeps none yet.
/// </summary>
internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
{
    private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

    public static Settings Default => defaultInstance;
}
