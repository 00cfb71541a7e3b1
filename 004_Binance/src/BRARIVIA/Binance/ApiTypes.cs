namespace BRARIVIA.Binance
{
    /// <summary>
    /// The exchange's three accounts, each with its own REST and stream addresses.
    /// </summary>
    public enum ApiTypes
    {
        Spot,
        Margin,
        Futures
    }
}
