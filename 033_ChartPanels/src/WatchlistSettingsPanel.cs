/*
 * Watchlist settings panel that hands its expander, serializer and title getter to the base with
 * WindowKind.Watchlist.
 */
using System;
using ChartPanels;
using Utils.Common.Serialization;
using BRARIVIA.Platform.Settings.Common;

internal sealed class WatchlistSettingsPanel : SettingsPanelBase<WatchlistSettings> {
    public WatchlistSettingsPanel(IItemExpander d, ISerializer s, Func<string> titleGet)
        : base(d, s, WindowKind.Watchlist, titleGet)
    {
    }
}
