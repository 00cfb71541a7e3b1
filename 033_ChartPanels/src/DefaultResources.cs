/// <summary>
/// Texts the trade panel's order templates format their descriptions with.
/// </summary>
internal static class DefaultResources
{
    /// <summary>Direction, quantity and instrument of a trade panel order template.</summary>
    public static string TemplateInfoTradePanelOrders => "{0} {1} {2}";
}
