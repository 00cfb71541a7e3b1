using System;

/// <summary>
/// A request for the big trades behind cumulative-trade indicators: either the trades of one date
/// or those of a time range whose volume lies between the bounds.
/// </summary>
public sealed class CumulativeTradesRequest
{
    public int RequestId { get; set; }

    public bool GetDataForParticularDate { get; set; }

    public DateTime BeginTime { get; set; }

    public DateTime EndTime { get; set; }

    public decimal MinVolume { get; set; }

    public decimal MaxVolume { get; set; }
}
