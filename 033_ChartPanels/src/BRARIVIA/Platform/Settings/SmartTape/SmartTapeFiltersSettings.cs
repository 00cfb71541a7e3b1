/*
 * Holds the tape's filter thresholds as plain decimals with no range checks; every value starts at
 * zero except cumulative ticks, which the constructor turns on.
 */
namespace BRARIVIA.Platform.Settings.SmartTape;

public class SmartTapeFiltersSettings
{
    public bool ShowCumulativeTicks { get; set; }

    public decimal MinFilter { get; set; }

    public decimal MaxFilter { get; set; }

    public decimal MinPrintFilter { get; set; }

    public decimal MaxPrintFilter { get; set; }

    public decimal MinAsk { get; set; }

    public decimal MinBid { get; set; }

    public SmartTapeFiltersSettings()
    {
        ShowCumulativeTicks = true;
    }
}
