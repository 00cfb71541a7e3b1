/*
 * Drives a chart panel that sets how many days of data to load and lists the chart's drawing
 * objects. The constructor seeds DaysCount from the host chart's time-frame parameters.
 * ApplyCommand writes DaysCount back as a custom day count and applies it to the chart view.
 * CreateProblems can add a recommended day count, computed from bar width and canvas width.
 * Applying that recommendation sets DaysCount and then reuses the same apply path. Dispose removes
 * this panel's drawing-object count from the page total.
 */
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using System.Windows.Input;
using static Utils.Common.StringExtensions;
using Utils.Common;

internal sealed class TimeFramePanelViewModel : LayoutPanelViewModel
{
    #region Fields

    private readonly WorkspaceManagerViewModel _page;
    private readonly ChartPanelViewModel2 _pageHost;
    private DrawingObjectsViewModel2? _drawingObjects;
    private int _daysCount;

    private readonly ICommand _applyCommand;

    #endregion

    #region Constructors

    public TimeFramePanelViewModel(WorkspaceManagerViewModel page, WorkspaceLayoutViewModel2 root, PanelViewModel panel, ChartPanelViewModel2 pageHost, IConnectorSettingsCollection connectorSettings) : base(page, root, panel, connectorSettings)
    {
        _page = page ?? throw new ArgumentNullException(nameof(page));
        _pageHost = pageHost ?? throw new ArgumentNullException(nameof(pageHost));

        // Enumerating GetItems here is what assigns _drawingObjects.
        ItemsSource = new DXObservableCollection<IDrawingObjectItem>(GetItems(pageHost));
        // IsExpanded becomes null rather than false when there are no items.
        IsExpanded = ItemsSource.Any() ? true : null;

        var parameters = _pageHost.Core.Parameters.TimeFrame;
        if (null != parameters)
        {
            // For example, with LoadCustomDaysCount true and CustomDaysCount 30, DaysCount starts
            // at 30; otherwise it takes the period's default.
            DaysCount = parameters.LoadCustomDaysCount ? parameters.CustomDaysCount : parameters.PeriodParameters.DefaultDaysToLoad;
        }

        _applyCommand = new DelegateCommand<KeyEventArgs>(OnApplyCommand);
    }

    #endregion

    #region Properties

    public int DaysCount
    {
        get => _daysCount;
        set => SetProperty(ref _daysCount, value);
    }

    #endregion

    #region Methods

    private IEnumerable<IDrawingObjectItem> GetItems(ChartPanelViewModel2 chart)
    {
        // The view model is created before the emptiness check, so _drawingObjects is set even
        // when no item is yielded.
        _drawingObjects = new DrawingObjectsViewModel2(_page, this, chart).SetParentViewModel(this);

        if (!chart.Core.Engine.DrawingObjects.GetCachedObjects().Any())
            yield break;

        yield return _drawingObjects;
    }

    private Task OnApplyRecommendation()
    {
        // The validity flag is ignored because this handler is attached only to a fix that
        // CreateProblems yields when valid.
        var (days, _) = CalculateDaysCount();

        DaysCount = days;

        // Passing null skips the Enter-key filter, so the change is applied at once.
        OnApplyCommand(null);

        return Task.FromResult(true);
    }

    private (int days, bool valid) CalculateDaysCount()
    {
        var chart = (ChartPanelViewModel2)Panel.DataContext;

        var parameters = chart.Core.Parameters;
        var timeFrame = parameters.TimeFrame;
        var daysToLoad = ChartLinkExtensions.GetDaysToLoad(timeFrame);
        var numOfBars = (double)parameters.BarsWidth;
        // A width of 1024 is used when the chart has no view yet.
        var canvasWidth = chart.View?.GetChartSize().Width ?? 1024;

        return ChartLinkExtensions.ComputeBarCount(timeFrame, numOfBars, canvasWidth, daysToLoad);
    }

    public override void Dispose()
    {
        base.Dispose();

        _page.TotalDrawingObjects -= _drawingObjects?.Count ?? 0;
    }

    protected override IEnumerable<FixItemViewModel> CreateProblems()
    {
        foreach (var problem in base.CreateProblems())
            yield return problem;

        var (days, valid) = CalculateDaysCount();
        var daysToLoad = ChartLinkExtensions.GetDaysToLoad(((ChartPanelViewModel2)Panel.DataContext).Core.Parameters.TimeFrame);

        // If the result is not valid, no recommendation is added, but the base problems have
        // already been yielded.
        if (!valid)
            yield break;

        yield return new FixItemViewModel(
            EmbeddedStringLoader.Lookup(1805255326),
            Strings.RecommendationsChartLoadDays.Put(daysToLoad, days),
            OnApplyRecommendation);
    }

    public ICommand ApplyCommand => _applyCommand;

    private void OnApplyCommand(KeyEventArgs? e)
    {
        // Only Enter applies the change from a key event, and every other key is ignored.
        if (e is not null && e.Key != System.Windows.Input.Key.Enter) return;

        var parameters = _pageHost.Core.Parameters.TimeFrame!;
        parameters.LoadCustomDaysCount = true;
        parameters.CustomDaysCount = DaysCount;
        _pageHost.View?.ApplyTimeFrame(parameters);
        // Problems are refreshed so that the recommendation reflects the newly applied day count.
        RefreshProblems(true);
    }

    #endregion
}
