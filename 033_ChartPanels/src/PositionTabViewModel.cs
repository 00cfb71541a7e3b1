using ChartPanels;

/// <summary>
/// The positions panel's built-in templates, the ones the platform installs in the positions
/// templates folder; the favourites list starts with them.
/// </summary>
internal static class PositionTabViewModel
{
    public static readonly ITemplate GimmeTemplate = new ITemplate { Name = EmbeddedStringLoader.Lookup(1805385207) };

    public static readonly ITemplate StopLossTemplate = new ITemplate { Name = EmbeddedStringLoader.Lookup(1805385136) };

    public static readonly ITemplate TakeProfitTemplate = new ITemplate { Name = EmbeddedStringLoader.Lookup(1805385331) };
}
