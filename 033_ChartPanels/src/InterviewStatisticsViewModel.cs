/*
 * Backs one interview page that asks which kinds of market analysis the user is interested in,
 * using ten checkbox flags plus a free-text value. Each flag setter hands the same callback to
 * SetValue, which clears any shown error and re-enables moving on. ValidateAsync either copies
 * every answer into a new InterviewData and sends it to the analytics service, or blocks the page
 * with a localized error when no flag is set.
 */
using BRARIVIA.Localization;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;

internal sealed class InterviewStatisticsViewModel : InterviewHandlerBase
{
    private readonly IAmplitudeService _amplitudeService;
    private bool _footprintClusterCharts;
    private bool _tpoMarketProfiles;
    private bool _calbeVan;
    private bool _marketDepthHeatmap;
    private bool _cotReports;
    private bool _standardTechnical;
    private bool _other;
    private string? _otherValue;
    private bool _delta;
    private bool _priceAction;
    private bool _volumeSpreadAnalysis;

    public bool FootprintClusterCharts
    {
        get => _footprintClusterCharts;
        // Each flag passes AllowNextPageIfNeeded to SetValue as its callback. The callback does
        // not check which flags are set, so unchecking one can also re-enable the page until
        // ValidateAsync checks again.
        set => SetValue(ref _footprintClusterCharts, value, AllowNextPageIfNeeded, nameof(FootprintClusterCharts));
    }
    public bool TPOMarketProfiles
    {
        get => _tpoMarketProfiles;
        set => SetValue(ref _tpoMarketProfiles, value, AllowNextPageIfNeeded, nameof(TPOMarketProfiles));
    }
    public bool CalbeVan
    {
        get => _calbeVan;
        set => SetValue(ref _calbeVan, value, AllowNextPageIfNeeded, nameof(CalbeVan));
    }
    public bool MarketDepthHeatmap
    {
        get => _marketDepthHeatmap;
        set => SetValue(ref _marketDepthHeatmap, value, AllowNextPageIfNeeded, nameof(MarketDepthHeatmap));
    }
    public bool COTReports
    {
        get => _cotReports;
        set => SetValue(ref _cotReports, value, AllowNextPageIfNeeded, nameof(COTReports));
    }
    public bool StandardTechnical
    {
        get => _standardTechnical;
        set => SetValue(ref _standardTechnical, value, AllowNextPageIfNeeded, nameof(StandardTechnical));
    }
    public bool Delta
    {
        get => _delta;
        set => SetValue(ref _delta, value, AllowNextPageIfNeeded, nameof(Delta));
    }
    public bool PriceAction
    {
        get => _priceAction;
        set => SetValue(ref _priceAction, value, AllowNextPageIfNeeded, nameof(PriceAction));
    }
    public bool VolumeSpreadAnalysis
    {
        get => _volumeSpreadAnalysis;
        set => SetValue(ref _volumeSpreadAnalysis, value, AllowNextPageIfNeeded, nameof(VolumeSpreadAnalysis));
    }
    public bool Other
    {
        get => _other;
        set => SetValue(ref _other, value, AllowNextPageIfNeeded, nameof(Other));
    }
    public string? OtherValue
    {
        get => _otherValue;
        set
        {
            // OtherValue gets no callback, so typing text alone neither clears the error nor
            // counts as a selection; only the Other flag does.
            SetValue(ref _otherValue, value, nameof(OtherValue));
        }
    }

    public InterviewStatisticsViewModel(IAmplitudeService amplitudeService)
    {
        _amplitudeService = amplitudeService;
        ShowCancel = false;
    }

    public override Task<bool> ValidateAsync(object _)
    {
        // Passes when at least one of the ten flags is true. OtherValue is not checked, so Other
        // may be set with null text; for example, only Delta true passes and sends the data.
        if (COTReports
            || MarketDepthHeatmap
            || StandardTechnical
            || CalbeVan
            || Other
            || FootprintClusterCharts
            || TPOMarketProfiles
            || Delta
            || PriceAction
            || VolumeSpreadAnalysis)
        {
            // Builds a fresh InterviewData and fills it through Handle, so the analytics event
            // carries this page's answers.
            var data = new InterviewData();
            Handle(data);
            _amplitudeService.SentDataAnalysis(data);
            return Task.FromResult(true);
        }

        // With no flag set, navigation stays blocked and the message is shown; the next flag
        // change clears both through AllowNextPageIfNeeded.
        AllowNext = false;
        ErrorMessage = Strings.SelectOneOptionToContinue;
        return Task.FromResult(false);
    }

    /// <summary>
    /// Copies every flag and the free-text value onto the interview record; ValidateAsync also uses
    /// it to build the analytics payload.
    /// </summary>
    public override void Handle(InterviewData data)
    {
        data.InterestAnalystCOTReports = COTReports;
        data.InterestAnalystMarketDepthHeatmap = MarketDepthHeatmap;
        data.InterestAnalystStandardTechnical = StandardTechnical;
        data.InterestAnalystCalbeVan = CalbeVan;
        data.InterestAnalystOther = Other;
        data.InterestAnalystOtherValue = OtherValue;
        data.InterestAnalystFootprintClusterCharts = FootprintClusterCharts;
        data.InterestAnalystTPOMarketProfiles = TPOMarketProfiles;
        data.InterestAnalystDelta = Delta;
        data.InterestAnalystPriceAction = PriceAction;
        data.InterestAnalystVolumeSpreadAnalysis = VolumeSpreadAnalysis;
    }

    private void AllowNextPageIfNeeded()
    {
        AllowNext = true;
        ErrorMessage = string.Empty;
    }
}
