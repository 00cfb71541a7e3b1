/*
 * Settings panel for SmartTape templates. Applying a template opens a SmartTape view with settings
 * built from that template.
 */
using System;
using ChartPanels;
using Utils.Common.Serialization;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.SmartTape;

internal sealed class SmartTapeSettingsPanel : SettingsPanelBase<SmartTapeSettings>
{
    public SmartTapeSettingsPanel(IItemExpander d, ISerializer s, Func<string> titleGet)
        : base(d, s, WindowKind.SmartTape, titleGet)
    {
    }

    protected override bool ApplyTemplate(SmartTapeSettings settings)
    {
        // The factory copies columns, alerts, colours, disabled markets, filters, grid layout and
        // interval into a new SmartTapeSettings. Success means ShowPanelViewModel returned a
        // non-blank string.
        var str = this.ShowPanelViewModel<SmartTapeViewModel>(() => new SmartTapeSettings()
        {
            Columns = settings.Columns,
            AlertSettings = settings.AlertSettings,
            ColorSettings = settings.ColorSettings,
            DisabledMarkets = settings.DisabledMarkets,
            FiltersSettings = settings.FiltersSettings,
            GridLayout = settings.GridLayout,
            Interval = settings.Interval,
        });

        return !string.IsNullOrWhiteSpace(str);
    }
}
