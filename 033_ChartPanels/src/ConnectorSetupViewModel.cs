/*
 * Drives one wizard step that connects a single data-provider connector. The constructor copies
 * display details from the given settings into read-only fields and decides whether Next starts
 * enabled. ValueChangedCommand recomputes that decision as the user edits the settings.
 * ValidateAsync runs when Next is pressed: it registers the settings, connects through the manager
 * and reports the outcome in a message box. Handle then writes the connector name and the result
 * into the interview data slot that MarketType selects, so MarketType must be set before Handle is
 * called; IsConnecting also serves as the close guard.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using ChartPanels;

using DevExpress.Mvvm;

using BRARIVIA.Core;
using BRARIVIA.Localization;
using BRARIVIA.Platform.ViewModels.Interviews.SetupWorkspace;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;

internal sealed class ConnectorSetupViewModel : InterviewHandlerBase, IConnectorInfo, ICloseGuard
{
	private readonly IConnectorSettingsCollection _settingsCollection;
	private readonly IConnectorManager _connectorManager;
    private readonly IAmplitudeService _amplitude;

    private bool _isConnected;
	private bool _isConnecting;
	private MarketTypes _marketType;

	private readonly IConnectorSettings _settings;
	private readonly ConnectorSettingsTypes? _settingsTypes;

	private readonly string _name;
	private readonly string _description;

	private readonly bool _hasLogo;
	readonly System.Windows.Media.ImageSource? _logo;

	private readonly bool _settingsActionVisible;
	private readonly string _settingsActionTitle;

	private readonly System.Windows.Input.ICommand _valueChangedCommand;

	public ConnectorSetupViewModel(
		IConnectorSettings conn,
		IConnectorSettingsCollection settingsCollection,
		IConnectorManager connectorManager,
        IAmplitudeService amplitude)
	{
		if (conn is null)
            throw new System.ArgumentNullException(nameof(conn));

        if (settingsCollection is null)
            throw new System.ArgumentNullException(nameof(settingsCollection));

        if (connectorManager is null)
            throw new System.ArgumentNullException(nameof(connectorManager));

        if (amplitude is null)
            throw new System.ArgumentNullException(nameof(amplitude));

        _amplitude = amplitude;

        _settingsCollection = settingsCollection;
		_connectorManager = connectorManager;

		_settings = conn;

		// Next starts enabled only if the settings already pass validation, and ValueChanged
		// repeats the same check after each edit.
		this.AllowNext = ValidationExtensions2.IsValidObject(conn, false);
		this.ShowCancel = false;
		this.ShowSkip = true;
		this.NextTitle = Strings.ConnectButton;

		_name = conn.Type;
		this.Title = Name;
		// The header text is shown only for settings-only connectors; every other kind gets a null
		// header.
		this.Header = conn.SettingsTypes == ConnectorSettingsTypes.SettingsOnly
			? Strings.EnterDataProviderDetails : null;
		_description = conn.Description;

		_settingsTypes = conn.SettingsTypes;

		// _hasLogo depends only on whether the settings name a logo, not on whether
		// LoadEmbeddedImage returns an image.
		_hasLogo = conn.Logo != null;
		_logo = ResourceHelpers.LoadEmbeddedImage(conn.Logo);

		// Connectors that also implement IConnectorSettingsAction expose an extra action under
		// their own title; for all others the title stays null.
		if (conn is IConnectorSettingsAction sa)
		{
			_settingsActionVisible = true;
			_settingsActionTitle = sa.Title;
		}
		else _settingsActionVisible = false;

        _valueChangedCommand = new DelegateCommand(
            ValueChanged, ValueChangeAllowed);

        // The window-opened analytics event fires once for each view model that is constructed.
        _amplitude.OpenedWindowConnect();
    }

    public IConnectorSettings EditModel => _settings;

    public bool IsConnected
    {
        get => _isConnected;
        set => SetValue(ref _isConnected, value);
    }

    public bool IsConnecting
    {
        get => _isConnecting;
        set => SetValue(ref _isConnecting, value);
    }

    public MarketTypes MarketType
    {
        get => _marketType;
        set => _marketType = value;
    }

    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "CA1062:Проверить аргументы или открытые методы", Justification = "<Ожидание>")]
    public override async Task<bool> ValidateAsync(object? model)
	{
		try
		{
			// Navigation is locked while the connection attempt runs, and IsConnecting = true
			// makes AllowClose false.
			AllowNext = false;
			AllowBack = false;
			AllowSkip = false;
			IsConnecting = true;

			// Auto-connect is switched on and the settings are added to the collection before the
			// attempt, which is why the failure branch has to remove them again.
			_settings.IsAutoConnectEnabled = true;
			_settingsCollection.AddSettings(_settings);

            await _connectorManager.ConnectAsync(_settings);
            // The connected state is read from the connector that CreateConnector returns for
            // these same settings, after ConnectAsync has completed.
            var p = _connectorManager.CreateConnector(_settings);

			IsConnected = p.IsConnected;
			IsConnecting = false;

			if (IsConnected)
			{
                TraceExtensions.TraceAction(_settingsCollection,
                    "Wizard.ConnectButton.Click", _settings, null);

                _amplitude.ExchangeConnected(
                    new ConnectorPropertiesDto(_settings)
                    {
                        FromWizard = true,
                    });

                DialogExtensions3.ShowConfiguredMessageBox(this,
					Strings.ConnectionSuccess,
					Strings.Connecting,
					MessageBoxButton.OK,
                    MessageBoxImage.Information,
                    "");
            }
			else
			{
                DialogExtensions3.ShowConfiguredMessageBox(this,
					Strings.ConnectionFailed,
					Strings.Connecting,
					MessageBoxButton.OK,
					MessageBoxImage.Error,
					"");

                // This withdraws the settings that were added before the attempt, so a failed
                // connector is not kept in the collection.
                _settingsCollection.RemoveSettings(_settings);
			}

            return IsConnected;
		}
		catch (Exception ex)
		{
			AllowNext = true;
			AllowBack = true;
			AllowSkip = true;

            // IsConnecting is reset on this path too, so AllowClose is true again after an
            // exception.
            IsConnecting = false;
            DialogExtensions3.ShowConfiguredMessageBox(this,
                ex.Message,
                Strings.ConnectionError,
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                "");
		}
		finally
		{
			// The finally block runs on every path, including the successful return, so all three
			// navigation flags end up enabled whatever the outcome.
			AllowNext = true;
			AllowBack = true;
			AllowSkip = true;
		}

		// Execution reaches here only after an exception was caught and shown, and the method then
		// reports that no connection was made.
		return false;
	}

    public override void Handle(InterviewData data)
    {
        // MarketType picks the slot: for Crypto, the name goes to CryptoConnectorName and the
        // result to IsConnectedCrypto; any other unlisted value leaves data untouched.
        switch (MarketType)
        {
            case MarketTypes.Crypto:
                data.CryptoConnectorName = EditModel.Name;
                data.IsConnectedCrypto = IsConnected;
                return;
            case MarketTypes.USEUFutures:
                data.USEUFuturesConnectorName = EditModel.Name;
                data.IsConnectedUSEUFutures = IsConnected;
                return;
            case MarketTypes.MOEX:
                data.MOEXConnectorName = EditModel.Name;
                data.IsConnectedMOEX = IsConnected;
                return;
            default:
                return;
        }
    }

	#region IConnectorInfo Members

	public ConnectorSettingsTypes? SettingsTypes => _settingsTypes;

	public string Name => _name;

	public string Description => _description;

	public bool HasLogo => _hasLogo;

	public System.Windows.Media.ImageSource? Logo => _logo;

	public bool SettingsActionVisible => _settingsActionVisible;

	public string SettingsActionTitle => _settingsActionTitle;

    /// <summary>
    /// Closing is refused only while a connection attempt is in progress.
    /// </summary>
    public bool AllowClose => !IsConnecting;

    public System.Windows.Input.ICommand ValueChangedCommand => _valueChangedCommand;

    #endregion

    #region Commands

    /// <summary>
    /// The command can always execute, so every edit triggers revalidation.
    /// </summary>
    private bool ValueChangeAllowed() => true;

    private void ValueChanged()
    {
        AllowNext = ValidationExtensions2.IsValidObject(EditModel, false);
    }

    #endregion
}
