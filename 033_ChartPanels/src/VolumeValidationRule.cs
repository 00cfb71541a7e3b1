/*
 * Starts a chart trader with volume 1 and the model's security selected. It reports a localized
 * minimum-volume message while Volume is below 1.
 */
using ChartPanels;
using BRARIVIA.Localization;
using Utils.Common;

internal sealed class VolumeValidationRule : ChartTraderViewModel
{
    private readonly ChartTrader2 _model;

    public VolumeValidationRule(ChartPanelViewModel2 chartPanel, ChartViewModel chart, ChartTrader2 model)
        : base(chartPanel, chart, model)
    {
        Volume = MinimumVolume;
        _model = model;
        SelectedSecurity = model.Security;
    }

    private const decimal MinimumVolume = 1;

    protected override string GetValidationMessage()
    {
        if (Volume >= MinimumVolume)
            return string.Empty;

        // The literal 1 matches MinimumVolume. For example, a Volume of 0.5 returns this message,
        // while 1 returns empty.
        return Strings.MinimumVolumeValueFormat.Put(1);
    }

    protected override void OnDisposing(bool disposing)
    {
        base.OnDisposing(disposing);
    }
}
