/*
 * Holds one futures position from the "result" array of FtxPositionsResponse as Newtonsoft maps
 * it. The attribute on each property gives its JSON field.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

/// <summary>
/// One futures position of the account, as the positions request gives it.
/// </summary>
public class FtxPosition
{
    [Newtonsoft.Json.JsonProperty("future")]
    public string Future { get; set; }
    /// <summary>
    /// A plain decimal, so an absent field leaves 0. The fields below are nullable, so null there
    /// marks a value the reply did not give.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("netSize")]
    public decimal NetSize { get; set; }
    [Newtonsoft.Json.JsonProperty("recentAverageOpenPrice")]
    public decimal? RecentAverageOpenPrice { get; set; }
    [Newtonsoft.Json.JsonProperty("recentPnl")]
    public decimal? RecentPnl { get; set; }
    [Newtonsoft.Json.JsonProperty("estimatedLiquidationPrice")]
    public decimal? EstimatedLiquidationPrice { get; set; }
    [Newtonsoft.Json.JsonProperty("collateralUsed")]
    public decimal? CollateralUsed { get; set; }
    [Newtonsoft.Json.JsonProperty("maintenanceMarginRequirement")]
    public decimal? MaintenanceMarginRequirement { get; set; }
    [Newtonsoft.Json.JsonProperty("initialMarginRequirement")]
    public decimal? InitialMarginRequirement { get; set; }
}
