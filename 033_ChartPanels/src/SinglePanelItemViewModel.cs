/*
 * Lists one single panel in the workspace manager with a visibility flag, a visible or hidden
 * caption and a command that toggles the panel. The flag is copied from the panel at construction
 * and again whenever the model reports an IsVisible change, and the caption is rebuilt after each
 * copy.
 */
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;

internal sealed class SinglePanelItemViewModel : PanelItem<ISinglePanelViewModel>, IVisibilityToggle
{
    private readonly ISinglePanelViewModel _panel;
    private bool _isVisible;
    private readonly ICommand _showHideCommand;

    public SinglePanelItemViewModel(WorkspaceManagerViewModel workspaceManager, ISinglePanelViewModel panel, IConnectorSettingsCollection connectorSettings)
        : base(workspaceManager, panel, connectorSettings)
    {
        _panel = panel;
        // The flag is set first because CreateDisplayParameter reads it.
        IsVisible = panel.IsVisible;
        DisplayParameter = CreateDisplayParameter();
        _showHideCommand = new DelegateCommand(ExecuteShowHide);
    }

    protected override string CreateDisplayParameter()
    {
        return IsVisible ? Strings.ModuleVisible : Strings.ModuleHidden;
    }

    protected override void OnModelPropertyChangedCore(object sender, string propertyName)
    {
        base.OnModelPropertyChangedCore(sender, propertyName);

        if (propertyName == nameof(IsVisible))
        {
            IsVisible = _panel.IsVisible;
            DisplayParameter = CreateDisplayParameter();
        }
    }

    public bool IsVisible
    {
        get => _isVisible;
        set => SetProperty(ref _isVisible, value, nameof(IsVisible));
    }

    public void Toggle()
    {
        // Toggling goes through the workspace, so IsVisible changes here only after the panel
        // reports its new state.
        Workspace.ShowHideSinglePanel(_panel);
    }

    public ICommand ShowHideCommand => _showHideCommand;

    private void ExecuteShowHide()
    {
        Toggle();
    }
}
