/*
 * View model for an education screen that loads localized section records from the loader for the
 * current UI culture and stores them in SectionsSource through SetValue. Every time the screen is
 * shown it records an analytics event, but it starts the load only on the first show. Refreshing
 * the title reloads the sections for whatever culture is current at that moment.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ChartPanels;
using BRARIVIA.Localization;
using BRARIVIA.SystemStatistics;
using BRARIVIA.SystemStatistics.Amplitude;
using Utils.Common.Logging;

internal sealed class EducationViewModel : TitledViewModel
{
    private readonly ILocalizationLoader eduProv;
    private readonly IAmplitudeService analytics;
    private ItemRecord[]? sectionsSource;
    /// <summary>
    /// Set on the first OnShown so the initial load starts once; later shows only record analytics.
    /// </summary>
    private bool activated;

    public EducationViewModel(string id, Func<string> titleGetter, ILocalizationLoader eduProv, IAmplitudeService analytics)
        : base(id, titleGetter)
    {
        this.eduProv = eduProv ?? throw new ArgumentNullException(nameof(eduProv));
        this.analytics = analytics ?? throw new ArgumentNullException(nameof(analytics));
    }

    /// <summary>
    /// Gets or sets sections data source
    /// </summary>
    /// <value>Education sections source</value>
    public ItemRecord[]? SectionsSource
    {
        get => sectionsSource;
        set => SetValue(ref sectionsSource, value);
    }

    /// <inheritdoc />
    public override void OnShown()
    {
        base.OnShown();
        analytics.OpenedEducation();
        if (activated)
            return;
        activated = true;
        // The task is discarded, so errors never surface here; RetryDataAsync catches and logs
        // them itself.
        _ = RetryDataAsync();
    }

    /// <inheritdoc />
    public override void RefreshTitle()
    {
        base.RefreshTitle();
        _ = RetryDataAsync();
    }

    /// <summary>
    /// gets command to open education item
    /// </summary>
    public ICommand OpenCommand { get; }

    /// <summary>
    /// Loads education sections.
    /// </summary>
    /// <returns>Awaitable task</returns>
    private async Task<bool> RetryDataAsync()
    {
        try
        {
            // CurrentUICulture is read at call time and no cancellation token is passed; if
            // loading throws, SectionsSource keeps its previous value.
            SectionsSource = await eduProv.LoadLocalizationsAsync(System.Globalization.CultureInfo.CurrentUICulture, default);
            return true;
        }
        catch (Exception exc)
        {
            this.LogError("Failed to stop terminal", exc);
            return false;
        }
    }

    /// <summary>
    /// A null item cannot be opened.
    /// </summary>
    private bool CanExecuteOpen(ContentItem? parameter) => parameter != null;

    private void ExecuteOpen(ContentItem? parameter)
    {
        // The story event is recorded even when Url is null, with title and url possibly null; a
        // link is opened only when Url is present.
        analytics.OpenedEducationStory(new EducationStoryData(parameter?.Title, parameter?.Url));
        if (parameter?.Url is { } url)
            NetworkHelper.OpenLink(url, false);
    }
}
