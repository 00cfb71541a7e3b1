/*
 * Mutable candle for one contract that reports itself as EntityTypes.Candle and holds open, high,
 * low and close prices, volume split three ways, a tick count and an open-interest range.
 */
using BRARIVIA.Core.Models;

namespace BRARIVIA.Core.Candles;

public class Candle : IEntity
{
    public EntityTypes EntityType => EntityTypes.Candle;

    public Contract Contract { get; set; }
    public DateTime OpenTime { get; set; }
    public DateTime CloseTime { get; set; }
    public decimal OpenPrice { get; set; }
    public decimal HighPrice { get; set; }
    public decimal LowPrice { get; set; }
    public decimal ClosePrice { get; set; }
    public decimal BidVolume { get; set; }
    public decimal AskVolume { get; set; }
    public decimal BetweenVolume { get; set; }
    /// <summary>
    /// Computed rather than stored, so setting any of the three parts changes it.
    /// </summary>
    public decimal Volume => BidVolume + AskVolume + BetweenVolume;

    public int Ticks { get; set; }
    public decimal OpenInterest { get; set; }
    public decimal MinOpenInterest { get; set; }
    public decimal MaxOpenInterest { get; set; }

    /// <summary>
    /// Uses a two-digit year and four fractional-second digits, followed by the prices and the
    /// summed volume.
    /// </summary>
    public override string ToString()
    {
        return $"{OpenTime:yy-MM-dd HH:mm:ss.ffff} " +
               $"O: {OpenPrice} " +
               $"H: {HighPrice} " +
               $"L: {LowPrice} " +
               $"C: {ClosePrice} " +
               $"V: {Volume}";
    }
}
