namespace OBVENO.Indicators.Technical
{
    /// <summary>
    /// How the calbevan area beside the DOM shows the trades: not at all, as the heatmap with the
    /// pace and trade bubbles (FullMode), or as a row of trades drawn as bubbles or rectangles.
    /// </summary>
    public enum CalbeVanVisualTypes
    {
        None,
        FullMode,
        Trades,
        Rectangles,
        Bubbles
    }

    /// <summary>
    /// Which own trades make up the open position's levels: the first still open (FIFO) or the last.
    /// </summary>
    public enum PositionCalculationTypes
    {
        Fifo,
        Lifo,
        FIFO = Fifo
    }

    /// <summary>
    /// The position panel's profit: in money, in percent of the entry, or in ticks (pips: chart steps).
    /// </summary>
    public enum PnLTypes
    {
        Cash,
        Percent,
        Ticks,
        Pip = Ticks
    }

    /// <summary>
    /// The mouse ruler's distance from the mid price.
    /// </summary>
    public enum RulerModes
    {
        None,
        Ticks,
        Percent
    }

    /// <summary>
    /// The heatmap's vertical blur: none, from the row height, or the Smoothing setting.
    /// </summary>
    public enum VerticalSmoothingModes
    {
        None,
        Auto,
        Manual
    }

    /// <summary>
    /// What a mouse press in the trading DOM holds until it is let go.
    /// </summary>
    internal enum MouseSelectedType
    {
        Unknown,
        Splitter,
        Heatmap
    }
}
