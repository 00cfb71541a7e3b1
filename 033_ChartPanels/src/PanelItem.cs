/*
 * Wraps a docking panel as a tree node for a workspace manager, exposing its name, active state, a
 * display parameter built by the subclass, and a list of fixable problems. The constructor copies
 * state from the panel, subscribes to property changes on the panel's data context to follow
 * display-title updates, and computes the initial problems. Later model changes to IsActive, Title
 * or LastSettings are mirrored onto the node. A LastSettings change rebuilds the display parameter
 * and problems and recomputes the manager's HasProblems flag over all of its items. Disposal
 * removes the data-context subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ChartPanels;
using BRARIVIA.Core;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings;
using Utils.Common;

internal abstract class PanelItem<T> : ModelNodeViewModel<T>, IActivatable2
    where T : IPanelViewModel
{
    /// <summary>
    /// The body calls RefreshDisplayParameter and RefreshProblems, which reach the abstract
    /// CreateDisplayParameter and the virtual CreateProblems. Overrides therefore run before any
    /// derived constructor body has set its fields.
    /// </summary>
    protected PanelItem(WorkspaceManagerViewModel controller, T panel, IConnectorSettingsCollection connector)
        : base(panel)
    {
        if (controller == null)
        {
            throw new ArgumentNullException(nameof(controller));
        }

        if (panel == null)
        {
            throw new ArgumentNullException(nameof(panel));
        }

        if (connector == null)
        {
            throw new ArgumentNullException(nameof(connector));
        }

        _connector = connector;

        Workspace = controller.Workspace;
        Manager = controller;
        Panel = panel;
        IsActive = panel.IsActive;
        // A non-blank DisplayTitle from the data context wins; otherwise the panel's Title is
        // used.
        Name = panel.DataContext is IWithDisplayTitle withDisplayTitle && !withDisplayTitle.DisplayTitle.IsNullOrWhiteSpace()
            ? withDisplayTitle.DisplayTitle
            : $"{panel.Title}";
        // Keeping the subscribed object in a field lets disposal unsubscribe from that same
        // instance.
        _dataContext = panel.DataContext;
        if (_dataContext is INotifyPropertyChanged notifyPropertyChanged)
        {
            notifyPropertyChanged.PropertyChanged += OnPropertyChanged;
        }

        ItemsSource = null;

        ItemType = ViewModelExtensions.GetPanelKind(panel);
        RefreshDisplayParameter();
        // False skips the manager-wide recount; the lines below only ever raise the flag, so
        // constructing an item never clears a flag set by another item.
        RefreshProblems(false);

        if (controller.HasProblems)
        {
            return;
        }

        controller.HasProblems = Problems.Any();
    }


    // For DisplayTitle
    protected virtual void OnPropertyChanged(object sender,
        string propertyName)
    {
        // Unlike the constructor, a blank DisplayTitle is taken as is here; other data-context
        // properties are ignored.
        if (propertyName == nameof(IWithDisplayTitle.DisplayTitle))
        {
            Name = sender is IWithDisplayTitle iWithDisplayTitle
                ? iWithDisplayTitle.DisplayTitle
                : $"{Panel.Title}";
        }
    }


    #region Private Properties

    private readonly IConnectorSettingsCollection _connector;

    #endregion // Private Properties

    #region Public Properties

    public WorkspaceViewModel Workspace { get; }

    public WorkspaceManagerViewModel Manager { get; }

    public IPanelViewModel Panel { get; }

    private bool _IsActive;
    public bool IsActive
    {
        get { return _IsActive; }
        set { SetProperty(ref _IsActive, value); }
    }

    private string _DisplayParameter;
    public string DisplayParameter
    {
        get { return _DisplayParameter; }
        set { SetProperty(ref _DisplayParameter, value); }
    }

    private object _dataContext;

    #endregion // Public Properties

    #region Protected Methods

    /// <summary>
    /// Yields lazily, so the checks run when SyncProblems enumerates the sequence. A panel layout
    /// id is valid if it matches any entry in LayoutsSource or the current layout.
    /// </summary>
    protected virtual IEnumerable<FixItemViewModel> CreateProblems()
    {
        if (!Panel.LayoutId.IsNullOrWhiteSpace())
        {
            if (!Workspace.LayoutsSource.Select(i => i.Id).Concat(new[] { Workspace.CurrentLayout.Id }).Contains(Panel.LayoutId))
            {
                yield return new FixItemViewModel("PanelWithoutLayout",
                    Strings.PanelWithoutLayout,
                    null);
            }
        }

        if (Panel.SkipLoadType.HasFlag(SkipLoadTypes.Instrument))
        {
            var contractSettings = Panel.LastSettings.Parameter as IContractSettings;
            // When Parameter is not IContractSettings, ConnectorId becomes null and the lookup
            // compares each setting Id against null.
            var setting = _connector.Settings.FirstOrDefault(i => i.Id == contractSettings?.ConnectorId);

            // With a matching connector, the message names it as "Name: Type" and the fix action
            // connects it; otherwise the problem offers no action.
            yield return new FixItemViewModel("PanelWithoutInstrument",
                setting != null
                    ? Strings.PanelWithoutInstrumentConnectConnector.Put($"{setting.Name}: {setting.Type}")
                    : Strings.PanelWithoutInstrument,
                setting != null
                    ? new Func<Task>(ConnectSetting)
                    : null);
        }
    }

    protected void RefreshProblems(bool updateHasProblems)
    {
        var collectedProblems = CreateProblems();

        ViewModelExtensions.SyncProblems(Problems, collectedProblems);

        if (!updateHasProblems)
        {
            return;
        }

        // Unlike the constructor path, this recount covers every item of the manager, so it can
        // also clear the flag.
        Manager.HasProblems = ViewModelExtensions.HasAnyProblems<IDrawingObjectItem>(Manager.ItemsSource);
    }

    protected virtual void GenerateDisplayParameter()
    {
        RefreshDisplayParameter();
        RefreshProblems(true);
    }

    #endregion

    #region Private Methods

    private async Task ConnectSetting()
    {
        // The connector is looked up again when the fix runs, so it reflects the settings at that
        // moment.
        var contractSettings = Panel.LastSettings.Parameter as IContractSettings;
        var setting = _connector.Settings.FirstOrDefault(i => i.Id == contractSettings?.ConnectorId);
        var service = this.Resolve<IConnectorManager>();
        await service.ConnectAsync(setting);
    }

    private void OnPropertyChanged(object sender,
        PropertyChangedEventArgs e)
    {
        // Forwards only the property name to the overridable handler.
        OnPropertyChanged(sender, e.PropertyName);
    }

    private void RefreshDisplayParameter()
    {
        DisplayParameter = CreateDisplayParameter();
    }

    #endregion // Private Methods

    #region ItemType

    public override DrawingObjectType ItemType { get; }
    #endregion // ItemType

    #region Protected virtual

    /// <inheritdoc />
    protected override void OnModelPropertyChangedCore(object sender,
        string propertyName)
    {
        base.OnModelPropertyChangedCore(sender,
            propertyName);
        switch (propertyName)
        {
            case nameof(IPanelViewModel.IsActive):
                IsActive = Panel.IsActive;
                break;

            case nameof(IPanelViewModel.Title):
                Name = $"{Panel.Title}";
                break;

            // New settings can change both the shown parameter and the instrument problem, so both
            // are regenerated.
            case nameof(IPanelViewModel.LastSettings):
                GenerateDisplayParameter();
                break;
        }
    }

    /// <inheritdoc />
    protected override void DisposeManaged(bool disposing)
    {
        base.DisposeManaged(disposing);
        // The subscription is only removed on the managed disposal path.
        if (!disposing)
        {
            return;
        }
        if (_dataContext is INotifyPropertyChanged notifyPropertyChanged)
        {
            notifyPropertyChanged.PropertyChanged -= OnPropertyChanged;
        }
    }

    #endregion // Protected virtual

    /// <inheritdoc />
    public override string ToString()
    {
        return Name;
    }

    #region User defined code

    /// <summary>
    /// Supplies the DisplayParameter text and is called during construction and after each
    /// LastSettings change.
    /// </summary>
    protected abstract string CreateDisplayParameter();

    #endregion // User defined code
}
