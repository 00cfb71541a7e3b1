/*
 * Wraps an IConnectorSettings model in a bindable view model for a connector settings dialog with
 * a default size of 450 by 500. Whenever the model changes, its logo, type name, description and
 * settings types are copied into properties. Models that also implement IConnectorSettingsAction
 * get a visible action button. That button runs the action and reports its message, or any
 * exception, through IMessageBoxService.
 */
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core;
using BRARIVIA.Docking.ViewModels;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

internal class ConnectorSettingsViewModel2 : ModelViewModelBase<IConnectorSettings>, IWithDefaultDialogSize, IConnectorInfo
{
    #region Fields

    private ConnectorSettingsTypes? _settingsTypes;
    private string? _name;
    private string? _description;
    private bool _hasLogo;
    private ImageSource? _logo;
    private Size _defaultDialogSize;
    private bool _settingsActionVisible;
    private string? _settingsActionTitle;
    private readonly ICommand _settingsActionCommand;

    #endregion

    #region Constructors

    public ConnectorSettingsViewModel2()
    {
        // Size takes width then height, so the dialog defaults to 450 wide and 500 high.
        DefaultDialogSize = new(450, 500);

        // The can-execute check reads the current Model each time, so the command is enabled only
        // while the model implements IConnectorSettingsAction.
        _settingsActionCommand = new DelegateCommand(OnSettingsActionCommand, () => Model is IConnectorSettingsAction);
    }

    #endregion

    #region Properties

    public ConnectorSettingsTypes? SettingsTypes
    {
        get => _settingsTypes;
        set => SetValue(ref _settingsTypes, value);
    }

    public string? Name
    {
        get => _name;
        set => SetValue(ref _name, value);
    }

    public string? Description
    {
        get => _description;
        set => SetValue(ref _description, value);
    }

    public bool HasLogo
    {
        get => _hasLogo;
        set => SetValue(ref _hasLogo, value);
    }

    public ImageSource? Logo
    {
        get => _logo;
        // The callback keeps HasLogo in step with Logo, so a null model, which clears Logo, also
        // sets HasLogo to false.
        set => SetValue(ref _logo, value, () => HasLogo = value is not null);
    }

    public Size DefaultDialogSize
    {
        get => _defaultDialogSize;
        set => SetValue(ref _defaultDialogSize, value);
    }

    public bool SettingsActionVisible
    {
        get => _settingsActionVisible;
        set => SetValue(ref _settingsActionVisible, value);
    }

    public string? SettingsActionTitle
    {
        get => _settingsActionTitle;
        set => SetValue(ref _settingsActionTitle, value);
    }

    #endregion

    #region Methods

    protected override void OnModelChanged(IConnectorSettings? value)
    {
        // The logo is loaded from an embedded resource named by the model, and a null model clears
        // every mirrored property.
        Logo = value is not null ? ResourceHelpers.LoadEmbeddedImage(value.Logo) : null;
        Name = value?.Type;
        Description = value?.Description;
        SettingsTypes = value?.SettingsTypes;

        // The button's visibility follows whether this model offers an action.
        if (value is IConnectorSettingsAction action)
        {
            SettingsActionVisible = true;
            SettingsActionTitle = action.Title;
        }
        else
        {
            SettingsActionVisible = false;
        }
    }

    #region SettingsActionCommand

    public ICommand SettingsActionCommand => _settingsActionCommand;

    private void OnSettingsActionCommand()
    {
        try
        {
            // Model is checked again because it may have changed since can-execute was evaluated.
            if (Model is not IConnectorSettingsAction action)
                return;

            // Do reports success as a bool and returns its message through the out parameter; the
            // flag chooses an Information or an Error icon.
            var succeeded = action.Do(out var result);

            this.GetService<IMessageBoxService>().Show(
                result,
                Name,
                MessageBoxButton.OK,
                succeeded ? MessageBoxImage.Information : MessageBoxImage.Error);
        }
        catch (Exception ex)
        {
            // Exceptions from the action or the service are shown as an error, using the connector
            // name as the caption.
            this.GetService<IMessageBoxService>().Show(
                ex.Message,
                Name,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }

    #endregion

    #endregion
}
