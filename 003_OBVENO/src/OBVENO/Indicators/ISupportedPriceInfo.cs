namespace OBVENO.Indicators
{
    /// <summary>
    /// A candle's notable price levels, in price units.
    /// </summary>
    public interface ISupportedPriceInfo
    {
        PriceVolumeInfo MaxVolumePriceInfo { get; }

        PriceVolumeInfo MaxAskPriceInfo { get; }

        PriceVolumeInfo MaxBidPriceInfo { get; }

        PriceVolumeInfo MaxPositiveDeltaPriceInfo { get; }

        PriceVolumeInfo MaxNegativeDeltaPriceInfo { get; }
    }
}
