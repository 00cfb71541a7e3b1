/*
 * Settings menu item for SmartDOM panels. Applying a saved template opens a SmartDomViewModel
 * panel seeded with a new SmartDOMSettings copied from the template, and also passes the
 * template's FloatSize as the panel parameter.
 */
using System;
using ChartPanels;
using Utils.Common.Serialization;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.SmartDOM;

internal sealed class SmartDomSettingsMenuItem : SettingsPanelBase<SmartDOMSettings>
{
    public SmartDomSettingsMenuItem(IItemExpander d, ISerializer s, Func<string> titleGet)
        : base(d, s, WindowKind.SmartDOM, titleGet)
    {
    }

    /// <inheritdoc />
    protected override bool ApplyTemplate(SmartDOMSettings settings)
    {
        // The factory builds a new top-level settings object on each call, so the panel does not
        // get the template instance itself; nested values are assigned as they are.
        var result = this.ShowPanelViewModel<SmartDomViewModel>(
            () => new SmartDOMSettings
                {
                    CanvasSettings = settings.CanvasSettings,
                    Columns = settings.Columns,
                    FloatSize = settings.FloatSize,
                    LimitPrice = settings.LimitPrice,
                    Locked = settings.Locked,
                    SelectedTif = settings.SelectedTif,
                    TradingSettings = settings.TradingSettings
                },
            null,
            new PanelParameter() { FloatSize = settings.FloatSize });

        // A null, empty or whitespace result from ShowPanelViewModel counts as failure.
        return !string.IsNullOrWhiteSpace(result);
    }
}
