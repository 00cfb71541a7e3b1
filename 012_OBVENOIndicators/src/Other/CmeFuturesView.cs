/*
 * Holds one row of positioning data for a ticker, instrument and report date. The row carries
 * long/short pairs of decimal figures for several participant groups, plus a position total and a
 * trader total. Loader fills lists of these by deserializing JSON with Newtonsoft, so the property
 * names decide which JSON fields bind.
 */
namespace OBVENO.Indicators.Other;

public class CmeFuturesView
{
    public string Ticker { get; set; }
    public string Instrument { get; set; }
    public DateTime ReportDate { get; set; }
    /// <summary>
    /// OiTotal and TradersTotal are stored next to the long/short pairs, and nothing here checks
    /// that the pairs add up to them.
    /// </summary>
    public decimal OiTotal { get; set; }
    /// <summary>
    /// Renaming any of these properties changes which JSON field it binds to, so names must stay
    /// exactly as they are.
    /// </summary>
    public decimal OiNonComercialLong { get; set; }
    public decimal OiNonComercialShort { get; set; }
    public decimal OiCommercialLong { get; set; }
    public decimal OiCommercialShort { get; set; }
    public decimal OiNonReportedLong { get; set; }
    public decimal OiNonReportedShort { get; set; }
    public decimal ProducerLong { get; set; }
    public decimal ProducerShort { get; set; }
    public decimal SwapDealerLong { get; set; }
    public decimal SwapDealerShort { get; set; }
    public decimal ManagedLong { get; set; }
    public decimal ManagedShort { get; set; }
    public decimal DealerLong { get; set; }
    public decimal DealerShort { get; set; }
    public decimal AssertLong { get; set; }
    public decimal AssertShort { get; set; }
    public decimal LeveragedLong { get; set; }
    public decimal LeveragedShort { get; set; }
    /// <summary>
    /// Trader counts are held as decimal, like the position figures.
    /// </summary>
    public decimal TradersTotal { get; set; }
    public decimal TradersNonComercialLong { get; set; }
    public decimal TradersNonComercialShort { get; set; }
    public decimal TradersCommercialLong { get; set; }
    public decimal TradersCommercialShort { get; set; }
    public decimal TradersNonReportedLong { get; set; }
    public decimal TradersNonReportedShort { get; set; }
    public decimal OtherNonCommercialLong { get; set; }
    public decimal OtherNonCommercialShort { get; set; }
}
