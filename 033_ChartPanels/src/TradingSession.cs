/*
 * Holds a session's login data, account and feed settings, status flags, log sources and feed
 * client, mostly as plain get/set pairs over private fields. The constructor stores a logger, a
 * time-and-sales setup and a path provider. StartAsync must run next: it fills in the version,
 * server name, profile and Instruments list, then checks the indicators file on a worker thread.
 * That check hashes the file and raises the update-required flag when the hash differs from a
 * constant held by StdDataFeed. Errors from the check are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BRARIVIA.Platform.DataFeedManager;
using Utils.Common.Logging;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using BRARIVIA.Core.Server;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Platform.Providers.Interfaces;

[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
public sealed class TradingSession
{
    private readonly TimeAndSalesSetup _timeAndSalesSetup;
    private readonly PathProvider _pathProvider;

    private DataFeedType _dataFeedType = DataFeedType.OurFeedFromServer;
    /// <summary>
    /// Readonly and assigned only here, so IsEnabled always returns true.
    /// </summary>
    private readonly bool _isEnabled = true;

    /// <summary>
    /// Only pathProvider is null-checked here, but timeAndSalesSetup must be non-null by the time
    /// StartAsync runs, because it calls CreateColorSchemePresets on it.
    /// </summary>
    public TradingSession(Logger logger, TimeAndSalesSetup timeAndSalesSetup, PathProvider pathProvider)
    {
        if (pathProvider == null)
            throw new ArgumentNullException(nameof(pathProvider));

        _timeAndSalesSetup = timeAndSalesSetup;
        _pathProvider = pathProvider;
        SetLogger(logger);
    }

    public bool IsEnabled() => this._isEnabled;
    public DataFeedType GetDataFeedType() => this._dataFeedType;

    /// <summary>
    /// The new type is stored first, then auto-reconnect is switched on for every type except
    /// CQGContinuum. SetFeedClient must have been called before, or GetFeedClient returns null and
    /// the call throws NullReferenceException, with the type already changed.
    /// </summary>
    public void SetDataFeedType(DataFeedType newDataFeedType)
    {
        this._dataFeedType = newDataFeedType;
        
        if (_dataFeedType != DataFeedType.CQGContinuum)
        {
            this.GetFeedClient().SetAutoReconnect(true);
        }
    }
    
    public string ServerName { get; set; }

    private string _profileName;
    public string GetProfileName() => this._profileName;
    private void SetProfileName(string newProfileName)
    {
        this._profileName = newProfileName;
    }

    public string Login { get; set; }
    public string Password { get; set; }
    
    private string _accountNumber;
    public string GetAccountNumber() => this._accountNumber;
    public void SetAccountNumber(string newAccountNumber)
    {
        this._accountNumber = newAccountNumber;
    }
    
    private bool _isConnected;
    public bool IsConnected() => this._isConnected;
    public void SetConnected(bool newValue)
    {
        this._isConnected = newValue;
    }

    private DateTime _lastLoginTime;
    public DateTime GetLastLoginTime() => this._lastLoginTime;
    public void SetLastLoginTime(DateTime newTimestamp)
    {
        this._lastLoginTime = newTimestamp;
    }
    
    private AccountTypes _accountType;
    public AccountTypes GetAccountType() => this._accountType;
    public void SetAccountType(AccountTypes newAccountType)
    {
        this._accountType = newAccountType;
    }
    
    private bool _isDemo;
    public bool IsDemo() => this._isDemo;
    public void SetDemo(bool newValue)
    {
        this._isDemo = newValue;
    }

    private bool _isReconnecting;
    public bool IsReconnecting() => this._isReconnecting;
    public void SetReconnecting(bool newValue)
    {
        this._isReconnecting = newValue;
    }

    public List<string> messages = new List<string>();
    
    /// <summary>
    /// The accounts orders may be placed on; empty, every account.
    /// </summary>
    public List<string> AllowedAccounts { get; } = new List<string>();

    /// <summary>
    /// Zero until StartAsync sets it from the assembly version.
    /// </summary>
    public decimal CurrentVersion { get; private set; }
    
    private bool _isUpdateRequired;
    public bool IsUpdateRequired() => this._isUpdateRequired;
    /// <summary>
    /// Private; only InitIndicatorsDirectory calls it, and only with true.
    /// </summary>
    private void SetUpdateRequired(bool newValue)
    {
        this._isUpdateRequired = newValue;
    }
    
    private IDataFeedHost _feedClient;
    public IDataFeedHost GetFeedClient() => this._feedClient;
    public void SetFeedClient(IDataFeedHost newValue)
    {
        this._feedClient = newValue;
    }

    /// <summary>
    /// Null until StartAsync assigns an empty list.
    /// </summary>
    public List<InstrumentFeed> Instruments { get; private set; }

    private bool _isAuthenticated;
    public bool IsAuthenticated() => this._isAuthenticated;
    public void SetAuthenticated(bool newValue)
    {
        this._isAuthenticated = newValue;
    }
    
    private bool _isReady; 
    public bool IsReady() => this._isReady;
    public void SetReady(bool newValue)
    {
        this._isReady = newValue;
    }
	
    private bool _isStarted;
    public bool IsStarted() => this._isStarted;
    public void SetStarted(bool newValue)
    {
        this._isStarted = newValue;
    }
    
    private string _configHash;
    public string GetConfigHash() => this._configHash;
    private void SetConfigHash(string newConfigHash)
    {
        this._configHash = newConfigHash;
    }

    private Logger _logger;
    public Logger GetLogger() => this._logger;
    private void SetLogger(Logger newLogger)
    {
        this._logger = newLogger;
    }

    private ILoggerSource _infoSource;
    public ILoggerSource GetInfoSource() => this._infoSource;
    private void SetInfoSource(ILoggerSource newInfoSource)
    {
        this._infoSource = newInfoSource;
    }

    private ILoggerSource _errorSource;
    public ILoggerSource GetErrorSource() => this._errorSource;
    private void SetErrorSource(ILoggerSource newErrorSource)
    {
        this._errorSource = newErrorSource;
    }
    
    private ILoggerSource _debugSource;
    public ILoggerSource GetDebugSource() => this._debugSource;
    private void SetDebugSource(ILoggerSource newDebugSource)
    {
        this._debugSource = newDebugSource;
    }

    private ILoggerSource _warnSource;
    public ILoggerSource GetWarnSource() => this._warnSource;
    private void SetWarnSource(ILoggerSource newWarnSource)
    {
        this._warnSource = newWarnSource;
    }
    
    /// <summary>
    /// The fields are set synchronously, before the first await, so callers see them as soon as
    /// StartAsync returns its task.
    /// </summary>
    public async Task StartAsync()
    {
        var assemblyName = Assembly.GetExecutingAssembly().GetName();
        
        // Folds Major, Minor and Build into one decimal. For version 2.3.4 this gives 2 + 3/10 +
        // 4/100 = 2.34. Revision is not used.
        CurrentVersion =
            assemblyName.Version.Major +
            ((decimal)assemblyName.Version.Minor)/10.0m +
            ((decimal)assemblyName.Version.Build)/100.0m;

        SetAccountType(AccountTypes.Demo);

        ServerName = "feed.trading-server.example";
        SetProfileName("123");
        Instruments = new List<InstrumentFeed>();

        _timeAndSalesSetup.CreateColorSchemePresets();

        // Moves the file read and hashing onto the thread pool. Awaiting the task means StartAsync
        // completes only after the check. Exceptions from the check are caught inside
        // InitIndicatorsDirectory, so they do not fault this task.
        await Task.Run(InitIndicatorsDirectory);
    }

    private void PrepareDataAfterDownload()
    {
    }

    /// <summary>
    /// Reads the whole file into memory and returns its MD5 digest as lowercase hex, two characters
    /// per byte, so the result is always 32 characters. Read errors propagate to the caller.
    /// </summary>
    private string CalculateMD5Hash(string fileName)
    {
        using (var md5 = new MD5CryptoServiceProvider())
        {
            byte[] checkSum = md5.ComputeHash(File.ReadAllBytes(fileName));

            var result = new System.Text.StringBuilder();

            foreach (byte t in checkSum)
                result.Append(t.ToString("x2"));

            return result.ToString();
        }
    }

    private void InitIndicatorsDirectory()
    {
        string indicatorsDir = null;
        
        try
        {
            // The cast throws InvalidCastException if the provider does not implement this
            // interface, and the catch below logs it like any other failure.
            var mainIndicatorsDir = ((IAppDataPathProvider<PlatformPaths>)_pathProvider).GetPath(PlatformPaths.Indicators, "OBVENO", true);
            
            indicatorsDir = mainIndicatorsDir;

            // If no file exists at the path, the hash check is skipped and the update flag keeps
            // its current value.
            if (File.Exists(indicatorsDir))
            {
                // The lowercase hex string is compared with the lowercased constant, so the case
                // of the constant does not matter. The update flag is set only when the file's
                // hash differs from the constant; it is never set back to false.
                if (CalculateMD5Hash(indicatorsDir) != StdDataFeed.INDICATORS_ARCHIVE_MD5_HASH.ToLower())
                    SetUpdateRequired(true);
            }

            PrepareDataAfterDownload();
        }
        catch (Exception ex)
        {
            // Exceptions from the cast, the path lookup, the file read or hashing all end here and
            // are logged, so StartAsync still completes normally.
            LoggerHelper.LogError(GetLogger(), "InitIndicatorsDirectory error", ex, true);
        }
    }
}
