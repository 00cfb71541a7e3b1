/*
 * Acts as a Forex step in a setup interview whose own work is limited to producing the next page.
 * The constructor rejects any null dependency, hides Cancel and shows Skip. ValidateAsync always
 * succeeds and Handle leaves the interview data unchanged. TryGetOldPage ignores OldGeneratedPage:
 * every call builds a new ConnectorSetupViewModel2 for the Forex market type from the
 * constructor's dependencies and returns true.
 */
using BRARIVIA.Localization;
using BRARIVIA.Platform.ViewModels.Interviews.SetupWorkspace;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;

sealed class ForexSetupViewModel : InterviewHandlerBase, IPageRecycler {

  readonly IRecommendedTemplateSource templateSource;
  readonly IConnectorSettingsCollection connectorSettings;
  readonly IConnectorManager connectorManager;
  readonly IItemCollectionHandler itemCollectionHandler;
  readonly IAmplitudeService amplitudeService;
  IAmplitudeService? assignedAmplitudeService;

  /// <summary>
  /// Separate from the amplitudeService field; the generated page receives the constructor's
  /// service, not this one.
  /// </summary>
  public IAmplitudeService? AmplitudeService {
    get => this.assignedAmplitudeService;
    set {
      this.assignedAmplitudeService = value;
    }
  }

  public ForexSetupViewModel(IRecommendedTemplateSource templateSource,
    IConnectorSettingsCollection connectorSettings,
    IConnectorManager connectorManager,
    IItemCollectionHandler itemCollectionHandler,
    IAmplitudeService amplitudeService) {

    if (templateSource is null) {
      throw new ArgumentNullException(nameof(templateSource));
    }
    if (connectorSettings is null) {
      throw new ArgumentNullException(nameof(connectorSettings));
    }
    if (connectorManager is null) {
      throw new ArgumentNullException(nameof(connectorManager));
    }
    if (itemCollectionHandler is null) {
      throw new ArgumentNullException(nameof(itemCollectionHandler));
    }
    if (amplitudeService is null) {
      throw new ArgumentNullException(nameof(amplitudeService));
    }
    this.templateSource = templateSource;
    this.connectorSettings = connectorSettings;
    this.connectorManager = connectorManager;
    this.itemCollectionHandler = itemCollectionHandler;
    this.amplitudeService = amplitudeService;
    this.ShowCancel = false;
    this.Title = Strings.Forex;
    this.ShowSkip = true;
  }

  public override Task<bool> ValidateAsync(object parameter) {
    return Task.FromResult(true);
  }

  public override void Handle(InterviewData data) {
  }
  WizardPageViewModel? oldPage;
  public WizardPageViewModel? OldGeneratedPage {
    get => this.oldPage;
    set => this.oldPage = value;
  }
  public bool TryGetOldPage(out WizardPageViewModel page) {
    // A new page on every call, so no state carries over from earlier pages.
    page = new ConnectorSetupViewModel2(MarketTypes.Forex, this.templateSource, this.connectorSettings, this.connectorManager, this.itemCollectionHandler, this.amplitudeService);
    return true;
  }
}
