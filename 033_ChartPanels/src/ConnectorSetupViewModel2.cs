/*
 * A setup-wizard page where the user says whether they already have a trading connector and, if
 * so, picks its type from templates filtered and ranked by market. ValidateAsync runs on leaving
 * the page. When a connector is chosen, it creates settings from the selected type and asks for
 * confirmation. TryGetOldPage then builds the next page from the stored settings, so it depends on
 * ValidateAsync having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DevExpress.Mvvm;

using BRARIVIA.Core;
using BRARIVIA.Localization;
using BRARIVIA.Platform.ViewModels.Interviews.SetupWorkspace;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;

internal sealed class ConnectorSetupViewModel2 : InterviewHandlerBase, IPageRecycler
{
    private readonly CaseInsensitiveStringComparer comparer;
    private readonly IConnectorSettingsCollection connectorSettingsCollection;
    private readonly IConnectorManager connectorManager;
    private readonly IItemCollectionHandler itemCollectionHandler;
    private readonly IAmplitudeService amplitudeService;
    private IConnectorSettings connectorSettings;
    private ConnectorDescriptor selectedType;
    private bool hasConnector;

    public ConnectorSetupViewModel2(MarketTypes marketType, IRecommendedTemplateSource templateSource,
        IConnectorSettingsCollection connectorSettingsCollection, IConnectorManager connectorManager,
        IItemCollectionHandler itemCollectionHandler, IAmplitudeService amplitudeService)
    {
        // The template source is only read here to build the list and is not kept.
        if (templateSource == null)
            throw new ArgumentNullException(nameof(templateSource));

        this.connectorSettingsCollection = connectorSettingsCollection ?? throw new ArgumentNullException(nameof(connectorSettingsCollection));
        this.connectorManager = connectorManager ?? throw new ArgumentNullException(nameof(connectorManager));
        this.itemCollectionHandler = itemCollectionHandler ?? throw new ArgumentNullException(nameof(itemCollectionHandler));
        this.amplitudeService = amplitudeService;
        comparer = new CaseInsensitiveStringComparer();
        MarketType = marketType;

        // The connectors offered for the market, best ranked first; the first is preselected.
        var filter = GetCorrectMarketFilter(marketType);
        // Templates whose name is missing from the filter are dropped. For MOEX, a Transaq
        // template (rank 1) is listed before IQFeed (rank 3). Any market other than the two
        // handled ones gets an empty filter, so this array is empty and SelectedType becomes null.
        ConnectorTypesSource = templateSource.GetTemplates()
            .Where(x => filter.ContainsKey(x.Name))
            .OrderBy(x => filter[x.Name])
            .ToArray();
        SelectedType = ConnectorTypesSource.FirstOrDefault();
    }

    public bool HasConnector
    {
        get => hasConnector;
        set => SetValue(ref hasConnector, value);
    }

    public ConnectorDescriptor[] ConnectorTypesSource { get; }

    public ConnectorDescriptor SelectedType
    {
        get => selectedType;
        set => SetValue(ref selectedType, value);
    }

    public MarketTypes MarketType { get; }

    /// <summary>
    /// Maps connector names to their rank for a market; lower numbers are shown first. The
    /// dictionary uses the field comparer, so lookups in the constructor use its matching rules for
    /// names.
    /// </summary>
    private Dictionary<string, int> GetCorrectMarketFilter(MarketTypes marketType)
    {
        return marketType switch
        {
            MarketTypes.USEUFutures => new(comparer)
            {
                { "Rithmic", 1 },
                { "Tradovate", 2 },
                { "IQFeed", 3 },
                { "InteractiveBrokers", 4 },
                { "Transaq", 5 },
                { "FidelityFutures", 6 },
                { "Rithmic[Beta]", 7 },
                { "Rithmic[MKT]", 8 },
                { "Tradovate[Beta]", 9 },
                { "Tradovate[MKT]", 10 },
                { "TradingTechnologies", 11 }
            },
            MarketTypes.MOEX => new(comparer)
            {
                { "Transaq", 1 },
                { "Obveno", 2 },
                { "IQFeed", 3 },
                { "MoexMicexModel", 4 },
                { "UniStream", 5 },
                { "Rithmic", 6 },
                { "InteractiveBrokers", 7 }
            },
            _ => new(comparer)
        };
    }

    /// <summary>
    /// Without a connector, the page records the no-account event for the market and lets the
    /// wizard advance. Otherwise it creates new settings from the selected type, which is null when
    /// nothing is selected. Advancing then depends on the confirmation dialog: a false result keeps
    /// the user on this page.
    /// </summary>
    public override Task<bool> ValidateAsync(object args)
    {
        if (!HasConnector)
        {
            amplitudeService.NoTradingAccount(
                MarketType.ToString());
            return Task.FromResult(true);
        }

        // Stored in a field because TryGetOldPage passes these same settings to the next page.
        connectorSettings = SelectedType?.CreateSettings();

        if (!DialogExtensions2.ConfirmConnectorSettings(itemCollectionHandler,
                this.GetService<DevExpress.Mvvm.IDialogService>(Strings.Connections),
                connectorSettings, this))
            return Task.FromResult(false);
        return Task.FromResult(true);
    }

    public override void Handle(InterviewData interviewData)
    {
    }

    #region IPageRecycler

    public WizardPageViewModel OldGeneratedPage { get; set; }

    /// <summary>
    /// Always reports success, so the next page is rebuilt from current state on every call. With a
    /// connector, it gets a setup page seeded with the settings from the last ValidateAsync and the
    /// same market type. Without one, it gets the instructions page.
    /// </summary>
    public bool TryGetOldPage(out WizardPageViewModel page)
    {
        if (HasConnector)
        {
            page = new ConnectorSetupViewModel(connectorSettings,
                connectorSettingsCollection,
                connectorManager,
                amplitudeService);
            ((ConnectorSetupViewModel)page).MarketType = MarketType;
        }
        else
        {
            page = new InstructionsViewModel();
        }

        return true;
    }

    #endregion
}
