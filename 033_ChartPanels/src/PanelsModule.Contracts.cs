using System.Linq;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Platform.Settings;

public sealed partial class PanelsModule
{
    /// <summary>
    /// Picks the one instrument of a new panel and writes its identifier into the settings, as the
    /// watchlist's picker does for its instruments. It returns true when the panel should be opened.
    /// </summary>
    private bool ShowSelectContractsDialog<TSettings>(IShowPanelConfig config, TSettings settings)
        where TSettings : class, IContractSettings
    {
        // A panel opened with a parameter already attached keeps it and shows no picker.
        if (config.Parameter is not null)
            return true;

        var dialogResult = ShowSelectContractsDialog(config, new SelectionOptions());
        var contract = dialogResult.IsOk ? dialogResult.Result?.FirstOrDefault() : null;
        if (contract is null)
            return false;

        settings.SetContractIdentifier(contract.Identifier);
        return true;
    }
}
