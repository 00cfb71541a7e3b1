namespace SyveFen.Indicators.other;

/// <summary>
/// A panel of its own under the price panel; the chart draws no value labels of it on the price axis.
/// </summary>
public class SeparatePanel : Panel
{
}

/// <summary>
/// The panel that holds the price text labels; the chart draws no value labels of it on the price axis.
/// </summary>
public class PriceTextLabels : Panel
{
}
