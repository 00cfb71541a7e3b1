/// <summary>
/// The order types that the account's features unlock (DialogExtensions2.GetAvailableFeatures).
/// </summary>
internal static class NetTradingPlatformOrderTypes
{
    public const string HwPrdStpMkt = nameof(HwPrdStpMkt);

    public const string HwPrdStpLmt = nameof(HwPrdStpLmt);

    public const string PrdStpLmt = nameof(PrdStpLmt);
}

/// <summary>
/// The account feature that grants each of those order types.
/// </summary>
internal static class FeatureNames
{
    public static string HwPrdStpMkt() => "Profile.Platform.OrderTypes." + NetTradingPlatformOrderTypes.HwPrdStpMkt;

    public static string HwPrdStpLmt() => "Profile.Platform.OrderTypes." + NetTradingPlatformOrderTypes.HwPrdStpLmt;

    public static string PrdStpLmt() => "Profile.Platform.OrderTypes." + NetTradingPlatformOrderTypes.PrdStpLmt;
}
