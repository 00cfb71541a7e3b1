/*
 * Drives a log panel: a capped grid store fed from a shared collection of logger items, newest
 * first, with level flags, auto-scroll tracking and optional logging of keyboard input. Changes to
 * the LogSettingsViewModel reach it through CommonSettings_PropertyChanged, which resizes the
 * store when MaximumCount changes and switches input logging when LogKeys changes. Panel state
 * round-trips through LogsSettings: GetParameter saves the grid layout, flags and settings, and
 * ParameterOnChanged restores them with the settings handler detached. Unload is throttled to one
 * run per 200 ms and skipped while paused or hidden.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows.Input;

using DevExpress.Mvvm;

using BRARIVIA.Docking.Helpers;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Settings.Common;

using Utils.Common.Collections;
using Utils.Common.Logging;

[Guid("E27A9E73-FA1A-4B99-B6E1-788AE2CD0DEE")]
internal sealed class LogsViewModel : DataSourceViewModel<LogEntry, LoggerItem>, IParameterizedViewModel<LogsSettings>
{
    private readonly IMutableEnumerable<LoggerItem> _loggerItems;
    private readonly ISession _session;
    private BRARIVIA.Docking.ViewModels.Workspaces.WorkspaceViewModel? ActiveWorkspace => _session.ActiveWorkspace;
    private readonly PathProvider _appDataPathProvider;
    private bool _isGridVisibilityFromAutoScrollEnabled;
    private LogSettingsViewModel _commonSettings;
    private bool _isError;
    private bool _isDebug;
    private bool _isInfo;
    private bool _isWarning;
    private bool _allowAutoScrolling;
    /// <summary>
    /// GridStore_CollectionChanged writes LastAdded; LastScrolled is only read and written through
    /// its property.
    /// </summary>
    private LogEntry? _lastAdded;
    private LogEntry? _lastScrolled;
    private DelegateCommand? _openLogsFolderCommand;
    /// <summary>
    /// Holds the time of the last base Unload and the minimum gap between runs; Unload updates only
    /// the time part.
    /// </summary>
    private (DateTime dateTime, TimeSpan timeLimit) _lastUpdateTime = (DateTime.Now, TimeSpan.FromMilliseconds(200));
    private bool _isVisible = true;
    /// <summary>
    /// Holds the last seen set of held-down keys, compared with each input event so that an
    /// unchanged chord is not logged again.
    /// </summary>
    private HashSet<Key> _keyboardState = new HashSet<Key>();
    /// <summary>
    /// Holds the last logged SystemKey, DeadCharProcessedKey and ImeProcessedKey as a set, so their
    /// order and duplicates are ignored when comparing.
    /// </summary>
    private HashSet<Key> _keyEventKeys = new HashSet<Key>();

    public LogSettingsViewModel CommonSettings
    {
        get => _commonSettings;
        [MemberNotNull(nameof(_commonSettings))]
        set
        {
            if (EqualityComparer<LogSettingsViewModel>.Default.Equals(_commonSettings, value))
                return;

            _commonSettings = value;
            RaisePropertyChanged(nameof(CommonSettings));
        }
    }
    public bool IsError
    {
        get => _isError;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(_isError, value))
                return;

            _isError = value;
            RaisePropertyChanged(nameof(IsError));
            // ResetDataSource only reapplies MaximumCount to the store; it does not read the level
            // flags.
            ResetDataSource();
        }
    }
    public bool IsDebug
    {
        get => _isDebug;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(_isDebug, value))
                return;

            _isDebug = value;
            RaisePropertyChanged(nameof(IsDebug));
            ResetDataSource();
        }
    }
    public bool IsInfo
    {
        get => _isInfo;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(_isInfo, value))
                return;

            _isInfo = value;
            RaisePropertyChanged(nameof(IsInfo));
            ResetDataSource();
        }
    }
    public bool IsWarning
    {
        get => _isWarning;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(_isWarning, value))
                return;

            _isWarning = value;
            RaisePropertyChanged(nameof(IsWarning));
            ResetDataSource();
        }
    }

    public bool AllowAutoScrolling
    {
        get => _allowAutoScrolling;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(_allowAutoScrolling, value))
                return;

            _allowAutoScrolling = value;
            RaisePropertyChanged(nameof(AllowAutoScrolling));
        }
    }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            if (EqualityComparer<bool>.Default.Equals(_isVisible, value))
                return;

            _isVisible = value;
            RaisePropertyChanged(nameof(IsVisible));
        }
    }

    public DelegateCommand OpenLogsFolderCommand => _openLogsFolderCommand ??= new DelegateCommand(OpenLogsFolder, null, true);

    public LogsViewModel(IMutableEnumerable<LoggerItem> loggerItems, ISession session, PathProvider appDataPathProvider)
    {
        // loggerItems and appDataPathProvider must be non-null. session is not checked, and
        // ActiveWorkspace dereferences it.
        _loggerItems = loggerItems ?? throw new ArgumentNullException(nameof(loggerItems));
        _appDataPathProvider = appDataPathProvider ?? throw new ArgumentNullException(nameof(appDataPathProvider));

        _session = session;
        CommonSettings = new LogSettingsViewModel();
        // The handler is attached only after the settings object exists, so its initial values do
        // not start input logging; LogKeys takes effect when it later changes.
        CommonSettings.PropertyChanged += CommonSettings_PropertyChanged;
    }

    public LogEntry? LastAdded
    {
        get => _lastAdded;
        set => _lastAdded = value;
    }

    public LogEntry? LastScrolled
    {
        get => _lastScrolled;
        set => _lastScrolled = value;
    }

    protected override IBindableCollection<LogEntry, LoggerItem> CreateDataSource()
    {
        // New entries are inserted at the front, and the store keeps at most
        // CommonSettings.MaximumCount of them.
        ActivatorFactory<LogEntry, LoggerItem> gridStore = new()
        {
            AddAsFirst = true,
            Source = _loggerItems,
            MaxStoreCount = CommonSettings.MaximumCount
        };
        gridStore.CollectionChanged += GridStore_CollectionChanged;
        return gridStore;
    }

    private void GridStore_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Add actions move LastAdded; removals leave it unchanged. For example, adding A, B
        // and C in one notification sets LastAdded to C, the last item in NewItems.
        if (e.Action != NotifyCollectionChangedAction.Add)
            return;

        IList? items = e.NewItems;
        LastAdded = items is { Count: > 0 }
            ? items[items.Count - 1] as LogEntry
            : null;
    }

    /// <summary>
    /// Resume and Pause set the gate that Unload checks before doing anything.
    /// </summary>
    public void Resume() => _isGridVisibilityFromAutoScrollEnabled = true;
    public void Pause() => _isGridVisibilityFromAutoScrollEnabled = false;

    private void StopLoggingInput()
    {
        InputManager.Current.PostProcessInput -= InputManager_PostProcessInput;
    }
    private void LogInput()
    {
        if (CommonSettings.LogKeys)
        {
            // Subscribes to the application-wide WPF InputManager, so key input from any window
            // reaches the handler while LogKeys is on.
            InputManager.Current.PostProcessInput += InputManager_PostProcessInput;
            LoggerHelper.LogInfo(this, Strings.LoggingIsActivated, ActiveWorkspace);
        }
        else
        {
            StopLoggingInput();
            LoggerHelper.LogInfo(this, Strings.LoggingIsDiactivated, ActiveWorkspace);
        }
    }

    private void InputManager_PostProcessInput(object sender, ProcessInputEventArgs e)
    {
        var keyEvent = e.StagingItem.Input as KeyEventArgs;
        if (keyEvent != null)
        {
            // Compared as a set, so if all three keys are None the set is {None} and matches any
            // later event with the same single value.
            var newKeyEventState = new[] { keyEvent.SystemKey, keyEvent.DeadCharProcessedKey, keyEvent.ImeProcessedKey };
            if (!_keyEventKeys.SetEquals(newKeyEventState))
            {
                _keyEventKeys = new HashSet<Key>(newKeyEventState);
                LoggerHelper.LogInfo(this, Strings.KeyEvent, ActiveWorkspace, keyEvent.SystemKey, keyEvent.DeadCharProcessedKey, keyEvent.ImeProcessedKey);
            }
        }

        var keyboardDevice = e.StagingItem.Input.Device as KeyboardDevice;
        if (keyboardDevice != null)
        {
            var currentKeys = KeyboardHelper.GetDownKeys(keyboardDevice);
            if (currentKeys != null)
            {
                var newKeyboardState = new HashSet<Key>(currentKeys);
                // Releasing all keys resets the state without logging, so pressing the same chord
                // again is logged anew.
                if (newKeyboardState.Count == 0)
                {
                    _keyboardState = newKeyboardState;
                    return;
                }

                if (_keyboardState.SetEquals(newKeyboardState))
                    return;

                _keyboardState = newKeyboardState;
                var text = KeyboardHelper.ToDisplayText(newKeyboardState);
                // Names the selected panel in the message, and falls back to a localized
                // placeholder when there is no workspace or panel.
                var workspace = _session.ActiveWorkspace?.SelectedPanel?.ToString() ?? Strings.UnknownWorkspace;
                LoggerHelper.LogInfo(this, Strings.LogKeyboardStateFormatted, workspace, text, ActiveWorkspace);
            }
        }
    }

    private void CommonSettings_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(LogSettingsViewModel.MaximumCount):
                {
                    ResetDataSource();
                    break;
                }
            case nameof(LogSettingsViewModel.LogKeys):
                LogInput();
                break;
        }
    }
    private void ResetDataSource()
    {
        // Only pushes the current MaximumCount into an existing store; before the store exists
        // CreateDataSource reads the value itself.
        IBindableCollection<LogEntry, LoggerItem>? dataSource = DataSource;
        if (dataSource != null)
            dataSource.MaxStoreCount = CommonSettings.MaximumCount;
    }

    private LogsSettings SaveParameter()
    {
        // SaveGridControl serializes the grid layout and passes that string to CreateSettings,
        // which combines it with the flags and common settings.
        var data = this.SaveGridControl(CreateSettings);
        return data;

        LogsSettings CreateSettings(string data)
        {
            var result = new LogsSettings()
            {
                GridControlStore = data,
                MaximumCount = CommonSettings.MaximumCount,
                StoreDays = CommonSettings.StoreDays,
                IsError = IsError,
                IsDebug = IsDebug,
                IsInfo = IsInfo,
                IsWarning = IsWarning,
                AllowAutoScrolling = AllowAutoScrolling,
                LogKeys = CommonSettings.LogKeys,
            };
            return result;
        }
    }

    void IParameterizedViewModel<LogsSettings>.ParameterOnChanged(ParameterSource _, LogsSettings parameter)
    {
        this.RestoreGridControl(parameter.GridControlStore);
        // Writes the fields directly and raises notifications, bypassing the setters so that each
        // flag does not call ResetDataSource; it runs once at the end.
        _isDebug = parameter.IsDebug;
        RaisePropertyChanged(nameof(IsDebug));
        _isError = parameter.IsError;
        RaisePropertyChanged(nameof(IsError));
        _isInfo = parameter.IsInfo;
        RaisePropertyChanged(nameof(IsInfo));
        _isWarning = parameter.IsWarning;
        RaisePropertyChanged(nameof(IsWarning));
        AllowAutoScrolling = parameter.AllowAutoScrolling;

        // Unsubscribed while restoring so that LogKeys and MaximumCount do not act on each
        // assignment; a changed LogKeys toggles input logging once, after the handler is back.
        bool logKeysChanged = CommonSettings.LogKeys != parameter.LogKeys;
        CommonSettings.PropertyChanged -= CommonSettings_PropertyChanged;
        // A saved MaximumCount of zero or less falls back to 1000 entries; for example 0 becomes
        // 1000, while 500 stays 500.
        CommonSettings.MaximumCount = parameter.MaximumCount > 0
            ? parameter.MaximumCount
            : 1000;
        CommonSettings.StoreDays = parameter.StoreDays;
        CommonSettings.LogKeys = parameter.LogKeys;
        CommonSettings.PropertyChanged += CommonSettings_PropertyChanged;
        if (logKeysChanged)
            LogInput();

        ResetDataSource();
    }
    LogsSettings IParameterizedViewModel<LogsSettings>.GetParameter(ParameterTargets _) => SaveParameter();

    protected override void Dispose2(bool disposing)
    {
        base.Dispose2(disposing);
        // The input handler is removed only on explicit disposal, so the InputManager event no
        // longer references this view model.
        if (!disposing)
            return;

        StopLoggingInput();
    }

    protected override void Unload()
    {
        // Skipped while paused or hidden, and within 200 ms of the last run or of construction.
        // For example, calls at 0, 150 and 260 ms after a run execute only at 260 ms.
        if (!_isGridVisibilityFromAutoScrollEnabled || !IsVisible)
            return;

        var timeDiff = DateTime.Now - _lastUpdateTime.dateTime;
        if (timeDiff < _lastUpdateTime.timeLimit)
            return;

        base.Unload();
        // Keeps the limit and stamps the time only after base.Unload has run.
        _lastUpdateTime = (DateTime.Now, _lastUpdateTime.timeLimit);
    }

    private void OpenLogsFolder()
    {
        // Casts the provider to its platform-path interface to resolve the Logs folder, then opens
        // that path with NetworkHelper.OpenLink.
        NetworkHelper.OpenLink(((IAppDataPathProvider<PlatformPaths>)_appDataPathProvider).GetPath(PlatformPaths.Logs, true), false);
    }
}
