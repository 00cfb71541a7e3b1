/*
 * Wraps a docking panel as a dialog page, passing the panel's SkipLoadType to the base and
 * carrying settable instrument and connector name strings.
 */
using System;
using BRARIVIA.Core;
using BRARIVIA.Docking.ViewModels.Panels;

internal sealed class PanelConnectorBinding : DialogPageViewModel
{
    private readonly IPanelViewModel _panel;

    public PanelConnectorBinding(IPanelViewModel panel)
        : base(panel.SkipLoadType)
    {
        _panel = panel ?? throw new ArgumentNullException(nameof(panel));
    }

    public IPanelViewModel Panel => _panel;

    public string Instrument { get; set; }

    public string ConnectorName { get; set; }
}
