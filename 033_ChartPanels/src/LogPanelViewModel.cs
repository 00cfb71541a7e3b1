/*
 * A view model for one chart marker. It exposes the marker's fields as bindable properties and has
 * a command that activates the chart panel named by the marker. Setting Model copies the caption,
 * instrument, time, layout id, colours and message into the Mapping properties, and each of those
 * raises its own change notification. Setting Layout copies its name into LayoutName. The
 * activation command looks up the panel by PanelId in the session's active workspace each time it
 * is queried or run.
 */
using System;
using System.Linq;
using System.Windows.Media;
using BRARIVIA.Attributes;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Layouts;
using BRARIVIA.Docking.Providers;
using Utils.Common.Logging;

internal sealed class LogPanelViewModel : LoggerSourceViewModelBase
{
    [NotNull]
    private readonly ISession _session;

    private string _chartPanelId;

    private string _instrument;

    private DateTime _time;

    private LayoutViewModel _layout;

    private string _layoutId;

    private string _message;

    private Color _background;

    private Color? _foreground;

    private string _layoutName;

    private ChartMarker _model;

    internal LogPanelViewModel([NotNull] ChartMarker model, [NotNull] ISession session)
    {
        if (model == null)
        {
            throw new ArgumentNullException(nameof(model));
        }

        if (session == null)
        {
            throw new ArgumentNullException(nameof(session));
        }

        _session = session;
        // Assigning through the property, not the field, runs the copy callback. Because the field
        // starts null and model is non-null, every mapped property is filled before the
        // constructor returns.
        Model = model;
        ActivatePanelCommand = new Utils.Xaml.DelegateCommand(OnActivatePanel, OnCanActivatePanel);
    }

    [Mapping]
    public string PanelId
    {
        get => _chartPanelId;
        set => SetProperty(ref _chartPanelId, value);
    }

    [Mapping]
    public string Instrument
    {
        get => _instrument;
        set => SetProperty(ref _instrument, value);
    }

    [Mapping]
    public DateTime Time
    {
        get => _time;
        set => SetProperty(ref _time, value);
    }

    public LayoutViewModel Layout
    {
        get => _layout;
        // LayoutName follows the layout's name only when Layout changes. A null layout clears it.
        set => SetProperty(ref _layout, value, nameof(Layout), () => LayoutName = value?.Name);
    }

    public string LayoutName
    {
        get => _layoutName;
        set => SetProperty(ref _layoutName, value);
    }

    [Mapping]
    public string LayoutId
    {
        get => _layoutId;
        set => SetProperty(ref _layoutId, value);
    }

    [Mapping]
    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    [Mapping]
    public Color Background
    {
        get => _background;
        set => SetProperty(ref _background, value);
    }

    [Mapping]
    public Color? Foreground
    {
        get => _foreground;
        set => SetProperty(ref _foreground, value);
    }

    public ChartMarker Model
    {
        get => _model;
        set => SetProperty(ref _model, value, nameof(Model),
            () =>
            {
                PanelId = value?.Caption;
                Instrument = value?.Instrument;
                // A null model gives the current local time, not a default DateTime.
                Time = value?.Time ?? DateTime.Now;
                LayoutId = value?.LayoutId;
                // A null model, or one with no background, gives a Transparent background.
                Background = value?.Background ?? Colors.Transparent;
                var fg = value?.Foreground;
                // A fully transparent foreground, with alpha 0, is stored as null. For example,
                // #00FFFFFF becomes null, while #80FFFFFF is kept.
                Foreground = fg.HasValue && fg.Value.A > 0
                    ? fg
                    : null;
                Message = value?.Message;
            });
    }

    [NotNull]
    public System.Windows.Input.ICommand ActivatePanelCommand { get; }

    private bool OnCanActivatePanel()
    {
        // Returns false, which disables the command, when there is no active workspace, no panel
        // with a matching Id, or the panel is not visible.
        return _session.ActiveWorkspace?.ActualPanelsSource.FirstOrDefault(p => p.Id == PanelId)?.IsVisible ?? false;
    }

    private void OnActivatePanel()
    {
        // The panel is looked up again here. If none matches PanelId, nothing happens.
        var panel = _session.ActiveWorkspace?.ActualPanelsSource.FirstOrDefault(p => p.Id == PanelId);
        panel?.Activate();
    }
}
