/*
 * Opens a bid/ask tape panel from a stored settings template. ApplyTemplate gives the
 * panel-opening helper a factory that builds fresh settings from the template, and reports whether
 * an id came back.
 */
using System;
using ChartPanels;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Models.ViewModels;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Platform.Settings.BidAskTape;
using Utils.Common.Serialization;

internal sealed class BidAskTapeTemplatePicker : SettingsPanelBase<BidAskTapeSettings>
{
    public BidAskTapeTemplatePicker(IItemExpander d, ISerializer s, Func<string> titleGet)
        : base(d, s, WindowKind.BidAskTape, titleGet)
    {
    }

    protected override bool ApplyTemplate(BidAskTapeSettings d)
    {
        // Only the six display fields are copied, and they go into a new settings object, so the
        // template instance itself is not handed to the panel.
        string id = this.ShowPanelViewModel<BidAskTapeViewModel>(() => new BidAskTapeSettings
        {
            GridLayout = d.GridLayout,
            Background = d.Background,
            BetweenColor = d.BetweenColor,
            BuyColor = d.BuyColor,
            SellColor = d.SellColor,
            FontSize = d.FontSize
        });

        return id != null && !string.IsNullOrWhiteSpace(id);
    }
}
