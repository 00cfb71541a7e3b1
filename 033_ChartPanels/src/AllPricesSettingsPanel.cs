using System;
using ChartPanels;
using Utils.Common.Serialization;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Platform.Settings.AllPrices;

#nullable enable

/// <summary>
/// Settings panel that opens the all prices view.
/// </summary>
internal sealed class AllPricesSettingsPanel : SettingsPanelBase<AllPricesSettings>
{
    public AllPricesSettingsPanel(IItemExpander d, ISerializer s, Func<string> titleGet)
        : base(d, s, WindowKind.AllPrices, titleGet)
    {
    }

    /// <summary>
    /// Shows the all prices panel with a copy of the given settings.
    /// </summary>
    /// <param name="settings">The settings to copy.</param>
    /// <returns><see langword="true"/> if the panel was shown.</returns>
    protected override bool ApplyTemplate(AllPricesSettings settings)
    {
        // The factory builds a fresh settings object, so edits made in the opened panel do not
        // write back into the settings held by this settings panel.
        string result = this.ShowPanelViewModel<AllPricesViewModel>(() => new AllPricesSettings
        {
            GridLayout = settings.GridLayout,
            EndDate = settings.EndDate,
            StartDate = settings.StartDate,
            SelectedDatePeriod = settings.SelectedDatePeriod,
            PriceScale = settings.PriceScale,
        }, null, null);

        // Success means a non-blank result; a null, empty or whitespace-only string counts as not
        // shown.
        return result != null && !string.IsNullOrWhiteSpace(result);
    }
}
