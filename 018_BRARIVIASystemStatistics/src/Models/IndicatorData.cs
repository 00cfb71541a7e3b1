/*
 * Statistic record naming an indicator and its instrument, written through TraceIndicator with the
 * Indicator statistic type.
 */
using Utils.Common.SystemStatistics;

namespace BRARIVIA.SystemStatistics.Models;

public class IndicatorData : ClientDataBase
{
    private string? _Name;
    private string? _Instrument;

    public string? Name
    {
        get => _Name;
        set => _Name = value;
    }

    public string? Instrument
    {
        get => _Instrument;
        set => _Instrument = value;
    }
}
