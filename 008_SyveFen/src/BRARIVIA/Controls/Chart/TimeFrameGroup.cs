/*
 * Pairs a chart type with the list of period settings offered for it. It builds a fresh default
 * setting for that chart type and can copy itself with independent setting objects.
 */
using System;
using System.Collections.ObjectModel;
using SyveFen;

namespace BRARIVIA.Controls.Chart;

public class TimeFrameGroup
{
    private ChartPeriod _chartType;
    private ObservableCollection<BaseTimeFrameValue> _validTimeFrames = new ObservableCollection<BaseTimeFrameValue>();

    public TimeFrameGroup()
    {
    }

    public ChartPeriod ChartType
    {
        get => _chartType;
        set => _chartType = value;
    }

    public ObservableCollection<BaseTimeFrameValue> TimeFrameValues
    {
        get => _validTimeFrames;
        set => _validTimeFrames = value;
    }

    /// <summary>
    /// Ten chart types share PeriodTimeFrame, and time, reversal, cumulative trades and RangeUS
    /// each get their own class. Any other chart type falls back to BaseTimeFrameValue, whose text
    /// is "NoBuildIn". Each call returns a new object.
    /// </summary>
    public BaseTimeFrameValue GetDefaultTimeFrameValue()
    {
        switch (ChartType)
        {
            case ChartPeriod.Tick:
            case ChartPeriod.RangeX:
            case ChartPeriod.RangeZ:
            case ChartPeriod.Range:
            case ChartPeriod.Volume:
            case ChartPeriod.Delta:
            case ChartPeriod.Seconds:
            case ChartPeriod.CalbeVan:
            case ChartPeriod.RangeXV:
            case ChartPeriod.Renko:
                return new PeriodTimeFrame();
            case ChartPeriod.TimeFrame:
                return new MinuteTimeFrame();
            case ChartPeriod.ReversalX:
                return new ReversalTimeFrame();
            case ChartPeriod.CumulativeTrades:
                return new CumulativeTradesTimeFrame();
            case ChartPeriod.RangeUS:
                return new RangeUsTimeFrame();
            default:
                return new BaseTimeFrameValue();
        }
    }

    public override string ToString()
    {
        return ChartType.ToString();
    }

    /// <summary>
    /// The copy gets a new collection holding a Clone of each value, so editing a copied value
    /// leaves the source untouched. Each copied value is still shallow and keeps its source's event
    /// subscribers.
    /// </summary>
    public TimeFrameGroup Clone()
    {
        var result = new TimeFrameGroup
        {
            ChartType = ChartType
        };
        foreach (var timeFrame in TimeFrameValues)
            result.TimeFrameValues.Add(timeFrame.Clone());
        return result;
    }
}
