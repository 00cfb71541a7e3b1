/*
 * Dialog state for general platform settings: the constructor copies values out of
 * PlatformSettings into bindable properties, which carry display, grouping and range attributes
 * for an editor, and Apply writes them back. Rendering, video adapter and continuous-profile
 * changes raise a restart flag, which Apply turns into an informational message before copying
 * values and closing the window. The clear-cache command runs the history data source's cache
 * clear and then deletes an on-disk Cache folder on a worker task. A wait indicator is shown
 * during that work, followed by a success or error confirmation.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using DevExpress.Mvvm;
using BRARIVIA.Attributes.Editors;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Providers;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Rendering.Context;
using Utils.Common.Logging;

internal sealed partial class GeneralSettingsViewModel : ViewModelBase, IWithDefaultDialogSize
{
    private readonly PlatformSettings _platformSettings;
    private readonly HistoryMarketDataSource _historyMarketDataSource;
    private readonly IDialogService2 _dialogService;
    private readonly IProductInfo _productInfo;
    private readonly PathProvider _pathProvider;
    /// <summary>
    /// Set by the change callbacks of restart-sensitive setters and read by Apply;
    /// CopyPropertiesFromSettings clears it after loading so initial values do not count as edits.
    /// </summary>
    private bool _needRestart;
    private bool _isWaitIndicatorVisible;
    private int _databaseBackupPeriod;
    private int _maxDatabaseStoreBackups;
    private int _valueAreaPercent;
    private int _depthLevelsCount;
    private ContinuousProfileSources _continuousProfileSource;
    private RendererTypes _rendererType;
    private bool _showRendererInfo;
    private int _videoAdapterId;
    private Size _defaultDialogSize;
    private int _maxCandlesPerChart;
    private ScreenshotTargets _screenshotTarget;
    /// <summary>
    /// Set to true only at the end of Apply, after the window has been closed.
    /// </summary>
    private bool _isOk;
    private readonly ICommand _okCommand;
    private readonly ICommand _clearCacheCommand;

    public GeneralSettingsViewModel(
        PlatformSettings platformSettings,
        HistoryMarketDataSource historyMarketDataSource,
        IDialogService2 dialogService,
        IProductInfo productInfo,
        PathProvider pathProvider
    ) {
        _platformSettings = platformSettings ?? throw new ArgumentNullException(nameof(platformSettings));
        _historyMarketDataSource = historyMarketDataSource ?? throw new ArgumentNullException(nameof(historyMarketDataSource));
        _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        _productInfo = productInfo ?? throw new ArgumentNullException(nameof(productInfo));
        _pathProvider = pathProvider ?? throw new ArgumentNullException(nameof(pathProvider));

        // Initial dialog size reported through IWithDefaultDialogSize.
        DefaultDialogSize = new Size(400, 400);

        // Must run before the commands exist and ends by clearing the restart flag that its own
        // setter calls raised.
        CopyPropertiesFromSettings(_platformSettings);

        // OK is gated by CanApply, so it is available only while the whole object passes
        // validation; clearing the cache has no gate.
        _okCommand = new DelegateCommand(Apply, CanApply);
        _clearCacheCommand = new DelegateCommand(ClearCache);
    }

    [BrowsableAttribute(false)]
    public Size DefaultDialogSize
    {
        get => _defaultDialogSize;
        set => SetValue(ref _defaultDialogSize, value);
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ValueAreaPercent), GroupName = "Common", Order = 10)]
    [Range(1, 100)]
    public int ValueAreaPercent
    {
        get => _valueAreaPercent;
        set => SetValue(ref _valueAreaPercent, value);
    }

    /// <summary>
    /// Zero is allowed here, unlike the other numeric settings whose minimums are 1 or 10000.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DepthLevelsCount), GroupName = "DepthOfMarket")]
    [Range(0, int.MaxValue)]
    public int DepthLevelsCount
    {
        get => _depthLevelsCount;
        set => SetValue(ref _depthLevelsCount, value);
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ContinuousProfileSource), GroupName = "Common", Order = 20)]
    public ContinuousProfileSources ContinuousProfileSource
    {
        get => _continuousProfileSource;

        // The callback runs only when SetValue sees a new value, so reassigning the current value
        // leaves the restart flag unchanged.
        set => SetValue(ref _continuousProfileSource, value, () => {
            _needRestart = true;
        });
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxCandlesPerChart), GroupName = "Common", Order = 30)]
    [Range(10000, 100000000)]
    public int MaxCandlesPerChart
    {
        get => _maxCandlesPerChart;
        set => SetValue(ref _maxCandlesPerChart, value);
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ScreenshotTarget), GroupName = "Common", Order = 35)]
    public ScreenshotTargets ScreenshotTarget
    {
        get => _screenshotTarget;
        set => SetValue(ref _screenshotTarget, value);
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.RendererType), GroupName = "Rendering", Order = 100)]
    public RendererTypes RendererType
    {
        get => _rendererType;

        set => SetValue(ref _rendererType, value, () => {
            _needRestart = true;
        });
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.ShowRendererInfo), GroupName = "Rendering", Order = 110)]
    public bool ShowRendererInfo
    {
        get => _showRendererInfo;

        set => SetValue(ref _showRendererInfo, value, () => {
            _needRestart = true;
        });
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.VideoAdapter), GroupName = "Rendering", Order = 120)]
    [ComboBoxEditor(typeof(VideoAdapterInfo), DisplayMember = "Description", ValueMember = "Id")]
    public int VideoAdapterId
    {
        get => _videoAdapterId;
        set => SetValue(ref _videoAdapterId, value, () => {
            _needRestart = true;
        });
    }

    /// <summary>
    /// Stored in settings as a TimeSpan; this property holds whole days.
    /// </summary>
    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.DatabaseBackupPeriod), GroupName = "Database", Order = 130)]
    [Range(1, 21)]
    public int DatabaseBackupPeriod
    {
        get => _databaseBackupPeriod;
        set => SetValue(ref _databaseBackupPeriod, value);
    }

    [Display(ResourceType = typeof(Strings), Name = nameof(Strings.MaxDatabaseStoreBackups), GroupName = "Database", Order = 140)]
    [Range(1, 100)]
    public int MaxDatabaseStoreBackups
    {
        get => _maxDatabaseStoreBackups;
        set => SetValue(ref _maxDatabaseStoreBackups, value);
    }

    private void CopyPropertiesFromSettings(PlatformSettings commonSettings)
    {
        ValueAreaPercent = commonSettings.ValueAreaPercent;
        DepthLevelsCount = commonSettings.DepthLevelsCount;
        ContinuousProfileSource = commonSettings.ContinuousProfileSource;
        MaxDatabaseStoreBackups = commonSettings.MaxDatabaseStoreBackups;
        // The cast truncates fractional days, so a stored period of 2.9 days shows as 2 and is
        // written back as exactly 2 days.
        DatabaseBackupPeriod = (int)commonSettings.DatabaseBackupPeriod.TotalDays;
        MaxCandlesPerChart = commonSettings.MaxCandlesPerChart;
        ScreenshotTarget = commonSettings.ScreenshotTarget;
        // Maps the chart renderer's context type to the editor enum; a value other than these
        // three makes the switch expression throw, as it has no default arm.
        RendererType = commonSettings.Rendering.ChartRendererType switch {
            RenderContextType.Direct2D => RendererTypes.Direct2D,
            RenderContextType.GDI => RendererTypes.GDI,
            RenderContextType.OpenGLSkia => RendererTypes.OpenGLSkia
        };
        ShowRendererInfo = commonSettings.Rendering.UseProfiler;
        VideoAdapterId = commonSettings.Rendering.VideoAdapterId;
        // Every restart-sensitive setter above may have fired its callback while loading, so the
        // flag is reset to mean edits made by the user only.
        _needRestart = false;
    }

    private void CopyPropertiesToSettings(PlatformSettings commonSettings)
    {
        commonSettings.DepthLevelsCount = DepthLevelsCount;
        commonSettings.ValueAreaPercent = ValueAreaPercent;
        commonSettings.ContinuousProfileSource = ContinuousProfileSource;
        commonSettings.MaxDatabaseStoreBackups = MaxDatabaseStoreBackups;
        commonSettings.DatabaseBackupPeriod = TimeSpan.FromDays(DatabaseBackupPeriod);
        commonSettings.MaxCandlesPerChart = MaxCandlesPerChart;
        commonSettings.ScreenshotTarget = ScreenshotTarget;

        // Reverse of the mapping in CopyPropertiesFromSettings; the single editor choice is
        // applied to both the chart renderer and the SmartDom renderer.
        var renderType = RendererType switch {
            RendererTypes.Direct2D => RenderContextType.Direct2D,
            RendererTypes.GDI => RenderContextType.GDI,
            RendererTypes.OpenGLSkia => RenderContextType.OpenGLSkia
        };

        var oldRendering = commonSettings.Rendering;

        // Compared before assignment so a change is detected if either renderer type differed, for
        // example chart already Direct2D but SmartDom on GDI when Direct2D is chosen.
        var rendererTypeChanged = oldRendering.ChartRendererType != renderType || oldRendering.SmartDomRendererType != renderType;

        oldRendering.ChartRendererType = renderType;
        oldRendering.SmartDomRendererType = renderType;
        oldRendering.UseProfiler = ShowRendererInfo;
        oldRendering.VideoAdapterId = VideoAdapterId;

        // Settings are traced only when a renderer type actually changed.
        if (rendererTypeChanged)
            TraceExtensions.TracePlatformSettings(commonSettings);
    }

    [BrowsableAttribute(false)]
    public bool IsOk
    {
        get => _isOk;
        // Plain setter without change notification, unlike the other properties.
        set => _isOk = value;
    }

    [BrowsableAttribute(false)]
    public bool IsWaitIndicatorVisible
    {
        get => _isWaitIndicatorVisible;
        set => SetValue(ref _isWaitIndicatorVisible, value);
    }

    [BrowsableAttribute(false)]
    public ICommand OkCommand => _okCommand;

    /// <summary>
    /// Called by the OK command to decide whether it can execute.
    /// </summary>
    private bool CanApply() => ValidationExtensions2.IsValidObject(this, true);

    private void Apply()
    {
        // The message is informational only; the values are still copied and the window closed
        // whatever the restart flag says.
        if (_needRestart)
        {
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.NeedRestartToApplySettings, Strings.CommonSettingsTitle, MessageBoxButton.OK, MessageBoxImage.Information, "");
        }

        CopyPropertiesToSettings(_platformSettings);

        // Closes the window through the view service before marking the result as accepted.
        GetService<ICurrentWindowService>().Close();
        IsOk = true;
    }

    [BrowsableAttribute(false)]
    public ICommand ClearCacheCommand => _clearCacheCommand;

    /// <summary>
    /// async void so it can be a command action; awaiting inside the try means exceptions from the
    /// worker task reach the catch instead of escaping.
    /// </summary>
    private async void ClearCache()
    {
        try
        {
            // The indicator is switched off on both the success and failure paths so it cannot
            // stay visible.
            IsWaitIndicatorVisible = true;
            await Task.Run(() => ClearData());
            IsWaitIndicatorVisible = false;
            _dialogService.ShowConfirmation(_productInfo.GetProductName(), Strings.CacheHasBeenClearedMessage, false, null);
        }
        catch (Exception e)
        {
            this.LogError(Strings.ClearingLocalCacheError, e, true);
            IsWaitIndicatorVisible = false;
            _dialogService.ShowConfirmation(_productInfo.GetProductName(), Strings.ClearingLocalCacheError, true, null);
        }
    }

    private void ClearCacheFolder()
    {
        try
        {
            // The folder sits under the path returned by GetPlatformPath; the existence check
            // avoids an error when the folder was never created or was already cleared, and the
            // delete is recursive.
            var cachePath = Path.Combine(PlatformPathExtensions.GetPlatformPath(_pathProvider, true), "Cache");

            if (Directory.Exists(cachePath))
                Directory.Delete(cachePath, true);
        }
        catch (Exception e)
        {
            // Failures here are logged and swallowed, so ClearCache reports an error only when the
            // history data source's ClearCache throws.
            this.LogError("", e, true);
        }
    }

    private void ClearData()
    {
        // Runs on the worker task: the history data source cache is cleared first, then the
        // folder; a throw in the first step skips the folder deletion.
        _historyMarketDataSource.ClearCache();
        ClearCacheFolder();
    }
}
