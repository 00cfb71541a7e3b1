/*
 * View model for one data-feed connector in a connections list. The constructor checks the
 * settings in three steps and stops at the first failure, which puts a message in Error and leaves
 * the connector null; otherwise it creates a connector through the connection manager. Assigning
 * Model fills the displayed fields through OnModelChanged. The commands connect or disconnect
 * through the connection manager, edit settings and optionally reconnect, delete the settings
 * after confirmation, or change the password in a dialog. The two checkbox flags are written into
 * Model and saved through the settings collection, and each ConnectionState change re-queries
 * which commands are enabled.
 */
using OBVENO.DataFeedsCore;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;
using BRARIVIA.Platform.ViewModels.Connections;
using BRARIVIA.SystemStatistics.Amplitude;
using System;
using System.Windows;
using System.Windows.Input;
using Utils.Common;
using Utils.Common.Logging;

internal sealed class ConnectorViewModel : ModelViewModelBase<IConnectorSettings>
{
    /// <summary>
    /// Backing field for ConnectorId, taken from Model.Id and reset to Guid.Empty when the model is
    /// null.
    /// </summary>
    private Guid _id;
    private string name;
    private string error;
    private string type;
    private bool isDemo;
    private bool isMarketDataEnabled;
    private bool isAutoConnectEnabled;
    private ConnectionState connectionState;
    /// <summary>
    /// True only while SettingsCommandExecute reconnects with edited settings; the finally block
    /// resets it even if the reconnect throws.
    /// </summary>
    private bool skipChangeState;
    private readonly IConnectorSettingsCollection connectorsManager;
    private readonly IConnectorManager connectionManager;
    /// <summary>
    /// Null whenever the support check, the manager validation or connector creation failed;
    /// AllowChangePassword is then false.
    /// </summary>
    private readonly IDataFeedConnector connector;
    private readonly IAmplitudeService amplitudeService;

    public ConnectorViewModel(
        IConnectorSettings settings,
        IConnectorSettingsCollection manager,
        IConnectorManager connectionManager,
        IAmplitudeService amplitudeService)
    {
        if (settings == null) throw new ArgumentNullException(nameof(settings));
        if (manager == null) throw new ArgumentNullException(nameof(manager));
        if (connectionManager == null) throw new ArgumentNullException(nameof(connectionManager));
        if (amplitudeService == null) throw new ArgumentNullException(nameof(amplitudeService));

        this.amplitudeService = amplitudeService;
        this.connectorsManager = manager;
        this.connectionManager = connectionManager;
        // The order matters: the manager validates only supported settings, and a connector is
        // created only from valid ones, so Error holds at most one message, from the first step
        // that failed.
        if (!settings.CheckSupported(out var error))
        {
            this.Error = error;
        }
        else
        {
            var dataFeedConnectorFactoryException = this.connectionManager.ValidateConnectorSettings(settings);
            if (dataFeedConnectorFactoryException != null)
            {
                this.Error = dataFeedConnectorFactoryException.Message;
            }
            else
            {
                this.connector = this.ResolveConnector(this.connectionManager, settings);
            }
        }

        // Setting Model fills Name, Type and the flags through OnModelChanged. A null connector
        // leaves the state at Disconnected.
        this.Model = settings;
        // The starting state mirrors the connector's current IsConnected, so a view model built
        // for a connector that is already connected shows Connected at once.
        this.ConnectionState = this.connector?.IsConnected == true
            ? ConnectionState.Connected
            : ConnectionState.Disconnected;
    }

    public Guid ConnectorId
    {
        get => this._id;
        set => this._id = value;
    }

    public bool SkipChangeState
    {
        get => this.skipChangeState;
        private set => this.skipChangeState = value;
    }

    public string Name
    {
        get { return this.name; }
        set { this.SetValue(ref this.name, value, nameof(this.Name)); }
    }

    public string Error
    {
        get { return this.error; }
        // The callback re-queries ConnectCommand because CanExecuteConnectCommand allows
        // connecting only while Error is null, empty or whitespace.
        set { this.SetValue(ref this.error, value, () => this.ConnectCommand?.RaiseCanExecuteChanged(), nameof(this.Error)); }
    }

    public string Type
    {
        get { return this.type; }
        set { this.SetValue(ref this.type, value, nameof(this.Type)); }
    }

    public bool IsDemo
    {
        get { return this.isDemo; }
        set { this.SetValue(ref this.isDemo, value, nameof(this.IsDemo)); }
    }

    public bool IsMarketDataEnabled
    {
        get => this.isMarketDataEnabled;
        set
        {
            // The callback runs only when the value actually changes; it copies the flag into
            // Model and saves the whole settings object through the collection.
            this.SetValue(ref this.isMarketDataEnabled, value, () =>
            {
                this.Model.IsMarketDataEnabled = value;
                this.connectorsManager.SetSettings(this.Model);
            }, nameof(this.IsMarketDataEnabled));
        }
    }

    public bool IsAutoConnectEnabled
    {
        get => this.isAutoConnectEnabled;
        set
        {
            this.SetValue(ref this.isAutoConnectEnabled, value, () =>
            {
                this.Model.IsAutoConnectEnabled = value;
                this.connectorsManager.SetSettings(this.Model);
                // Only the auto-connect change is traced, with the new value as text.
                TraceExtensions.TraceAction(this.connectorsManager, "Connect to Connections changed", this.Model, $"{value}");
            }, nameof(this.IsAutoConnectEnabled));
        }
    }

    public ConnectionState ConnectionState
    {
        get { return this.connectionState; }
        set { this.SetValue(ref this.connectionState, value, this.FireConnectionStateChanged, nameof(this.ConnectionState)); }
    }

    /// <summary>
    /// Depends on the connector resolved in the constructor, not on a connector created later for
    /// edited settings.
    /// </summary>
    public bool AllowChangePassword => this.connector is IPasswordChanger;

    public ICommand DeleteCommand => new DelegateCommand(this.DeleteCommandExecute);

    public ICommand SettingsCommand => new DelegateCommand(this.SettingsCommandExecute);

    public async void SettingsCommandExecute()
    {
        // Settings with no editable parts get an informational message naming the connector by
        // Name, or by Type when Name is null.
        if (this.Model.SettingsTypes == ConnectorSettingsTypes.None)
        {
            this.GetService<IMessageBoxService>().Show(Strings.ConnectorNotSupportedSettingsMessage.Put(this.Name ?? this.Type), Strings.ConnectionsListTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
        }

        // The editor receives the current Model, and its HasChanges flag decides whether anything
        // after the dialog runs.
        var vm = this.Resolve<ConnectorEditViewModel2>();
        vm.Model = this.Model;

        this.GetService<IDialogService>()
            .ShowDialog(null, Strings.DeleteConnectorSettingsTitle, IoCExtension.GetViewKey(typeof(ComponentUserControl)), vm, null, this);

        if (!vm.HasChanges)
            return;

        var newSettings = vm.Model;
        // Called directly rather than through the Model setter, so Name, Type, IsDemo and the
        // flags are refreshed from the edited settings.
        this.OnModelChanged(newSettings);

        // The reconnect prompt appears only when the connector for the new settings reports
        // connected; if it is idle, the new settings are simply kept.
        var newConnector = this.connectionManager.CreateConnector(newSettings);
        if (!newConnector.IsConnected)
            return;

        var result = this.GetService<IMessageBoxService>().Show(Strings.ConnectorSettingsChangesMessage, Strings.ConnectionSettings, MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result != MessageBoxResult.Yes)
            return;

        try
        {
            this.SkipChangeState = true;

            // Connecting disables ConnectCommand through CanExecuteConnectCommand while the
            // reconnect is awaited.
            this.ConnectionState = ConnectionState.Connecting;
            var connected = await DataFeedConnectorExtensions.DisconnectAndConnectAsync(newConnector, null);
            // For example, if DisconnectAndConnectAsync returns false, the state ends at
            // Disconnected and connecting is allowed again.
            this.ConnectionState =  connected ? ConnectionState.Connected :  ConnectionState.Disconnected;
        }
        finally
        {
            this.SkipChangeState = false;
        }
    }

    public async void ConnectCommandExecute()
    {
        // Only Connected and Disconnected are handled. CanExecuteConnectCommand allows the command
        // only in those two states, so any other state throws here.
        switch (this.ConnectionState)
        {
            case ConnectionState.Connected:
                TraceExtensions.TraceAction(this.connectorsManager, "Disconnect from connector", this.Model, null);
                this.ConnectionState = ConnectionState.Disconnecting;
                // Disconnecting is done by removing the settings from the connection manager. The
                // state is left at Disconnecting and is not moved to Disconnected here.
                this.connectionManager.RemoveConnectorSettings(this.Model);
                break;

            case ConnectionState.Disconnected:
                TraceExtensions.TraceAction(this.connectorsManager, "Connect to connector", this.Model, null);
                // The click event is sent before the attempt; ExchangeConnected is sent only if
                // the connector reports connected after ConnectAsync completes.
                this.amplitudeService.СlickedConnectConnector(new ConnectorPropertiesDto(this.Model));
                this.ConnectionState = ConnectionState.Connecting;
                // After the await, this method does not move the state away from Connecting.
                await this.connectionManager.ConnectAsync(this.Model);

                if (this.connector.IsConnected)
                    this.amplitudeService.ExchangeConnected(new ConnectorPropertiesDto(this.Model));
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void DeleteCommandExecute()
    {
        var result = this.GetService<IMessageBoxService>().Show(Strings.DeleteConnectorSettingsMessage.Put(this.Name ?? this.Type), Strings.ConnectionsListTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);

        if (result != MessageBoxResult.Yes)
            return;

        // Only the stored settings are removed; this view model's fields are left as they are.
        this.connectorsManager.RemoveSettings(this.Model);
    }

    public void ChangePasswordCommandExecute()
    {
        // The cast yields null for a connector that cannot change passwords; ChangePasswordCommand
        // is enabled only when AllowChangePassword holds and the state is Connected.
        var connector = this.connectionManager.CreateConnector(this.Model) as IPasswordChanger;
        var viewModel = new ChangePasswordViewModel(connector);
        viewModel.SetParentViewModel(this);
        viewModel.DisplayTitle=Strings.ChangePasswordTitle.Put(this.Model.Name ?? this.Model.Type);
        this.GetService<IDialogService>(nameof(IDialogService)).ShowDialog(null, string.Empty, viewModel);

        // The success message is shown only when the dialog reports IsSuccessfull; a cancelled or
        // failed change shows nothing.
        if (!viewModel.IsSuccessfull)
            return;

        this.GetService<IMessageBoxService>().Show(Strings.ChangePasswordSuccessfull, Strings.ConnectionsListTitle, MessageBoxButton.OK, MessageBoxImage.Information);
    }

    public DelegateCommand ConnectCommand => new DelegateCommand(this.ConnectCommandExecute, this.CanExecuteConnectCommand);

    /// <summary>
    /// Enabled only for a connector implementing IPasswordChanger while the state is Connected.
    /// </summary>
    public DelegateCommand ChangePasswordCommand => new DelegateCommand(
        this.ChangePasswordCommandExecute,
        () => this.AllowChangePassword && this.ConnectionState == ConnectionState.Connected);

    protected override void OnModelChanged(IConnectorSettings value)
    {
        // A null model resets every field to its default: Guid.Empty, false, or null.
        this.ConnectorId = value?.Id ?? default(Guid);
        this.IsDemo = value?.IsDemo ?? false;
        // The flags are written to their backing fields so that their setter callbacks do not
        // write back into Model and call SetSettings; the notification for both is raised at the
        // end instead.
        this.isAutoConnectEnabled = value?.IsAutoConnectEnabled ?? false;
        this.isMarketDataEnabled = value?.IsMarketDataEnabled ?? false;
        this.Name = value?.Name;
        this.Type = value?.Type;
        this.RaisePropertiesChanged(nameof(this.IsAutoConnectEnabled), nameof(this.IsMarketDataEnabled));
    }

    /// <summary>
    /// A creation failure is turned into an Error message and a log entry, and null is returned so
    /// the constructor can still finish.
    /// </summary>
    private IDataFeedConnector ResolveConnector(IConnectorManager connectionManager, IConnectorSettings settings)
    {
        try
        {
            return connectionManager.CreateConnector(settings);
        }
        catch (Exception exception)
        {
            this.Error = exception.Message;
            LoggerHelper.LogError(this, "Connector resolving failed.", exception, true);
            return null;
        }
    }

    private bool CanExecuteConnectCommand()
    {
        // Any non-blank Error disables connecting in every state; otherwise only the two stable
        // states, Connected and Disconnected, allow it.
        if (string.IsNullOrWhiteSpace(this.Error))
        {
            switch (this.ConnectionState)
            {
                case ConnectionState.Disconnected:
                case ConnectionState.Connected:
                    return true;
                default:
                    return false;
            }
        }

        return false;
    }

    private void FireConnectionStateChanged()
    {
        // The command re-queries are posted through GuiAsync, so they run there whichever code
        // path set the state.
        this.GuiAsync(() =>
        {
            ConnectCommand.RaiseCanExecuteChanged();
            ChangePasswordCommand.RaiseCanExecuteChanged();
        });
    }
}
