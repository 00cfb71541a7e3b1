/*
 * Runs a setup-wizard step where the user picks a crypto exchange connector and may opt into the
 * simulator. ValidateAsync rejects an empty selection and resolves one template into
 * _connectorSettings. It then asks the user to confirm that template in a dialog and adds or
 * removes the simulator settings. CanLeaveAsync puts a simulator entry back whenever the
 * collection has none. TryGetOldPage turns the stored settings into a follow-up connector setup
 * page, so it yields a page only after ValidateAsync has stored settings.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Mvvm;
using BRARIVIA.Core;
using BRARIVIA.Platform.ViewModels.Interviews.SetupWorkspace;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Models;

internal sealed class CryptoConnectorsStep : InterviewHandlerBase, IPageRecycler
{
    private readonly IRecommendedTemplateSource _templateSource;
    private readonly IConnectorSettingsCollection _settingsCollection;
    private readonly IConnectorManager _connectorManager;
    private readonly IItemCollectionHandler _itemHandler;
    private readonly IAmplitudeService _amplitudeService;

    private bool _binance;
    private bool _bybit;
    private bool _bitfinex;
    private bool _bitMex;
    private bool _bittrex;
    private bool _useObvenoSim;

    private WizardPageViewModel? _oldGeneratedPage;

    private IConnectorSettings? _connectorSettings;

    public CryptoConnectorsStep(
        IRecommendedTemplateSource templateSource,
        IConnectorSettingsCollection settingsCollection,
        IConnectorManager connectorManager,
        IItemCollectionHandler itemHandler,
        IAmplitudeService amplitudeService)
    {
        _templateSource = templateSource ?? throw new ArgumentNullException(nameof(templateSource));
        _settingsCollection = settingsCollection ?? throw new ArgumentNullException(nameof(settingsCollection));
        _connectorManager = connectorManager ?? throw new ArgumentNullException(nameof(connectorManager));
        _itemHandler = itemHandler ?? throw new ArgumentNullException(nameof(itemHandler));

        // Stored without the null check the other four services get; it is only passed on to the
        // page TryGetOldPage builds.
        _amplitudeService = amplitudeService;

        Title = BRARIVIA.Localization.Strings.CryptoCurrencies;
        ShowCancel = false;
        ShowSkip = true;
    }

    public bool Binance
    {
        get => _binance;
        // The callback runs when the flag changes: it re-enables Next and clears the message
        // ValidateAsync sets for an empty selection. The other four exchange flags repeat this.
        set => SetValue(ref _binance, value,
            () =>
            {
                AllowNext = true;
                ErrorMessage = string.Empty;
            }, nameof(Binance));
    }

    public bool Bybit
    {
        get => _bybit;
        set => SetValue(ref _bybit, value,
            () =>
            {
                AllowNext = true;
                ErrorMessage = string.Empty;
            }, nameof(Bybit));
    }

    public bool Bitfinex
    {
        get => _bitfinex;
        set => SetValue(ref _bitfinex, value,
            () =>
            {
                AllowNext = true;
                ErrorMessage = string.Empty;
            }, nameof(Bitfinex));
    }

    public bool Bittrex
    {
        get => _bittrex;
        set => SetValue(ref _bittrex, value,
            () =>
            {
                AllowNext = true;
                ErrorMessage = string.Empty;
            }, nameof(Bittrex));
    }
    
    public bool BitMex
    {
        get => _bitMex;
        set => SetValue(ref _bitMex, value,
            () =>
            {
                AllowNext = true;
                ErrorMessage = string.Empty;
            }, nameof(BitMex));
    }
    
    public bool UseObvenoSim
    {
        get => _useObvenoSim;
        // Unlike the exchange flags, this one leaves AllowNext and ErrorMessage alone, because it
        // does not count as a selection.
        set => SetValue(ref _useObvenoSim, value, nameof(UseObvenoSim));
    }

    public WizardPageViewModel? OldGeneratedPage
    {
        get => _oldGeneratedPage;
        set => _oldGeneratedPage = value;
    }

    private IConnectorSettings? ConfigCryptoCurrency()
    {
        // When several flags are set, the first one checked here wins, and this order differs from
        // the property order, so BitMex takes precedence over Bitfinex and Bittrex.
        var type = Binance
            ? @"Binance"
            : Bybit
                ? @"Bybit"
                : BitMex
                    ? @"BitMEX"
                    : Bitfinex
                        ? @"Bitfinex"
                        : Bittrex
                            ? @"Bittrex"
                            : string.Empty;
        return InstrumentExtensions.FindConnectorSettings(_templateSource, type);
    }
    
    private void ChangeObvenoSimulateStatus(bool enable)
    {
        var obvenoSim = _settingsCollection.Settings.FirstOrDefault(x =>
            string.Compare(x.Type, @"Simulator", StringComparison.InvariantCultureIgnoreCase) == 0);

        // Turning the option off only drops the entry from the collection.
        if (!enable)
        {
            if (obvenoSim != null)
                _settingsCollection.RemoveSettings(obvenoSim);

            return;
        }

        if (obvenoSim == null)
        {
            // A missing entry is built from the template source with auto-connect on. If the
            // template lookup also fails, the method returns without creating a connector.
            var settings = InstrumentExtensions.FindConnectorSettings(_templateSource, @"Simulator");
            if (settings != null)
            {
                obvenoSim = settings;
                obvenoSim.IsAutoConnectEnabled = true;
                
                _settingsCollection.AddSettings(obvenoSim);
            }
        }

        if (obvenoSim == null)
            return;
        
        // This also runs for an entry that already existed: a connector is created, and its
        // settings are saved only when it is not already connected.
        if (!_connectorManager.CreateConnector(obvenoSim).IsConnected)
            _connectorManager.SaveConnectorSettings(obvenoSim);
    }

    public override Task<bool> ValidateAsync(object? sender)
    {
        // Only the five exchange flags count, so the simulator option alone does not let the step
        // advance.
        if (!Binance && !Bybit && !BitMex && !Bitfinex && !Bittrex)
        {
            AllowNext = false;
            ErrorMessage = BRARIVIA.Localization.Strings.SelectOneOptionToContinue;
            return Task.FromResult(false);
        }

        // Stored before the dialog, so TryGetOldPage sees these settings even when the user
        // declines the confirmation.
        _connectorSettings = ConfigCryptoCurrency();

        if (!DialogExtensions2.ConfirmConnectorSettings(
                _itemHandler,
                GetService<IDialogService>("DialogServiceConfigKeys"),
                _connectorSettings,
                this))
        {
            return Task.FromResult(false);
        }

        ChangeObvenoSimulateStatus(UseObvenoSim);
        
        return Task.FromResult(true);
    }

    public override void Handle(InterviewData? data)
    {
    }
    
    public override Task<bool> CanLeaveAsync(object? sender)
    {
        // All returns true on an empty collection, so a collection with no connectors also gets
        // the simulator added.
        var noSimulator = _settingsCollection.Settings.All(x => string.Compare(x.Type, @"Simulator",
            StringComparison.InvariantCultureIgnoreCase) != 0);
        
        // This runs regardless of UseObvenoSim, so leaving the step restores a simulator entry
        // whenever none is present. The result is always true.
        if (noSimulator)
        {
            var obvenoSim = InstrumentExtensions.FindConnectorSettings(_templateSource, @"Simulator");
            if (obvenoSim != null)
            {
                obvenoSim.IsAutoConnectEnabled = true;
                _settingsCollection.AddSettings(obvenoSim);
                _connectorManager.SaveConnectorSettings(obvenoSim);
            }
        }
        
        return Task.FromResult(true);
    }

    public bool TryGetOldPage(out WizardPageViewModel? page)
    {
        if (_connectorSettings != null)
        {
            // Each call builds a fresh page from the last stored settings and marks it as a crypto
            // market page.
            page = new ConnectorSetupViewModel(_connectorSettings, _settingsCollection, _connectorManager, _amplitudeService)
            {
                MarketType = MarketTypes.Crypto
            };

            return true;
        }

        page = null;
        return false;
    }
}
