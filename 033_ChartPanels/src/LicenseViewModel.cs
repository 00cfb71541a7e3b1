/*
 * Backs a license and about panel: the constructor takes a one-time snapshot of product, build,
 * login and account data, including per-role expiration dates sorted by date. After that, the
 * periodic OnEventRaised callback recomputes the days left on the license, picks the promotion
 * campaign to show and schedules its own next run. When the license has run out, a confirmation
 * dialog is shown once per instance, and its accept action goes through the same pricing command
 * the view binds to. The commands open the product site, copy the version and build time, or open
 * a pricing page and report the click.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using ChartPanels;

using DevExpress.Mvvm;
using DevExpress.Xpf.Editors.Helpers;

using BRARIVIA.Core.Server;
using BRARIVIA.Localization;
using BRARIVIA.SystemStatistics.Amplitude;

using Utils.Common;
using Utils.Common.Logging;

/// <summary>
/// Properties use SetValue so bound views are notified. NextUpdateTime and ShownExpiration assign
/// their fields directly, so they raise no change notification.
/// </summary>
internal sealed class LicenseViewModel : ViewModelBase, IEventListener
{
    private readonly IAccountInfoProvider _accountInfoProvider;

    private readonly IProductInfo _productInfo;

    private readonly IServerConnector _serverConnector;

    private readonly IAmplitudeService _amplitudeService;

    private readonly IDialogService2 _dialogService;

    private readonly IAsyncSettingsLoader _settingsLoader;
    private Version? _version;
    private DateTime _buildTime;
    private string? _login;
    private string? _accountType;
    private string? _applicationName;
    private DateTime _expiration;
    private string? _expirationsToolTip;
    private IEnumerable<DateFormats> _expirations;
    private int _currentYear;
    private string? _url;
    private PromotionType _currentPromotion;
    private bool _isLicenseExpired;
    private string? _licenseExpiredMessage;
    /// <summary>
    /// Last campaign picked by a refresh. It starts as the NewYear-or-None default from the
    /// constructor and is read by GetTimerDate to schedule the next run.
    /// </summary>
    private TemplateQuery _promotionCache;
    /// <summary>
    /// Set while a refresh is awaiting, so timer events that arrive meanwhile return at once
    /// instead of starting a second overlapping refresh.
    /// </summary>
    private bool _isTimerPaused;
    /// <summary>
    /// Starts at MinValue, so the first timer event always runs a refresh.
    /// </summary>
    private DateTime _nextUpdateTime = DateTime.MinValue;
    /// <summary>
    /// Once true, EnsureExpirationSent shows nothing more for the life of this instance.
    /// </summary>
    private bool _shownExpiration;
    private readonly bool _isDemo;

    private readonly ICommand _openSiteCommand;

    private readonly ICommand _copyVersionCommand;

    private readonly ICommand _openPricingUrlCommand;

    public Version? Version
    {
        get => _version;
        set => SetValue(ref _version, value);
    }

    public DateTime BuildTime
    {
        get => _buildTime;
        set => SetValue(ref _buildTime, value);
    }

    public string? Login
    {
        get => _login;
        set => SetValue(ref _login, value);
    }

    public string? AccountType
    {
        get => _accountType;
        set => SetValue(ref _accountType, value);
    }

    public string? ApplicationName
    {
        get => _applicationName;
        set => SetValue(ref _applicationName, value);
    }

    public DateTime Expiration
    {
        get => _expiration;
        set => SetValue(ref _expiration, value);
    }

    public string? ExpirationsToolTip
    {
        get => _expirationsToolTip;
        set => SetValue(ref _expirationsToolTip, value);
    }

    public IEnumerable<DateFormats> Expirations
    {
        get => _expirations;
        set => SetValue(ref _expirations, value);
    }

    public int CurrentYear
    {
        get => _currentYear;
        set => SetValue(ref _currentYear, value);
    }

    public string? Url
    {
        get => _url;
        set => SetValue(ref _url, value);
    }

    public bool IsLicenseExpired
    {
        get => _isLicenseExpired;
        set => SetValue(ref _isLicenseExpired, value);
    }

    public string? LicenseExpiredMessage
    {
        get => _licenseExpiredMessage;
        set => SetValue(ref _licenseExpiredMessage, value);
    }

    public PromotionType CurrentPromotion
    {
        get => _currentPromotion;
        set => SetValue(ref _currentPromotion, value);
    }

    public DateTime NextUpdateTime
    {
        get => _nextUpdateTime;
        private set => _nextUpdateTime = value;
    }

    public bool ShownExpiration
    {
        get => _shownExpiration;
        set => _shownExpiration = value;
    }

    public bool IsDemo => _isDemo;

    public LicenseViewModel(
        IAccountInfoProvider accountInfoProvider,
        IProductInfo productInfo,
        IServerConnector serverConnector,
        IAmplitudeService amplitudeService,
        IAsyncSettingsLoader settingsLoader,
        IDialogService2 dialogService)
    {
        _accountInfoProvider = accountInfoProvider ??
                               throw new ArgumentNullException(nameof(accountInfoProvider));
        _productInfo = productInfo ?? throw new ArgumentNullException(nameof(productInfo));
        _serverConnector = serverConnector ?? throw new ArgumentNullException(nameof(serverConnector));
        _amplitudeService = amplitudeService ?? throw new ArgumentNullException(nameof(amplitudeService));
        _settingsLoader = settingsLoader ?? throw new ArgumentNullException(nameof(settingsLoader));
        _dialogService = dialogService;

        ApplicationName = productInfo.GetApplicationName();
        Login = serverConnector.Login;
        CurrentYear = DateTime.Now.Year;
        Url = productInfo.Url;

        var assembly = Assembly.GetExecutingAssembly();
        var assemblyName = assembly.GetName();
        Version = assemblyName.Version;
        BuildTime = File.GetLastWriteTime(assembly.Location);

        // A missing expiry date becomes default(DateTime) before the conversion, so it reads as
        // long past when days left are computed.
        Expiration = accountInfoProvider.ExpiryDate.GetValueOrDefault().ToLocalTime();
        var accountIsDemo = _accountInfoProvider.AccountType is AccountTypes.Demo or AccountTypes.Trial;
        _isDemo = accountIsDemo;
        _currentPromotion = IsDemo ? PromotionType.NewYear : PromotionType.None;
        _promotionCache = new TemplateQuery(_currentPromotion, null, null);
        var currentTime = DateTime.UtcNow;
        // Roles are sorted by expiration before formatting, so both the list and the tooltip built
        // from it list the earliest expiry first.
        var expirations = accountInfoProvider.Roles.OrderBy(vm => vm.Expiration).Select(vm =>
        {
            var expiration = new DateFormats { Name = vm.Name };
            expiration.SetLongDate(vm.Expiration.ToLocalTime().ToString(CultureInfo.CurrentCulture));
            // currentTime is taken once, so every role is judged against the same instant.
            expiration.ShortDate = GetExpirationDaysString(vm.Expiration, currentTime);
            return expiration;
        }).ToArray();
        _expirations = expirations;
        _expirationsToolTip = expirations.Select(x => $"{x.Name}: {x.GetLongDate()}").Join("\r\n");
        AccountType = GetAccountType(accountInfoProvider);
        _openSiteCommand = new DelegateCommand(OpenSite);
        _copyVersionCommand = new DelegateCommand(CopyVersion);
        _openPricingUrlCommand = new DelegateCommand<PromotionType?>(OpenPricingUrl);
    }

    public ICommand OpenSiteCommand => _openSiteCommand;
    public ICommand CopyVersionCommand => _copyVersionCommand;
    public ICommand OpenPricingUrlCommand => _openPricingUrlCommand;

    private string GetAccountType(IAccountInfoProvider d)
    {
        // The " + trading" suffix is added only when the account reports as expired. For example,
        // an expired Demo account shows "Demo + trading".
        var isExpired = AccountInfoExtensions.IsExpired(d);
        var accountType = d.AccountType;
        var value = accountType.ToString();
        value += isExpired ? " + trading" : string.Empty;
        return value;
    }

    private string? GetExpirationDaysString(DateTime value, in DateTime currentTime)
    {
        // The past check comes first, so an already passed date reads as expired even when it
        // would otherwise be formatted. MaxValue can never be less than the current time, so it
        // always reaches the Unlimited case.
        return value switch
        {
            _ when value < currentTime => Strings.Expired,
            _ when value == DateTime.MaxValue => Strings.Unlimited,
            _ => value.ToLocalTime().ToString("dd.MM.yyyy HH:mm", CultureInfo.CurrentCulture)
        };
    }

    /// <summary>
    /// A loaded campaign is used only when it has a scope and the current time lies inside its
    /// start and end dates. Otherwise demo or forced callers get the NewYear fallback and all
    /// others get None, either way keeping the loaded start date so GetTimerDate can wake at it.
    /// </summary>
    private async Task<TemplateQuery> UpdatePromotionCampaign(bool forceDemo)
    {
        var currentTime = DateTime.Now;
        var campaignInfo = await _settingsLoader.LoadSettingsAsync();
        if (campaignInfo.GetScope() != PromotionType.None
            && campaignInfo.StartDate <= currentTime && campaignInfo.EndDate >= currentTime)
        {
            return campaignInfo;
        }

        // The operator is a non-short-circuit OR of two bools, which gives the same result as the
        // short-circuit form here.
        return IsDemo | forceDemo
            ? new TemplateQuery(PromotionType.NewYear, null, campaignInfo.StartDate)
            : new TemplateQuery(PromotionType.None, null, campaignInfo.StartDate);
    }

    private void EnsureExpirationSent(bool isShowIfNeed = false, string? message = null)
    {
        if (ShownExpiration)
        {
            return;
        }
        // The flag is set before the dialog is shown, so a later call made while this dialog is
        // open does not stack a second one.
        ShownExpiration = true;
        _dialogService.ShowConfirmation(
            string.Join(" ", _productInfo.GetApplicationName(), Strings.License),
            message ?? string.Empty,
            isShowIfNeed,
            () => OpenPricingUrlCommand.TryExecute(null));
    }

    /// <summary>
    /// Immutable result of one license check, carrying the expired flag, the chosen campaign, the
    /// message for the view and the error flag that controls how the dialog is shown.
    /// </summary>
    private readonly struct LicenseState
    {
        private readonly bool _isExpired;

        private readonly TemplateQuery _promotionPeriod;

        private readonly bool _isError;

        public string? Message { get; }

        public LicenseState(bool isExpired, TemplateQuery promotionPeriod, string? message, bool isError)
        {
            _isExpired = isExpired;
            _promotionPeriod = promotionPeriod;
            Message = message;
            _isError = isError;
        }

        public bool IsExpired() => _isExpired;

        public TemplateQuery GetPromotionPeriod() => _promotionPeriod;

        public bool IsError() => _isError;
    }

    private async Task<LicenseState> UpdatePromotionCampaign()
    {
        var edDate = Expiration;
        var currentDate = DateTime.Now;
        // Days are counted from midnight today, and TimeSpan.Days truncates. For example, an
        // expiry at 10:00 three days from now gives 3 days 10 hours, so 3, which falls in the
        // warning branch.
        var daysLeft = (edDate - currentDate.Date).Days;
        Outcome<bool, bool, string> outcome;

        // A limited server connection is checked first and overrides any day count, so no expiry
        // message appears in that state.
        if (_serverConnector.State == ServerConnectorStates.LimitedConnection)
        {
            outcome = new Outcome<bool, bool, string>(false, true, Strings.LimitedConnectionMessage);
        }
        else if (daysLeft > 3)
        {
            outcome = new Outcome<bool, bool, string>(false, false, string.Empty);
        }
        else if (daysLeft > 0)
        {
            outcome = new Outcome<bool, bool, string>(false, true,
                $"{Strings.YourAccountIsExpired} {daysLeft} {(daysLeft == 1 ? Strings.Day : Strings.Days)}. {Strings.RenewYourLicense}");
        }
        else if (daysLeft == 0)
        {
            outcome = new Outcome<bool, bool, string>(false, true, Strings.YourAccountIsExpiredToday);
        }
        else
        {
            // Only this branch, reached when daysLeft is negative, passes true as the first value.
            // That value, read back with GetValue, marks the license expired and forces the demo
            // campaign fallback.
            outcome = new Outcome<bool, bool, string>(true, true, Strings.YourLicenseAlreadyExpired);
        }
        var promotionResult = await UpdatePromotionCampaign(outcome.GetValue());
        return new LicenseState(outcome.GetValue(), promotionResult, outcome.Message, outcome.IsError);
    }

    /// <summary>
    /// The next refresh is a campaign start or end that falls within the next 24 hours, with start
    /// checked before end. Otherwise it is the coming midnight. For example, at 14:00 with a start
    /// at 20:00 today it returns 20:00, and without such a date it returns tomorrow at 00:00.
    /// </summary>
    private DateTime GetTimerDate(TemplateQuery? campaignInfo)
    {
        var now = DateTime.Now;
        if (campaignInfo is { } info)
        {
            if (info.StartDate is { } startDate && startDate > now && startDate - now <= TimeSpan.FromDays(1))
            {
                return startDate;
            }

            if (info.EndDate is { } endDate && endDate > now && endDate - now <= TimeSpan.FromDays(1))
            {
                return endDate;
            }
        }

        return now.AddDays(1).Date;
    }

    public async void OnEventRaised(object sender, EventArgs e)
    {
        // Events before the scheduled time, or during a running refresh, do nothing.
        if (DateTime.Now < NextUpdateTime || _isTimerPaused)
        {
            return;
        }

        try
        {
            _isTimerPaused = true;
            var promotionResult = await UpdatePromotionCampaign();
            _promotionCache = promotionResult.GetPromotionPeriod();
            CurrentPromotion = _promotionCache.GetScope();
            IsLicenseExpired = promotionResult.IsExpired();
            LicenseExpiredMessage = promotionResult.Message;
            if (promotionResult.IsExpired())
            {
                EnsureExpirationSent(promotionResult.IsError(), promotionResult.Message);
            }

            // NextUpdateTime advances only after a refresh completes. If the refresh throws, the
            // time stays unchanged and the next timer event tries again.
            NextUpdateTime = GetTimerDate(_promotionCache);
        }
        finally
        {
            // Clearing the guard in finally keeps a failed refresh from blocking all later ones.
            _isTimerPaused = false;
        }
    }

    private void OpenSite()
    {
        try
        {
            NetworkHelper.OpenLink("http://" + Url, true);
        }
        catch (Exception exception)
        {
            LoggerHelper.LogWarn(this, Strings.DefaultWarningMessage, exception);
        }
    }

    private void CopyVersion()
    {
        // The clipboard text is the assembly version, then a separator from the embedded string
        // table, then the build time, which is the write time of the assembly file.
        Clipboard.SetText($"{Version}{EmbeddedStringLoader.Lookup(1805265988)}{BuildTime:dd.MM.yyyy HH:mm}");
        _dialogService.ShowConfirmation(Strings.LicenseInformationTitle, Strings.VersionCopyMessage, false, null);
    }

    private void OpenPricingUrl(PromotionType? promotionType)
    {
        // The two named campaigns open fixed localized addresses, and any other value, including
        // null from the dialog, opens an address built from the account.
        var url = promotionType switch
        {
            PromotionType.BlackFriday => new Uri(Strings.BlackFridayUrl),
            PromotionType.NewYear => new Uri(Strings.NewYearUrl),
            _ => AccountInfoExtensions.BuildUri(_accountInfoProvider, null)
        };
        // The upgrade click is reported to analytics only when the link actually opened.
        if (NetworkHelper.OpenLink(url, false))
        {
            _amplitudeService.UpgradePlatformClicked();
        }
    }
}
