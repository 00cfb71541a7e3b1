/*
 * Starts a WPF application in stages across several threads and shuts it down again. The
 * constructor sets up config, paths and logging, migrates legacy settings and queues
 * LoadSettingsAndStart on the thread pool. That method waits for OnStartup and then posts
 * StartPlatform to the application dispatcher. StartPlatform enforces a single instance per
 * settings root through named mutexes, opens the authorization dialog on a second STA dispatcher
 * thread and starts InitializeServicesAsync, whose startupResult the dialog awaits before
 * resources load. When a workspace is opened, OpenMainWindow builds the main window from the
 * Autofac container, and Cleanup, run once, releases storage, statistics, the settings lock file
 * and the mutexes.
 */
using SyveFen;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using CommonServiceLocator;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using Newtonsoft.Json;
using BRARIVIA.Controls.Editors;
using BRARIVIA.Controls.SmartDom;
using BRARIVIA.Core.Extensions;
using BRARIVIA.Core.Server;
using BRARIVIA.Core.Server.Auth;
using BRARIVIA.Docking;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Controls;
using BRARIVIA.Docking.DXSerialization;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.IoCModules;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Providers.Interfaces;
using BRARIVIA.Platform.Settings.Common;
using BRARIVIA.Platform.ViewModels.AutoUpdates;
using BRARIVIA.Platform.ViewModels.Connections;
using BRARIVIA.Rendering.Context;
using BRARIVIA.Rendering.Control;
using BRARIVIA.Rendering.OpenGL;
using BRARIVIA.Rendering.SharpDX;
using BRARIVIA.SystemStatistics;
using BRARIVIA.SystemStatistics.Amplitude;
using BRARIVIA.SystemStatistics.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Utils.Common;
using Utils.Common.AutomaticUpdater;
using Utils.Common.Collections;
using Utils.Common.Logging;
using Utils.Common.Queue;
using Utils.Common.Serialization;
using Utils.Common.Settings;
using Utils.Common.SystemStatistics;
using Utils.Xaml.Collections;
using Utils.Xaml.Localization;
using LocalizationProvider = Utils.Xaml.Localization.LocalizationProvider;
using PlatformResources = BRARIVIA.Platform.Properties.Resources;

namespace ChartPanels
{
    public sealed partial class PlatformApplication : Application, IActivatable
    {
        /// <summary>
        /// Extensions that CopySettingsDirectory skips when merging the legacy settings folder.
        /// Contains compares them exactly, case-sensitively, with the result of Path.GetExtension.
        /// </summary>
        private static readonly string[] ExcludedExtensions =
        {
            EmbeddedStringLoader.Lookup(1805336349),
            EmbeddedStringLoader.Lookup(1805336552),
            EmbeddedStringLoader.Lookup(1805336564),
        };
        /// <summary>
        /// Folder names that CopySettingsDirectory does not descend into. The third entry uses the
        /// same lookup as the backup folder name in MigrateLegacySettings, so a backup folder found
        /// in the legacy tree is never copied back.
        /// </summary>
        private static readonly string[] ExcludedFolders =
        {
            EmbeddedStringLoader.Lookup(1805336512),
            EmbeddedStringLoader.Lookup(1805336526),
            EmbeddedStringLoader.Lookup(1805336538),
        };
        /// <summary>
        /// Static 0/1 gate for ShowErrorMessage. It holds 1 while a message box is pending, so
        /// errors arriving together from any handler produce at most one box at a time.
        /// </summary>
        private static int messageShownFlag;
        private readonly Logger logger;
        private readonly LoggerBuffer logQueue;
        private readonly PathProvider pathProvider;
        private readonly HostAppConfig appConfig;
        private readonly Stopwatch startupTimer;
        /// <summary>
        /// Completed once by InitializeServicesAsync, either with the storage initialization task
        /// or with an error result. OnAuthorizationWindowSourceInitialized awaits it before loading
        /// resources.
        /// </summary>
        private readonly TaskCompletionSource<StartupResult> startupResult;
        private readonly DateTime startTime;
        /// <summary>
        /// Signalled at the end of OnStartup. LoadSettingsAndStart blocks on it so that
        /// commandLineArgs and localization are assigned before StartPlatform reads them. It is
        /// disposed after its single wait.
        /// </summary>
        private readonly AutoResetEvent startupReady = new AutoResetEvent(false);
        /// <summary>
        /// Signalled by RunUiDispatcher once uiDispatcher is assigned. StartPlatform waits on it
        /// before posting work to the dialog thread, then disposes it.
        /// </summary>
        private readonly AutoResetEvent dispatcherReady = new AutoResetEvent(false);
        private string[] commandLineArgs;
        /// <summary>
        /// Tasks started in the constructor that InitializeServicesAsync must await before building
        /// the container. It is set to null once they have been awaited.
        /// </summary>
        private Task[] backgroundTasks;
        private SettingsGroup settingsGroup;
        private ISerializer serializer;
        private PlatformSettings platformSettings;
        private LocalizationProvider localization;
        private QueuedSystemStatisticsTrace statisticsTrace;
        private IAmplitudeService amplitudeService;
        private IDataStorage dataStorage;
        private IFileStore fileStore;
        private MainWindow2 mainWindow;
        private DXDialogWindow hidingDialogWindow;
        private Mutex instanceMutex;
        /// <summary>
        /// Holds the mutex created by Activate together with the dispatcher of the thread that owns
        /// it. A mutex must be released on its owning thread, and ReleaseActivationMutex relies on
        /// that dispatcher to do so.
        /// </summary>
        private Tuple<Mutex, Dispatcher> activationMutex;
        /// <summary>
        /// Dispatcher of the dedicated STA thread that hosts the authorization dialog. It stays
        /// null until RunUiDispatcher runs, and stays null if that thread fails to start one.
        /// </summary>
        private Dispatcher uiDispatcher;
        private IContainer container;
        private IQueue queue;
        private AuthClient authClient;
        private IServerConnector serverConnector;
        private IServerSettingsProvider serverSettingsProvider;
        private IWorkspaceProvider workspaceProvider;
        private IXtraDocumentParser documentParser;
        private AutoUpdaterViewModel autoUpdaterViewModel;
        private AutoUpdater autoUpdater;
        private NewsFeedService newsFeedService;
        private MyTradeStatisticsTracker appContextHost;
        private ISystemStatisticSessionStore statisticSessionStore;
        /// <summary>
        /// These views are created by PreloadMainWindow, and the container registrations return the
        /// field values as they are at resolve time.
        /// </summary>
        private InstrumentSelectionView instrumentSelectionView;
        private IndicatorSelector indicatorSelector;
        private GridControlView gridControlView;
        private GridColumnsView gridColumnsView;
        private GridColumnsView5 gridColumnsView5;
        private FilterControlView filterControlView;
        private GridColumnsView4 gridColumnsView4;
        private ColumnsGridView columnsGridView;
        private GridDialogView2 gridDialogView;
        /// <summary>
        /// Open handle to the lock file in the settings root. It is held for the process lifetime
        /// and disposed in ReleaseSettingsLock.
        /// </summary>
        private Stream settingsLockStream;
        /// <summary>
        /// Set to 1 when the lock file already existed at startup, meaning the previous session did
        /// not delete it. ReportPreviousCrash swaps it back to 0 so the crash is reported once.
        /// </summary>
        private int settingsLockState;
        /// <summary>
        /// Timestamp that the previous session wrote into the lock file. It bounds which event log
        /// errors CollectEventLogErrors gathers.
        /// </summary>
        private DateTime? settingsLockTimestamp;
        /// <summary>
        /// Keeps Cleanup to a single run. OnExit, OnCloseAppNow and the terminating
        /// unhandled-exception path all call Cleanup.
        /// </summary>
        private bool isShutdownDone;
        private WindowsGroupLogger windowsGroupLogger;
        private AuthorizationWindow authorizationWindow;

        public PlatformApplication()
        {
            CompatibilitySettings.UseLightweightBarItems = false;
            this.startTime = DateTime.Now;
            this.startupTimer = Stopwatch.StartNew();
            this.startupResult = new TaskCompletionSource<StartupResult>();
            ThemeManager.EnableDefaultThemeLoading = false;
            // With explicit shutdown, closing the authorization dialog does not end the process,
            // and neither does the period before any window exists. OpenMainWindow switches the
            // mode to OnMainWindowClose once the main window is ready.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            // The handlers are subscribed before anything else, so failures in the rest of
            // construction are logged and shown.
            this.SubscribeExceptionHandlers();
            ObservableCollectionExtensions.BindObserableCollectionsToDispatcher();
            // ReadHostConfig falls back to a default config on every failure, so pathProvider
            // always receives a config object.
            this.appConfig = ReadHostConfig();
            this.pathProvider = new PlatformPathProvider(this.appConfig);
            string logsPath = this.AppPaths.GetPath(PlatformPaths.Logs, true);
            this.logger = new Logger(logsPath, 7) { LoggerId = new Guid(EmbeddedStringLoader.Lookup(1805336374)) };
            this.logQueue = new LoggerBuffer(this.logger, 20000);
            // Migration runs before settings are queued for loading, so LoadPlatformSettings reads
            // the migrated files from the current settings root.
            this.MigrateLegacySettings();
            // Settings load on a thread pool thread while the constructor returns and OnStartup
            // runs.
            this.QueueSettingsLoading();
            // Statistics setup runs in parallel with the rest of startup. InitializeServicesAsync
            // awaits this task before building the container.
            this.backgroundTasks = new Task[] { this.StartStatisticsInitialization() };
            ThemeNames.RegisterThemes();
        }

        /// <summary>
        /// The cast throws InvalidCastException if pathProvider does not implement this interface.
        /// The constructor assigns a PlatformPathProvider here.
        /// </summary>
        private IAppDataPathProvider<PlatformPaths> AppPaths => (IAppDataPathProvider<PlatformPaths>)this.pathProvider;

        protected override void OnStartup(StartupEventArgs e)
        {
            this.commandLineArgs = e.Args;
            LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805336487), this.commandLineArgs.Join(EmbeddedStringLoader.Lookup(1805336453)));
            // Six cultures are registered. GetCulture chooses between the first two entries when
            // the settings name no culture.
            this.localization = new LocalizationProvider(false)
            {
                Cultures =
                {
                    new CultureInfo(EmbeddedStringLoader.Lookup(1805336461)),
                    new CultureInfo(EmbeddedStringLoader.Lookup(1805336473)),
                    new CultureInfo(EmbeddedStringLoader.Lookup(1805334629)),
                    new CultureInfo(EmbeddedStringLoader.Lookup(1805334641)),
                    new CultureInfo(EmbeddedStringLoader.Lookup(1805334653)),
                    new CultureInfo(EmbeddedStringLoader.Lookup(1805334601)),
                },
            };
            this.AddLocalizationProvider(EmbeddedStringLoader.Lookup(1805334613));
            base.OnStartup(e);
            // Releases LoadSettingsAndStart, which can now post StartPlatform with the arguments
            // and localization set above.
            this.startupReady.Set();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The handlers are removed before Cleanup, so exceptions raised while tearing down are
            // not routed back into ShowErrorMessage during exit.
            TaskScheduler.UnobservedTaskException -= this.OnUnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException -= this.OnUnhandledException;
            this.Dispatcher.UnhandledException -= this.OnDispatcherUnhandledException;
            this.Cleanup();
            base.OnExit(e);
        }

        /// <summary>
        /// Copies the settings from a legacy, environment-expanded folder into the current settings
        /// root, then renames the legacy folder so the next start finds nothing to migrate. Every
        /// error is logged and swallowed, so startup continues with whatever the current root
        /// holds.
        /// </summary>
        private void MigrateLegacySettings()
        {
            try
            {
                string legacyPath = Environment.ExpandEnvironmentVariables(EmbeddedStringLoader.Lookup(1805334564));
                string settingsPath = this.AppPaths.GetPath(PlatformPaths.RootSettings, true);
                // If the legacy folder is the current root, there is nothing to migrate.
                if (legacyPath.CompareInvariant(settingsPath))
                {
                    return;
                }
                if (!Directory.Exists(legacyPath))
                {
                    return;
                }
                if (!Directory.Exists(settingsPath))
                {
                    Directory.CreateDirectory(settingsPath);
                }
                // Any target file that a newer legacy copy overwrites is saved into this backup
                // folder inside the new root first.
                string backupPath = Path.Combine(settingsPath, EmbeddedStringLoader.Lookup(1805336538));
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334544), legacyPath, settingsPath);
                this.CopySettingsDirectory(legacyPath, settingsPath, backupPath);
                // TrimEnd makes the suffix attach to the folder name itself. For example, a path
                // ending in a separator such as C:\Old\ becomes C:\Old plus the suffix rather than
                // a name inside the folder.
                string movedPath = legacyPath.TrimEnd('\\') + EmbeddedStringLoader.Lookup(1805334777);
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334731), legacyPath, movedPath);
                // Reached only if every copy succeeded. A copy failure jumps to the catch, and the
                // legacy folder then stays in place for another attempt.
                Directory.Move(legacyPath, movedPath);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805334692), ex, true);
            }
        }

        /// <summary>
        /// Merges one directory level into the target and recurses into subfolders, mirroring the
        /// target and backup paths. Per file: an excluded extension is skipped; a missing target is
        /// copied; a target at least as new is kept; an older target is backed up and then
        /// overwritten. For example, a legacy file written today and a target written yesterday
        /// leads to the target moving to backup and the legacy file replacing it.
        /// </summary>
        private void CopySettingsDirectory(string sourcePath, string targetPath, string backupPath)
        {
            // Only the top level is read here; subfolders are handled by the recursion below.
            foreach (string sourceFile in Directory.GetFiles(sourcePath, EmbeddedStringLoader.Lookup(1805334663), SearchOption.TopDirectoryOnly))
            {
                string extension = Path.GetExtension(sourceFile);
                if (ExcludedExtensions.Contains(extension))
                {
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334669), sourceFile);
                    continue;
                }

                string fileName = Path.GetFileName(sourceFile);
                string targetFile = Path.Combine(targetPath, fileName);
                if (File.Exists(targetFile))
                {
                    FileInfo sourceInfo = new FileInfo(sourceFile);
                    FileInfo targetInfo = new FileInfo(targetFile);
                    // The source must be strictly newer. Equal timestamps keep the target
                    // untouched.
                    if (sourceInfo.LastWriteTime > targetInfo.LastWriteTime)
                    {
                        // The backup folder is created lazily, only when a file is actually
                        // replaced.
                        if (!Directory.Exists(backupPath))
                        {
                            Directory.CreateDirectory(backupPath);
                        }
                        string backupFile = Path.Combine(backupPath, fileName);
                        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334887), targetFile, backupFile);
                        // Overwrites any earlier backup with the same name, so only the most
                        // recently replaced copy is kept.
                        File.Copy(targetFile, backupFile, true);
                        if (!Directory.Exists(targetPath))
                        {
                            Directory.CreateDirectory(targetPath);
                        }
                        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334855), sourceFile, targetFile);
                        File.Copy(sourceFile, targetFile, true);
                    }
                    else
                    {
                        LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334821), sourceFile);
                    }
                }
                else
                {
                    // In recursive calls the target folder may not exist yet, so it is created on
                    // demand.
                    if (!Directory.Exists(targetPath))
                    {
                        Directory.CreateDirectory(targetPath);
                    }
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334787), sourceFile, targetFile);
                    // This copy has no overwrite flag. If the target appears in the meantime, the
                    // exception reaches MigrateLegacySettings and stops the remaining copying and
                    // the rename.
                    File.Copy(sourceFile, targetFile);
                }
            }
            foreach (string sourceDirectory in Directory.GetDirectories(sourcePath, EmbeddedStringLoader.Lookup(1805334813), SearchOption.TopDirectoryOnly))
            {
                string directoryName = Path.GetFileName(sourceDirectory);
                if (ExcludedFolders.Contains(directoryName))
                {
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334669), sourceDirectory);
                }
                else
                {
                    // Target and backup paths reuse the source subfolder name, so backups keep the
                    // same relative layout as the settings.
                    string targetDirectory = Path.Combine(targetPath, directoryName);
                    string backupDirectory = Path.Combine(backupPath, directoryName);
                    this.CopySettingsDirectory(sourceDirectory, targetDirectory, backupDirectory);
                }
            }
        }

        private void QueueSettingsLoading()
        {
            ThreadPool.QueueUserWorkItem(this.LoadSettingsAndStart);
        }

        /// <summary>
        /// Runs on the application dispatcher after the settings have loaded. It applies culture
        /// and theme, settles single-instance ownership, starts the authorization dialog thread,
        /// builds the dialog's view model, takes the settings lock and finally starts
        /// InitializeServicesAsync.
        /// </summary>
        private void StartPlatform(string[] args)
        {
            // Created only when another process still holds the activation mutex, and released in
            // the finally block.
            Mutex restartMutex = null;
            // Not awaited, so logger configuration runs on the thread pool alongside the rest of
            // startup.
            this.StartLoggerConfiguration();
            CultureInfo culture = GetCulture(this.platformSettings);
            this.localization.SetCulture(culture);
            ApplicationThemeHelper.ApplicationThemeName = ThemeNames.NormalizeTheme(this.platformSettings.ApplicationThemeName);
            string activationMutexName = this.GetActivationMutexName();
            // An existing activation mutex means another process created it through Activate and
            // has not yet released it in Cleanup. In that case this instance waits for that
            // process instead of failing.
            bool isPreviousClosing = Mutex.TryOpenExisting(activationMutexName, out Mutex previousMutex);
            if (!isPreviousClosing)
            {
                // On a normal start, TryAcquireInstanceMutex kills this process itself when the
                // instance mutex is taken; the return covers the false result.
                if (!this.TryAcquireInstanceMutex())
                {
                    return;
                }
            }
            else
            {
                // The restart mutex admits only one waiting process per settings root. A second
                // process arriving while one waits exits through ExitAlreadyRunning.
                restartMutex = new Mutex(true, this.GetInstanceMutexName() + EmbeddedStringLoader.Lookup(1805335013), out bool createdNew);
                if (!createdNew)
                {
                    this.ExitAlreadyRunning();
                    return;
                }
            }
            try
            {
                bool isChannelInstalled = false;
                string channel = this.GetReleaseChannelArgument(args);
                if (!channel.IsNullOrWhiteSpace())
                {
                    // With a release channel argument, this process first waits until the previous
                    // process releases the activation mutex, and only then overwrites the client
                    // file.
                    if (isPreviousClosing)
                    {
                        previousMutex.WaitOne();
                    }
                    isChannelInstalled = this.InstallReleaseChannelClient(in channel);
                }
                var viewModelSource = new TaskCompletionSource<AuthorizationViewModel>();
                // The authorization dialog gets its own STA thread and dispatcher, which leaves
                // the main dispatcher free for settings, resources and later the main window. As a
                // background thread it does not keep the process alive.
                Thread uiThread = new Thread(this.RunUiDispatcher)
                {
                    IsBackground = true,
                    Name = EmbeddedStringLoader.Lookup(1805335028),
                };
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.Start(viewModelSource);
                // Blocks until RunUiDispatcher has published uiDispatcher.
                this.dispatcherReady.WaitOne();
                this.dispatcherReady.Dispose();
                if (this.uiDispatcher == null)
                {
                    LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805334990));
                    this.Shutdown(1);
                    return;
                }
                // Posted before the view model exists. ShowAuthorizationWindow blocks on
                // viewModelSource until SetResult below, so window creation overlaps with service
                // setup.
                this.uiDispatcher.BeginInvoke(new Action<TaskCompletionSource<AuthorizationViewModel>>(this.ShowAuthorizationWindow), DispatcherPriority.Background, viewModelSource);
                // Runs on this thread and creates the server connection, the workspace provider
                // and the auto updater that the view model needs.
                AuthorizationViewModel viewModel = this.CreateAuthorizationViewModel(isChannelInstalled);
                viewModelSource.SetResult(viewModel);
                // The progress text tells the user whether the dialog is waiting for a previous
                // instance to close.
                viewModel.BeginProgress(isPreviousClosing ? Strings.WaitPreviousPlatformClosing : Strings.Initialization);
                if (isPreviousClosing)
                {
                    // Waits until the previous process releases the activation mutex, then takes
                    // the instance mutex that process held. If that fails the process is killed
                    // inside TryAcquireInstanceMutex.
                    previousMutex.WaitOne();
                    if (!this.TryAcquireInstanceMutex())
                    {
                        return;
                    }
                }
                // The lock is taken only after the single-instance checks pass, so a process still
                // waiting never touches the lock file of the running session.
                this.AcquireSettingsLock();
                // Posted to the dialog thread; OnInitialized is called there only if the view
                // model reports that initialization has already completed.
                this.uiDispatcher?.BeginInvoke(new Action(() =>
                {
                    if (viewModel.IsInitialized)
                    {
                        viewModel.OnInitialized();
                    }
                }), DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                // Any startup failure shows a message box, is logged and ends the application with
                // exit code 1.
                DXMessageBox.Show(Strings.FailedInitializePlatform, this.appConfig.ProgramName, MessageBoxButton.OK, MessageBoxImage.Hand);
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805334957), ex, true);
                this.Shutdown(1);
            }
            finally
            {
                // Only the handle to the previous process's mutex is disposed here. The restart
                // mutex is released so the next waiting process can proceed.
                if (isPreviousClosing)
                {
                    previousMutex.Dispose();
                }
                restartMutex?.ReleaseMutex();
                restartMutex?.Dispose();
            }
            // Reached only when no early return happened. Being async void, it lets StartPlatform
            // return while services start.
            this.InitializeServicesAsync();
        }

        /// <summary>
        /// Returns the value that follows the channel flag. For example, arguments ["-x", flag,
        /// "beta"] yield "beta". A flag in last position or no flag at all yields null.
        /// </summary>
        private string GetReleaseChannelArgument(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == EmbeddedStringLoader.Lookup(1805334930))
                {
                    i++;
                    if (i < args.Length)
                    {
                        return args[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the channel with Latest as the fallback and writes the matching embedded client
        /// bytes over the client file in the application folder. It first deletes the updater
        /// folder and two files under the settings root. The folder uses the same lookup as the
        /// AutoUpdaterSettings key in CreateAutoUpdater, and the client file uses the same name
        /// that is passed to AutoUpdater. The result reaches AutoUpdaterViewModel as
        /// isChannelInstalled.
        /// </summary>
        private bool InstallReleaseChannelClient(in string channelName)
        {
            try
            {
                byte[] client;
                switch (ReleaseChannelExtensions.ParseReleaseChannel(channelName, ReleaseChannel.Latest))
                {
                    case ReleaseChannel.Alpha:
                        client = PlatformResources.client_alpha;
                        break;
                    case ReleaseChannel.Beta:
                        client = PlatformResources.client_beta;
                        break;
                    case ReleaseChannel.Latest:
                        client = PlatformResources.client_latest;
                        break;
                    case ReleaseChannel.Stable:
                        client = PlatformResources.client_stable;
                        break;
                    // Covers enum values outside the four named channels. The exception is caught
                    // below and turns into a false result.
                    default:
                        throw new ArgumentOutOfRangeException(EmbeddedStringLoader.Lookup(1805334939));
                }
                string clientPath = Path.Combine(AppContext.BaseDirectory, EmbeddedStringLoader.Lookup(1805335140));
                if (File.Exists(clientPath))
                {
                    File.Delete(clientPath);
                }
                string updaterFolder = this.AppPaths.GetPath(PlatformPaths.RootSettings, EmbeddedStringLoader.Lookup(1805335157), true);
                if (Directory.Exists(updaterFolder))
                {
                    Directory.Delete(updaterFolder, true);
                }
                string firstFile = this.AppPaths.GetPath(PlatformPaths.RootSettings, EmbeddedStringLoader.Lookup(1805335115), true);
                if (File.Exists(firstFile))
                {
                    File.Delete(firstFile);
                }
                string secondFile = this.AppPaths.GetPath(PlatformPaths.RootSettings, EmbeddedStringLoader.Lookup(1805335133), true);
                if (File.Exists(secondFile))
                {
                    File.Delete(secondFile);
                }
                File.WriteAllBytes(clientPath, client);
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805335095), ex, true);
                return false;
            }
        }

        private string GetSettingsLockPath()
        {
            return this.AppPaths.GetPath(PlatformPaths.RootSettings, EmbeddedStringLoader.Lookup(1805335063), true);
        }

        /// <summary>
        /// Creates or reopens the hidden lock file in the settings root and keeps it open. If the
        /// file already existed, the previous session did not remove it at shutdown, so
        /// settingsLockState becomes 1 and its stored timestamp is kept for crash reporting. Errors
        /// are logged and leave the state as set so far.
        /// </summary>
        private void AcquireSettingsLock()
        {
            try
            {
                string lockPath = this.GetSettingsLockPath();
                // Existence is checked before File.Open, because OpenOrCreate would create the
                // file and hide an earlier one.
                this.settingsLockState = File.Exists(lockPath) ? 1 : 0;
                this.settingsLockStream = File.Open(lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                this.settingsLockStream.Seek(0, SeekOrigin.Begin);
                // The old timestamp is read before WriteTimestamp overwrites the same first 8
                // bytes.
                this.settingsLockTimestamp = this.settingsLockState > 0 ? this.ReadTimestamp(this.settingsLockStream) : null;
                this.WriteTimestamp(this.settingsLockStream);
                File.SetAttributes(lockPath, FileAttributes.Hidden);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805335275), ex, true);
            }
        }

        /// <summary>
        /// Writes DateTime.Now as the 8 bytes of ToBinary at the current position, then seeks back.
        /// Starting at 0, it fills bytes 0 to 7 and returns to 0, so the next write replaces the
        /// value instead of appending. Errors are only logged.
        /// </summary>
        private void WriteTimestamp(Stream stream)
        {
            long position = stream.Position;
            try
            {
                DateTime now = DateTime.Now;
                byte[] data = BitConverter.GetBytes(now.ToBinary());
                stream.Write(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805335241), ex, true);
            }
            finally
            {
                stream.Seek(position, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Reads 8 bytes and converts them back with DateTime.FromBinary, restoring the stream
        /// position afterwards. It returns null when nothing could be read, as with an empty file,
        /// or when reading fails.
        /// </summary>
        private DateTime? ReadTimestamp(Stream stream)
        {
            long position = stream.Position;
            try
            {
                byte[] data = new byte[8];
                if (this.settingsLockStream.Read(data, 0, data.Length) <= 0)
                {
                    return null;
                }
                return DateTime.FromBinary(BitConverter.ToInt64(data, 0));
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805335213), ex, true);
                return null;
            }
            finally
            {
                stream.Seek(position, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Reports a pending crash while settingsLockState is still known, then closes and deletes
        /// the lock file. A clean shutdown therefore leaves no file behind, and the next start sees
        /// state 0.
        /// </summary>
        private void ReleaseSettingsLock()
        {
            try
            {
                this.ReportPreviousCrash();
                this.settingsLockStream?.Dispose();
                string lockPath = this.GetSettingsLockPath();
                if (File.Exists(lockPath))
                {
                    File.Delete(lockPath);
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805335184), ex, true);
            }
        }

        private void ReportPreviousCrash()
        {
            // CompareExchange returns the old value and sets 0 only when the state is 1. Only the
            // first caller sees a value above 0, so OnWorkspaceOpened and ReleaseSettingsLock
            // together log at most once.
            if (Interlocked.CompareExchange(ref this.settingsLockState, 0, 1) > 0)
            {
                Exception error = this.CollectEventLogErrors();
                LoggerHelper.LogFatal(this.logger, string.Empty, error, false);
            }
        }

        /// <summary>
        /// Builds an exception whose inner message lists error-type event log entries, newest
        /// first. With a stored lock timestamp, it takes entries until the first one not later than
        /// that time; without one, it takes at most 100 entries. If reading the log fails, it
        /// returns the outer exception without an inner one.
        /// </summary>
        private Exception CollectEventLogErrors()
        {
            try
            {
                using (EventLog eventLog = new EventLog { EnableRaisingEvents = false, Log = EmbeddedStringLoader.Lookup(1805335410) })
                {
                    StringBuilder text = new StringBuilder();
                    // EventLog.Entries are enumerated oldest first, so Reverse puts the most
                    // recent errors at the front for TakeWhile.
                    IEnumerable<EventLogEntry> entries = eventLog.Entries
                        .OfType<EventLogEntry>()
                        .Where(entry => entry.EntryType == EventLogEntryType.Error)
                        .Reverse();
                    entries = this.settingsLockTimestamp.HasValue
                        ? entries.TakeWhile(this.IsAfterLastLock)
                        : entries.Take(100);
                    int index = 1;
                    foreach (EventLogEntry entry in entries)
                    {
                        // Each entry gets a running number starting at 1 and its generation time,
                        // followed by its message.
                        text.AppendFormat(EmbeddedStringLoader.Lookup(1805335360), index, entry.TimeGenerated)
                            .AppendLine();
                        text.AppendLine(entry.Message)
                            .AppendLine().AppendLine();
                        // ReplacementStrings can be null, in which case an empty array is used.
                        foreach (string replacement in entry.ReplacementStrings ?? Array.Empty<string>())
                        {
                            text.AppendLine(replacement);
                        }
                        index++;
                    }
                    return new Exception(EmbeddedStringLoader.Lookup(1805335343), new Exception(text.ToString()));
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805335521), ex, true);
                return new Exception(EmbeddedStringLoader.Lookup(1805335343));
            }
        }

        /// <summary>
        /// Runs on the dialog thread. It creates the window, waits for the view model from the main
        /// thread and shows it modally. Cancelling shuts down the application; success ends this
        /// thread's dispatcher loop.
        /// </summary>
        private void ShowAuthorizationWindow(TaskCompletionSource<AuthorizationViewModel> viewModelSource)
        {
            this.authorizationWindow = new AuthorizationWindow();
            // Assembly preloading runs in the background and is not awaited.
            this.StartAssemblyPreloading();
            this.authorizationWindow.SourceInitialized += this.OnAuthorizationWindowSourceInitialized;
            // Blocks this thread until StartPlatform calls SetResult on the main thread.
            AuthorizationViewModel viewModel = viewModelSource.Task.Result;
            viewModel.AddWorkspaceOpenedHandler(this.OnWorkspaceOpened);
            this.authorizationWindow.BeginInit();
            this.authorizationWindow.DataContext = viewModel;
            this.authorizationWindow.EndInit();
            LoggerHelper.LogInfo(this.logger, EmbeddedStringLoader.Lookup(1805335501), this.startupTimer.Elapsed);
            this.startupTimer.Stop();
            // ShowDialog runs a nested message loop until the dialog closes.
            bool? dialogResult = this.authorizationWindow.ShowDialog();
            viewModel.RemoveWorkspaceOpenedHandler(this.OnWorkspaceOpened);
            this.authorizationWindow.SourceInitialized -= this.OnAuthorizationWindowSourceInitialized;
            // Any result other than true ends the application through the main dispatcher.
            // Activate runs on this thread, so the activation mutex belongs to this dispatcher,
            // which keeps running because it is not shut down on this path. That lets
            // ReleaseActivationMutex release the mutex later.
            if (dialogResult != true)
            {
                this.Dispatcher.BeginInvoke(new Action(this.Shutdown), DispatcherPriority.Background);
                this.Activate();
                return;
            }
            this.authorizationWindow = null;
            // On success the dialog thread's loop ends and the thread finishes.
            this.uiDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
        }

        /// <summary>
        /// Dispatcher.CurrentDispatcher creates a dispatcher for this new thread, and Run blocks
        /// until that dispatcher is shut down.
        /// </summary>
        private void RunUiDispatcher(object state)
        {
            this.uiDispatcher = Dispatcher.CurrentDispatcher;
            this.dispatcherReady.Set();
            Dispatcher.Run();
        }

        private AuthorizationViewModel CreateAuthorizationViewModel(bool isChannelInstalled)
        {
            // The application resources are emptied here; LoadResources repopulates them later.
            this.Resources.MergedDictionaries.Clear();
            NetworkHelper.EnableModernTls();
            this.InitializeServerConnection();
            this.InitializeWorkspaceProvider();
            this.InitializeAutoUpdater(isChannelInstalled);
            // newsFeedService needs the serverConnector, so it is created after
            // InitializeServerConnection.
            this.newsFeedService = new NewsFeedService(this.serverConnector, this.settingsGroup);
            AuthorizationViewModel viewModel = new AuthorizationViewModel(this.serverConnector, this.serverSettingsProvider, this.workspaceProvider, this.settingsGroup, this.autoUpdaterViewModel, this.platformSettings, this.appConfig, this.newsFeedService);
            // The updater view model starts with the authorization view model as parent.
            // OpenMainWindow later re-parents it to the main view model.
            this.autoUpdaterViewModel.SetParentViewModel(viewModel);
            return viewModel;
        }

        /// <summary>
        /// Waits for the statistics task and for storage creation, builds the container and
        /// completes startupResult. Storage initialization is started but not awaited here; its
        /// task travels in StartupResult so the dialog can track it. Any exception turns into an
        /// error result instead.
        /// </summary>
        private async void InitializeServicesAsync()
        {
            try
            {
                Task storageInitialization = null;
                // ContinueWith yields Task<Task>, which completes once initialization has been
                // started and its task assigned, so storageInitialization is set before
                // StartupResult is created. If creation faulted, task.Result throws inside the
                // continuation and the fault reaches the catch.
                Task<Task> storageTask = this.StartDataStorageCreation()
                    .ContinueWith(task => storageInitialization = this.StartDataStorageInitialization(task.Result));
                await Task.WhenAll(this.backgroundTasks.Concat(new Task[] { storageTask }));
                this.backgroundTasks = null;
                // Runs after all background tasks, because the container registers dataStorage,
                // statisticsTrace, amplitudeService and other results of those tasks.
                this.BuildContainer();
                this.startupResult.TrySetResult(new StartupResult(false, new[] { storageInitialization }));
            }
            catch (Exception ex)
            {
                LoggerHelper.LogFatal(this.logger, EmbeddedStringLoader.Lookup(1805336410), ex, true);
                this.startupResult.TrySetResult(new StartupResult(true));
            }
        }

        /// <summary>
        /// Raised on the dialog thread, and the await resumes there. An error result only tells the
        /// view model that initialization failed. Otherwise resources load on the main dispatcher
        /// and the view model starts with the storage tasks.
        /// </summary>
        private async void OnAuthorizationWindowSourceInitialized(object sender, EventArgs e)
        {
            StartupResult result = await this.startupResult.Task;
            this.amplitudeService?.LoadedObvenoAuthorization();
            AuthorizationViewModel viewModel = ((Window)sender).DataContext as AuthorizationViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.Amplitude = this.amplitudeService;
            if (result.HasError)
            {
                viewModel.OnInitializationFailed();
                return;
            }
            // Application resources belong to the main dispatcher. Awaiting the call makes them
            // exist before InitializeAsync starts.
            await this.Dispatcher.BeginInvoke(new Action(this.LoadResources));
            viewModel.InitializeAsync(result.GetTasks());
        }

        /// <summary>
        /// A missing resource or a resource of another type is logged as a warning and skipped
        /// instead of stopping startup.
        /// </summary>
        private void AddLocalizationProvider(string resourceKey)
        {
            ObjectDataProvider provider = Application.Current.TryFindResource(resourceKey) as ObjectDataProvider;
            if (provider == null)
            {
                LoggerHelper.LogWarn(this.logger, EmbeddedStringLoader.Lookup(1805335484), resourceKey);
                return;
            }
            this.localization.AddProvider(provider);
        }

        /// <summary>
        /// Runs on the main dispatcher after a workspace is chosen. It warms up windows, places the
        /// main window, resolves MainViewModel from the container, shows the window and reports
        /// progress from 800 to 1000 to the dialog. On failure the dialog gets an error that names
        /// the workspace when settings are present.
        /// </summary>
        private void OpenMainWindow(AuthorizationViewModel viewModel, WorkspaceSettings settings)
        {
            try
            {
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805333612));
                this.PreloadMainWindow();
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805333583));
                this.PreloadDialogWindow();
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805333545));
                Application.LoadComponent(new Uri(EmbeddedStringLoader.Lookup(1805333509), UriKind.Relative));
                Application.LoadComponent(new Uri(EmbeddedStringLoader.Lookup(1805333748), UriKind.Relative));
                Application.LoadComponent(new Uri(EmbeddedStringLoader.Lookup(1805333720), UriKind.Relative));
                Stopwatch timer = Stopwatch.StartNew();
                viewModel.ReportProgressAsync(800, Strings.LoadingInitializingMainWindow);
                Rect workingArea = TransformExtensions.GetPrimaryWorkingArea(this);
                // Centres the preloaded window in the primary working area. For a working area at
                // top 0 with height 1080 and a window 800 high, Top becomes 0 + (540 - 400) = 140.
                this.mainWindow.Top = workingArea.Top + (workingArea.Height / 2 - this.mainWindow.ActualHeight / 2);
                this.mainWindow.Left = workingArea.Left + (workingArea.Width / 2 - this.mainWindow.ActualWidth / 2);
                MainViewModel mainViewModel = this.container.Resolve<MainViewModel>();
                mainViewModel.SetLoadedWorkspace(settings);
                this.windowsGroupLogger.SetParentLoggerSource(mainViewModel);
                this.autoUpdaterViewModel.SetParentViewModel(mainViewModel);
                viewModel.ReportProgressAsync(820, Strings.LoadingWorkspace);
                WorkspaceViewModel workspace = mainViewModel.GetOrCreateWorkspace();
                // Tracing and creation of the statistics tracker run on the thread pool and
                // resolve their services from the container there.
                Task.Run(() =>
                {
                    TraceExtensions.TraceWorkspace(workspace.Model);
                    this.statisticsTrace.TraceSystemInfo();
                    IDataFeedSession session = this.container.Resolve<IDataFeedSession>();
                    IConnectorManager connectorManager = this.container.Resolve<IConnectorManager>();
                    ISecurityProvider securityProvider = this.container.Resolve<ISecurityProvider>();
                    this.appContextHost = new MyTradeStatisticsTracker(this.statisticSessionStore, this.statisticsTrace, session, connectorManager, securityProvider, this.platformSettings)
                    {
                        ParentLoggerSource = this.statisticsTrace,
                    };
                });
                viewModel.ReportProgressAsync(850, Strings.LoadingInitializingMainWindowPlacement);
                this.mainWindow.WindowStartupLocation = workspace.WindowStartupLocation;
                // Without saved MainWindowSettings the rectangle comes from the workspace: the
                // maximized rectangle when the state is Maximized, else the normal one. The
                // WindowState is applied only in the non-maximized case, with Normal as the
                // default.
                if (workspace.MainWindowSettings == null)
                {
                    bool isMaximized = workspace.WindowState == WindowState.Maximized;
                    Rect? windowRect = isMaximized ? workspace.WindowMaximizedRect : workspace.WindowNormalRect;
                    this.mainWindow.ApplyNormalRect(windowRect);
                    if (!isMaximized)
                    {
                        this.mainWindow.WindowState = workspace.WindowState.GetValueOrDefault(WindowState.Normal);
                    }
                }
                viewModel.ReportProgressAsync(900, Strings.LoadingInitializingWorkspace);
                mainViewModel.Initialize(workspace);
                viewModel.ReportProgressAsync(920, Strings.LoadingPreparingMainWindow);
                // From this point, closing the main window ends the application.
                this.ShutdownMode = ShutdownMode.OnMainWindowClose;
                this.mainWindow.BeginInit();
                this.mainWindow.DataContext = mainViewModel;
                this.mainWindow.EndInit();
                viewModel.ReportProgressAsync(950, Strings.LoadingPreparingMainWindow);
                // The application menu opens automatically only when the workspace setup dialog is
                // requested and the license is a demo.
                if (mainViewModel.ShowSetupWorkspaceDialog && mainViewModel.LicenseInformation.IsDemo)
                {
                    mainViewModel.ApplicationMenu.IsOpen = true;
                }
                this.mainWindow.ShowActivated = true;
                this.mainWindow.Show();
                this.EnsureThemeIsAvailable(mainViewModel);
                // DoEvents lets the window render before the workspace starts loading.
                this.Dispatcher.DoEvents();
                this.mainWindow.LoadWorkspaceAsync();
                timer.Stop();
                // ApplicationIdle priority defers InitializeAndStart until pending layout and
                // rendering work is done.
                this.Dispatcher.BeginInvoke(new Action<MainViewModel>(model => model.InitializeAndStart()), DispatcherPriority.ApplicationIdle, mainViewModel);
                LoggerHelper.LogInfo(this.logger, EmbeddedStringLoader.Lookup(1805333635), timer.Elapsed);
                viewModel.ReportProgressAsync(970, Strings.LoadingActivatingMainWindow);
                // Assigning MainWindow lets GetMessageBoxService find the main view model's
                // message box service.
                this.MainWindow = this.mainWindow;
                this.MainWindow.Activate();
                viewModel.ReportProgressAsync(1000, Strings.LoadingDone);
                viewModel.CompleteDialog(true);
                // Statistics sending starts only once the main window is up.
                this.statisticsTrace.Start();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805333867), ex, true);
                string message = settings != null ? Strings.FailedLoadPlatformWithWorkspace.Put(settings.Name) : Strings.FailedLoadPlatform;
                viewModel.ReportFailure(new Exception(message, ex), true);
            }
        }

        private string GetActivationMutexName()
        {
            return this.GetInstanceMutexName() + EmbeddedStringLoader.Lookup(1805333838);
        }

        /// <summary>
        /// If the current theme is not offered by the main view model, it falls back to the first
        /// offered theme, or to a fixed name when the list is empty. It applies that theme to the
        /// authorization window on its thread and stores it in the view model.
        /// </summary>
        private void EnsureThemeIsAvailable(MainViewModel viewModel)
        {
            if (viewModel.ThemesSource.Contains(ApplicationThemeHelper.ApplicationThemeName))
            {
                return;
            }
            string themeName = viewModel.ThemesSource.FirstOrDefault() ?? EmbeddedStringLoader.Lookup(1805333849);
            this.uiDispatcher?.Invoke(() => ThemeManager.SetThemeName(this.authorizationWindow, themeName));
            viewModel.ApplicationThemeName = themeName;
        }

        /// <summary>
        /// Combines the product short name with a value derived from the settings root path, so the
        /// instance lock is tied to that directory.
        /// </summary>
        private string GetInstanceMutexName()
        {
            string suffix = ChartExtensions.StripMatches(this.AppPaths.GetPath(PlatformPaths.RootSettings, true));
            return this.appConfig.ShortName + suffix;
        }

        /// <summary>
        /// Shows the error synchronously and then kills the process. Kill skips OnExit and Cleanup;
        /// at both call sites the settings lock has not been taken yet.
        /// </summary>
        private void ExitAlreadyRunning()
        {
            string settingsPath = this.AppPaths.GetPath(PlatformPaths.RootSettings, true);
            this.ShowErrorMessage(Strings.AppAlreadyStarted.Put(settingsPath), true);
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Creates the named mutex already owned by the calling thread and keeps it until Cleanup
        /// releases it. If it already existed, the process is killed inside ExitAlreadyRunning and
        /// the handle is not stored.
        /// </summary>
        private bool TryAcquireInstanceMutex()
        {
            string mutexName = this.GetInstanceMutexName();
            Mutex mutex = new Mutex(true, mutexName, out bool createdNew);
            if (!createdNew)
            {
                this.ExitAlreadyRunning();
            }
            else
            {
                this.instanceMutex = mutex;
            }
            return createdNew;
        }

        /// <summary>
        /// Handles the auto updater's close request on the main dispatcher. Cleanup runs before the
        /// updater's continuation, so the lock file and mutexes are free when it proceeds.
        /// Environment.Exit then ends the process without OnExit.
        /// </summary>
        private void OnCloseAppNow(object sender, CloseAppEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Cleanup();
                e.Continue.Invoke();
                this.autoUpdater.Dispose();
                Environment.Exit(0);
            }));
        }

        /// <summary>
        /// Tears down in order: statistics tracker, session duration trace, data storage, settings
        /// lock, statistics trace, container and finally the mutexes. It runs once thanks to
        /// isShutdownDone.
        /// </summary>
        private void Cleanup()
        {
            if (this.isShutdownDone)
            {
                return;
            }
            this.isShutdownDone = true;
            this.appContextHost?.Dispose();
            PlatformSettings settings = this.platformSettings;
            if (settings != null)
            {
                // Reports the session length measured from the constructor's startTime.
                TraceExtensions.TracePlatformDuration(settings, DateTime.Now - this.startTime);
            }
            // The storage is started when CanStart reports true, and then disposed.
            if (this.dataStorage?.CanStart() ?? false)
            {
                this.dataStorage.Start();
            }
            ((IDisposable)this.dataStorage)?.Dispose();
            this.ReleaseSettingsLock();
            if (this.statisticsTrace != null)
            {
                this.statisticsTrace.Stop();
                this.statisticsTrace.TrySend();
            }
            this.container?.Dispose();
            // Released on the thread that runs Cleanup. From OnExit this is the main thread that
            // acquired it in StartPlatform.
            this.instanceMutex?.ReleaseMutex();
            this.instanceMutex?.Dispose();
            this.ReleaseActivationMutex();
        }

        /// <summary>
        /// Releases the activation mutex on the thread that created it. With no recorded
        /// dispatcher, or when already on that thread, it releases directly; otherwise it invokes
        /// synchronously on that dispatcher.
        /// </summary>
        private void ReleaseActivationMutex()
        {
            if (this.activationMutex == null)
            {
                return;
            }
            var (mutex, dispatcher) = this.activationMutex;
            bool? hasAccess = dispatcher?.CheckAccess();
            if (!hasAccess.HasValue || hasAccess.GetValueOrDefault())
            {
                this.DisposeMutex(mutex);
                return;
            }
            dispatcher.Invoke(DispatcherPriority.Normal, new Action<Mutex>(this.DisposeMutex), mutex);
        }

        private void DisposeMutex(Mutex mutex)
        {
            mutex?.ReleaseMutex();
            mutex?.Dispose();
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805333813), e.Exception, true);
            this.ShowErrorMessage(e.Exception.Message, false);
        }

        /// <summary>
        /// A terminating exception is logged as fatal and cleanup runs without a message, since the
        /// process is ending. Others are logged and shown without blocking.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            if (e.IsTerminating)
            {
                LoggerHelper.LogFatal(this.logger, EmbeddedStringLoader.Lookup(1805333786), exception, true);
                this.Cleanup();
                return;
            }
            LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805333786), exception, true);
            this.ShowErrorMessage(exception?.Message, false);
        }

        /// <summary>
        /// Logs the exception and shows the inner message of a TargetInvocationException when there
        /// is one. Marking it handled keeps the dispatcher and the application running.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception exception = e.Exception;
            Exception innerException = (exception as TargetInvocationException)?.InnerException;
            LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805334012), exception, true);
            string message = innerException?.Message ?? exception.Message;
            this.ShowErrorMessage(message, false);
            e.Handled = true;
        }

        /// <summary>
        /// Shows at most one error box at a time using messageShownFlag; a message arriving while
        /// one is pending is dropped. With waitForResult the caller blocks until the box is closed,
        /// otherwise the box is posted to the main dispatcher.
        /// </summary>
        private async void ShowErrorMessage(string message, bool waitForResult)
        {
            if (Interlocked.CompareExchange(ref messageShownFlag, 1, 0) > 0)
            {
                return;
            }
            if (waitForResult)
            {
                if (!this.Dispatcher.Invoke(() => this.ShowMessage(message)))
                {
                    return;
                }
            }
            else
            {
                DispatcherOperation operation = this.Dispatcher.BeginInvoke(new Func<string, bool>(this.ShowMessage), message);
                await operation.Task;
                if (!(bool)operation.Result)
                {
                    return;
                }
            }
            // The flag is cleared only after ShowMessage returned true.
            Interlocked.Exchange(ref messageShownFlag, 0);
        }

        /// <summary>
        /// Returns null until MainWindow has a view model that supports services, and ShowMessage
        /// then falls back to DXMessageBox.
        /// </summary>
        private IMessageBoxService GetMessageBoxService()
        {
            ISupportServices supportServices = ViewHelper.GetViewModelFromView(this.MainWindow) as ISupportServices;
            return supportServices?.ServiceContainer.GetService<IMessageBoxService>();
        }

        /// <summary>
        /// Runs on the thread pool from LoadSettingsAndStart. It checks the settings root, builds
        /// the JSON serializer and settings group and loads PlatformSettings. A false result makes
        /// the application shut down with exit code 1.
        /// </summary>
        private bool LoadPlatformSettings()
        {
            try
            {
                string settingsPath = PlatformPathExtensions.GetRootSettingsPath(this.pathProvider);
                if (!this.CheckSettingsDirectory(settingsPath))
                {
                    return false;
                }
                FileSettingsStorage storage = new FileSettingsStorage(settingsPath, EmbeddedStringLoader.Lookup(1805333972));
                // This serializer is also registered in the container and assigned to
                // SerializerExtensions.Serializer in BuildContainer.
                this.serializer = new NewtonsoftJsonSerializer()
                {
                    IncludeTypeName = true,
                    IndentedOutput = true,
                    ObjectCreationHandling = ObjectCreationHandling.Auto,
                    SerializationBinder = new AssemblyTolerantSerializationBinder(),
                    SerializePasswordAsSimpleString = true,
                };
                this.settingsGroup = new SettingsGroup(storage, this.serializer);
                DeserializeErrorEventHandler deserializeError = null;
                // PrepareSettingsData rewrites the raw settings text before it is deserialized.
                this.platformSettings = this.settingsGroup.Load<PlatformSettings>(EmbeddedStringLoader.Lookup(1805333922), deserializeError, PrepareSettingsData);
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805333933), ex, true);
                return false;
            }
        }

        /// <summary>
        /// Recursively lists entries that are not matched by the exclusion pattern on their full
        /// path, are not System, and are Hidden or ReadOnly. A hidden file is returned, but a file
        /// that is both hidden and system is not.
        /// </summary>
        private IEnumerable<FileSystemInfo> GetProtectedEntries(DirectoryInfo directory)
        {
            var excludedPattern = new Regex(EmbeddedStringLoader.Lookup(1805333905), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
            return directory.EnumerateFileSystemInfos(EmbeddedStringLoader.Lookup(1805334663), SearchOption.AllDirectories)
                .Where(entry => !excludedPattern.IsMatch(entry.FullName))
                .Where(entry => (entry.Attributes & FileAttributes.System) != FileAttributes.System)
                .Where(entry => (entry.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden || (entry.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
        }

        private void ClearProtectedAttributes(DirectoryInfo directory, IEnumerable<FileSystemInfo> entries)
        {
            foreach (FileSystemInfo entry in entries)
            {
                // Each assignment writes the attributes back to disk, clearing the two flags one
                // after the other.
                entry.Attributes &= ~FileAttributes.Hidden;
                entry.Attributes &= ~FileAttributes.ReadOnly;
            }
        }

        /// <summary>
        /// Returns false when the directory is missing, which makes LoadPlatformSettings fail. If
        /// protected entries exist, it asks the user on the main dispatcher, since this runs on a
        /// thread pool thread. Only a Yes answer clears the attributes and continues.
        /// </summary>
        private bool CheckSettingsDirectory(string path)
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            if (directory.Exists)
            {
                FileAttributes attributes = directory.Attributes;
                LoggerHelper.LogInfo(this.logger, EmbeddedStringLoader.Lookup(1805334074), directory, attributes);
                FileSystemInfo[] protectedEntries = this.GetProtectedEntries(directory).ToArray();
                if (protectedEntries.Length != 0)
                {
                    LoggerHelper.LogWarn(this.logger, EmbeddedStringLoader.Lookup(1805334254), directory, string.Join(Environment.NewLine, protectedEntries.Select(entry => entry.FullName)));
                    MessageBoxResult answer = this.Dispatcher.Invoke(() => this.AskToFixHiddenFiles(directory));
                    LoggerHelper.LogInfo(this.logger, EmbeddedStringLoader.Lookup(1805334221), answer);
                    if (answer != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                    this.ClearProtectedAttributes(directory, protectedEntries);
                }
                return true;
            }
            return false;
        }

        private MessageBoxResult AskToFixHiddenFiles(DirectoryInfo directory)
        {
            // The theme is set to a fixed name before the box is shown, since settings, and with
            // them the configured theme, are not loaded yet.
            ApplicationThemeHelper.ApplicationThemeName = EmbeddedStringLoader.Lookup(1805333849);
            return DXMessageBox.Show(Strings.HasHiddenSettingsFilesMessage.Put(directory), this.appConfig.ProgramName, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        private Task StartStatisticsInitialization()
        {
            return Task.Run(this.InitializeStatistics);
        }

        private Task StartLoggerConfiguration()
        {
            return Task.Run(this.ConfigureLogger);
        }

        private Task<IDataStorage> StartDataStorageCreation()
        {
            return Task.Run<IDataStorage>(this.CreateDataStorage);
        }

        /// <summary>
        /// Resets the storage and migrates it when required, then returns the load task; Task.Run
        /// unwraps it, so the result completes when LoadAsync does. A failed migration stops the
        /// storage, replaces any earlier error archive with a new one through fileStore and throws
        /// ConfigurationException with the archive path. That faults the task passed to the dialog.
        /// </summary>
        private Task StartDataStorageInitialization(IDataStorage storage)
        {
            return Task.Run(() =>
            {
                storage.Reset();
                if (storage.IsMigrationRequired() && !this.TryMigrateDatabase(this.dataStorage, out Exception error))
                {
                    storage.Stop2();
                    string errorArchivePath = this.AppPaths.GetPath(PlatformPaths.LocalDatabaseErrors, EmbeddedStringLoader.Lookup(1805336206), true);
                    string errorDirectory = Path.GetDirectoryName(errorArchivePath);
                    if (File.Exists(errorArchivePath))
                    {
                        File.Delete(errorArchivePath);
                    }
                    Directory.CreateDirectory(errorDirectory);
                    this.fileStore.CopyFile(errorDirectory, errorArchivePath, EmbeddedStringLoader.Lookup(1805336420), false);
                    throw new ConfigurationException(EmbeddedStringLoader.Lookup(1805336439), true, errorArchivePath, error);
                }
                return storage.LoadAsync();
            });
        }

        /// <summary>
        /// Turns migration exceptions into a false result with the exception in error.
        /// </summary>
        private bool TryMigrateDatabase(IDataStorage storage, out Exception error)
        {
            try
            {
                error = null;
                return DatabaseMigrationExtensions.MigrateDatabase(this.dataStorage, this.pathProvider);
            }
            catch (Exception ex)
            {
                error = ex;
                return false;
            }
        }

        private Task StartAssemblyPreloading()
        {
            return Task.Run(this.PreloadAssemblies);
        }

        /// <summary>
        /// Loads the updater settings from the settings group, creating defaults through
        /// CreateDefaultAutoUpdaterSettings when they are absent. The updater uses the same client
        /// file name that InstallReleaseChannelClient writes.
        /// </summary>
        private AutoUpdater CreateAutoUpdater()
        {
            AutoUpdaterSettings settings = this.settingsGroup.Load<AutoUpdaterSettings>(EmbeddedStringLoader.Lookup(1805335157), this.CreateDefaultAutoUpdaterSettings);
            string rootPath = this.AppPaths.GetPath(PlatformPaths.RootSettings, true);
            return new AutoUpdater((IApplicationPathsProvider)this.pathProvider, this.appConfig.ShortName, settings, rootPath, EmbeddedStringLoader.Lookup(1805335140))
            {
                UpdateType = UpdateType.Full,
                UpdateLocation = EmbeddedStringLoader.Lookup(1805334192),
            };
        }

        private void InitializeAutoUpdater(bool isChannelInstalled)
        {
            this.autoUpdater = this.CreateAutoUpdater();
            // OnCloseAppNow lets the updater request an immediate shutdown.
            this.autoUpdater.CloseAppNow += this.OnCloseAppNow;
            this.autoUpdaterViewModel = new AutoUpdaterViewModel(this.autoUpdater, this.settingsGroup, this.appConfig, this.platformSettings, isChannelInstalled);
        }

        private void InitializeServerConnection()
        {
            // A single-thread queue shared by the auth client; BuildContainer also registers it as
            // a named IQueue.
            this.queue = new SingleThreadQueue();
            this.authClient = new AuthClient(this.queue);
            this.serverConnector = new ServerConnector(this.authClient)
            {
                WhiteLabel = this.appConfig.Id,
                AppToken = this.appConfig.GetAuthor(),
                LoggerId = new Guid(EmbeddedStringLoader.Lookup(1805334163)),
            };
            this.serverConnector.SetParentLoggerSource(this.logger);
            // ServerItemSynchronizer serves as the server settings provider for the authorization
            // view model and the container.
            this.serverSettingsProvider = new ServerItemSynchronizer(this.settingsGroup, this.authClient);
        }

        private void InitializeWorkspaceProvider()
        {
            this.documentParser = new XtraDocumentParser();
            SettingsGroup workspaceSettings = this.settingsGroup.GetSubGroup(PlatformPathExtensions.GetQuinaryPlatformPath(this.pathProvider, false), EmbeddedStringLoader.Lookup(1805334398));
            string defaultSettingsPath = PlatformPathExtensions.GetDefaultSettingsPath(this.pathProvider);
            // Default workspace settings are optional; their bytes are null when the file is
            // absent.
            byte[] defaultSettings = File.Exists(defaultSettingsPath) ? File.ReadAllBytes(defaultSettingsPath) : null;
            this.workspaceProvider = new DockingWorkspaceProvider(this.pathProvider, workspaceSettings, this.documentParser, defaultSettings);
        }

        /// <summary>
        /// Registers the modules, every service created during startup and the preloaded views,
        /// builds the container and points the global locators at it. It then routes data feed
        /// events to the repositories resolved from the container.
        /// </summary>
        private void BuildContainer()
        {
            ContainerBuilder builder = new ContainerBuilder();
            builder.RegisterModule<DockingViewModule>();
            builder.RegisterModule<IndicatorsModule>();
            builder.RegisterModule<ServiceRegistrationModule>();
            builder.RegisterModule<PanelsModule>();
            builder.RegisterModule<ServicesModule2>();
            builder.RegisterModule<ServicesModule>();
            builder.RegisterModule<ViewModelRegistrationModule>();
            builder.RegisterModule<DockingViewsModule>();
            builder.RegisterModule(new EntityFactoryModule(this.dataStorage));
            // These registrations call GetContainer lazily, because the container only exists
            // after Build.
            builder.Register(context => new AutofacContainerProvider(this.GetContainer));
            builder.Register(context => new AutofacViewLocator(this.GetContainer)).AsImplementedInterfaces().SingleInstance();
            builder.RegisterInstance(this.localization);
            builder.RegisterInstance(this.logger);
            builder.RegisterInstance(this.logQueue).As<IMutableEnumerable<LoggerItem>>();
            builder.RegisterInstance(this.pathProvider).As<PathProvider>().As<IApplicationPathsProvider>();
            builder.RegisterInstance(this.appConfig).AsSelf().As<IProductInfo>().As<IDockingHostAppConfig>();
            builder.RegisterInstance(this.settingsGroup);
            builder.RegisterInstance(this.serializer);
            builder.RegisterInstance(this.platformSettings);
            builder.RegisterInstance(this.fileStore);
            // ExternallyOwned keeps container disposal in Cleanup from disposing the application
            // object.
            builder.RegisterInstance(this).As<IActivatable>().ExternallyOwned();
            builder.RegisterInstance(this.queue).Named<IQueue>(EmbeddedStringLoader.Lookup(1805334343));
            builder.RegisterInstance(this.authClient).As(new[] { typeof(IAuthClient), typeof(IAccountInfoProvider), typeof(IExchangesProvider), typeof(ICqgDemoProvider), typeof(IServerDescriptionProvider), });
            builder.Register(this.CreateInstrumentsProvider).AsSelf().As<ISecurityProvider, IInstrumentsProvider>().SingleInstance();
            builder.RegisterInstance(this.serverConnector);
            builder.RegisterInstance(this.serverSettingsProvider);
            builder.RegisterInstance(this.documentParser);
            builder.RegisterInstance(this.workspaceProvider);
            // The updater is external too; OnCloseAppNow disposes it.
            builder.RegisterInstance(this.autoUpdater).ExternallyOwned();
            builder.RegisterInstance(this.autoUpdaterViewModel);
            builder.RegisterInstance(this.statisticsTrace).As<ISystemStatisticsTrace>();
            builder.RegisterInstance(this.amplitudeService).As<IAmplitudeService>();
            builder.RegisterInstance(this.newsFeedService).AsImplementedInterfaces();
            // The lambdas read the fields at resolve time, so these views resolve to null until
            // PreloadMainWindow has run.
            builder.Register(context => this.instrumentSelectionView);
            builder.Register(context => this.indicatorSelector);
            builder.Register(context => this.gridControlView);
            builder.Register(context => this.gridColumnsView);
            builder.Register(context => this.gridColumnsView5);
            builder.Register(context => this.filterControlView);
            builder.Register(context => this.gridColumnsView4);
            builder.Register(context => this.columnsGridView);
            builder.Register(context => this.gridDialogView);
            builder.Register(context => this.hidingDialogWindow).AsSelf().As<DXDialogWindow>();
            this.windowsGroupLogger = new WindowsGroupLogger();
            builder.Register(context => this.windowsGroupLogger).SingleInstance();
            // The dock layout service comes from mainWindow at resolve time, so it requires
            // PreloadMainWindow to have created the window.
            builder.Register(context => this.mainWindow.GetDockLayoutService());
            this.container = builder.Build();
            ViewLocator.Default = this.container.Resolve<IViewLocator>();
            ServiceLocator.SetLocatorProvider(this.CreateServiceLocator);
            SerializerExtensions.Serializer = this.serializer;
            // The session doubles as the data feed connector. Each handler below resolves its
            // repository from the container on every event.
            IDataFeedSession session = this.container.Resolve<IDataFeedSession>();
            OBVENO.DataFeedsCore.IDataFeedConnector connector = session;
            connector.NewPortfolios += this.OnNewPortfolios;
            connector.PortfoliosChanged += this.OnPortfoliosChanged;
            session.SubscribePortfolioUpdates(this.OnPortfolioUpdated);
            connector.NewSecurities += this.OnNewSecurities;
            connector.OrderChanged += this.OnOrderChanged;
            connector.NewPositions += this.OnNewPositions;
            connector.PositionsChanged += this.OnPositionsChanged;
        }

        /// <summary>
        /// Runs on the main dispatcher. It sets static control behaviours, replaces the merged
        /// resource dictionaries with one dictionary, adds localization providers and configures
        /// rendering. Errors are logged, and the elapsed time is logged in every case.
        /// </summary>
        private void LoadResources()
        {
            LoggerHelper.LogInfo(this.logger, EmbeddedStringLoader.Lookup(1805334306));
            Stopwatch timer = Stopwatch.StartNew();
            try
            {
                DevExpress.Xpf.Grid.DataControlBase.AllowInfiniteGridSize = true;
                BrushInfo.Behavior = new BrushInfoBehavior();
                ResetLayoutBehavior.LayoutsFolder = this.AppPaths.GetPath(PlatformPaths.Grids, true);
                this.Resources.MergedDictionaries.Clear();
                this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                {
                    Source = new Uri(EmbeddedStringLoader.Lookup(1805334334), UriKind.Relative),
                });
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334294));
                this.AddLocalizationProviders();
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334518));
                this.ConfigureRendering();
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805334494), ex, true);
            }
            finally
            {
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805334456), timer.Elapsed);
            }
        }

        private void AddLocalizationProviders()
        {
            this.AddLocalizationProvider(EmbeddedStringLoader.Lookup(1805334429));
            this.AddLocalizationProvider(EmbeddedStringLoader.Lookup(1805332594));
            this.AddLocalizationProvider(EmbeddedStringLoader.Lookup(1805332604));
        }

        /// <summary>
        /// Registers the render surface factories the machine supports and rewrites the chart and
        /// SmartDom renderer choices in PlatformSettings. Without OpenGL, the combined renderer
        /// becomes DXv11. Without DirectX, DXv11 becomes the combined renderer when OpenGL works,
        /// else GDIPlus. For example, with neither supported, DXv12OpenGLv11 first becomes DXv11
        /// and then GDIPlus.
        /// </summary>
        private void ConfigureRendering()
        {
            RenderingSettings rendering = this.platformSettings.Rendering;
            bool isOpenGLSupported = false;
            if (RenderSurfaceOpenGLFactory.CheckIfOpenGLIsSupported())
            {
                RenderSurfaceOpenGLFactory.AddToFactoriesCollection();
                isOpenGLSupported = true;
            }
            else
            {
                LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805332554));
                LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805332728));
                if (rendering.ChartRendererType == RenderContextType.DXv12OpenGLv11)
                {
                    rendering.ChartRendererType = RenderContextType.DXv11;
                }
                if (rendering.SmartDomRendererType == RenderContextType.DXv12OpenGLv11)
                {
                    rendering.SmartDomRendererType = RenderContextType.DXv11;
                }
            }
            // The argument tells the check whether the chart renderer is DXv11.
            if (DirectXHelper.IsDirectXRenderingSupported(rendering.ChartRendererType == RenderContextType.DXv11))
            {
                RenderSurfaceDirect2DFactory.AddToFactoriesCollection(true);
            }
            else
            {
                LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805332645));
                if (isOpenGLSupported)
                {
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805332831));
                    if (rendering.ChartRendererType == RenderContextType.DXv11)
                    {
                        rendering.ChartRendererType = RenderContextType.DXv12OpenGLv11;
                    }
                    if (rendering.SmartDomRendererType == RenderContextType.DXv11)
                    {
                        rendering.SmartDomRendererType = RenderContextType.DXv12OpenGLv11;
                    }
                }
                else
                {
                    LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805332746));
                    if (rendering.ChartRendererType == RenderContextType.DXv11)
                    {
                        rendering.ChartRendererType = RenderContextType.GDIPlus;
                    }
                    if (rendering.SmartDomRendererType == RenderContextType.DXv11)
                    {
                        rendering.SmartDomRendererType = RenderContextType.GDIPlus;
                    }
                }
            }
            Direct2DRenderSurfaceWinForms.PreferredVideoAdapterId = rendering.VideoAdapterId;
            RenderContext.UseTestFramework = rendering.UseProfiler;
            RenderControl.DefaultRenderContextType = rendering.ChartRendererType;
            SmartDOMControl.PreferRenderContextType = rendering.SmartDomRendererType;
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                // Scales the minimum anti-aliasing font size by the screen DPI. For a setting of
                // 12 at 144 DPI the scale is 1.5, so the default becomes 8.
                RenderControl.DefaultFontAntiAliasingMinSize = rendering.FontAntiAliasingMinSize / (graphics.DpiY / 96f);
            }
        }

        /// <summary>
        /// Creates the main window and the shared views, hosts them off-screen at -32000 in a
        /// 500-pixel-wide grid with one 50-pixel row per element (10 rows), then shows and hides
        /// the window once. Afterwards the grid is removed and the views stay in their fields for
        /// container resolution.
        /// </summary>
        private void PreloadMainWindow()
        {
            PropertyGridControlEx propertyGrid = new PropertyGridControlEx()
            {
                Style = this.TryFindResource(EmbeddedStringLoader.Lookup(1805332982)) as Style,
                SelectedObject = this.platformSettings,
            };
            this.instrumentSelectionView = new InstrumentSelectionView();
            this.indicatorSelector = new IndicatorSelector();
            this.gridControlView = new GridControlView();
            this.gridColumnsView = new GridColumnsView();
            this.gridColumnsView5 = new GridColumnsView5();
            this.filterControlView = new FilterControlView();
            this.gridColumnsView4 = new GridColumnsView4();
            this.columnsGridView = new ColumnsGridView();
            this.gridDialogView = new GridDialogView2();
            this.mainWindow = new MainWindow2(this.logger);
            this.mainWindow.BeginInit();
            this.mainWindow.Left = -32000;
            this.mainWindow.Top = -32000;
            this.mainWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            UIElement[] elements =
            {
                propertyGrid,
                this.instrumentSelectionView,
                this.indicatorSelector,
                this.gridControlView,
                this.gridColumnsView,
                this.gridColumnsView5,
                this.filterControlView,
                this.gridColumnsView4,
                this.columnsGridView,
                this.gridDialogView,
            };
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(500, GridUnitType.Pixel) });
            for (int i = 0; i < elements.Length; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Pixel) });
            }
            for (int i = 0; i < elements.Length; i++)
            {
                UIElement element = elements[i];
                Grid.SetRow(element, i);
                grid.Children.Add(element);
            }
            this.mainWindow.LayoutRoot.Children.Add(grid);
            // Suppresses activation and a taskbar entry during the off-screen show, and restores
            // the taskbar entry after hiding.
            this.mainWindow.ShowActivated = false;
            this.mainWindow.ShowInTaskbar = false;
            this.mainWindow.EndInit();
            this.mainWindow.Show();
            this.mainWindow.Hide();
            this.mainWindow.ShowInTaskbar = true;
            this.mainWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            grid.Children.Clear();
            this.mainWindow.LayoutRoot.Children.Remove(grid);
        }

        /// <summary>
        /// Shows and hides the dialog window off-screen in the same way, then restores activation
        /// and taskbar display. The container resolves it later as DXDialogWindow.
        /// </summary>
        private void PreloadDialogWindow()
        {
            this.hidingDialogWindow = new HidingDialogWindow();
            this.hidingDialogWindow.BeginInit();
            this.hidingDialogWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            this.hidingDialogWindow.Left = -32000;
            this.hidingDialogWindow.Top = -32000;
            this.hidingDialogWindow.ShowActivated = false;
            this.hidingDialogWindow.ShowInTaskbar = false;
            this.hidingDialogWindow.Style = this.TryFindResource(EmbeddedStringLoader.Lookup(1805332950)) as Style;
            this.hidingDialogWindow.EndInit();
            this.hidingDialogWindow.Show();
            this.hidingDialogWindow.Hide();
            this.hidingDialogWindow.ShowActivated = true;
            this.hidingDialogWindow.ShowInTaskbar = true;
        }

        private void SetProgramName()
        {
            string settingsPath = this.AppPaths.GetPath(PlatformPaths.RootSettings, true);
            FileHelper.SetProgramName(this.appConfig.ShortName, settingsPath);
        }

        private void SubscribeExceptionHandlers()
        {
            TaskScheduler.UnobservedTaskException += this.OnUnobservedTaskException;
            AppDomain.CurrentDomain.UnhandledException += this.OnUnhandledException;
            this.Dispatcher.UnhandledException += this.OnDispatcherUnhandledException;
        }

        /// <summary>
        /// Reads the embedded config from the entry assembly and checks its signature against a
        /// Base64-decoded embedded value; a mismatch throws. Every exception, including that one,
        /// yields a default HostAppConfig.
        /// </summary>
        private static HostAppConfig ReadHostConfig()
        {
            try
            {
                HostAppConfig config = OBVENO.DataFeedsCore.Extensions.ReadConfig(Assembly.GetEntryAssembly()).DeserializeProto<HostAppConfig>();
                byte[] signature = config.IconBytes;
                if (signature == null || signature.Length != 1)
                {
                    config.IconBytes = null;
                }
                if (!config.SerializeProto().CheckSign(signature, EmbeddedStringLoader.Lookup(1805332913).FromBase64()))
                {
                    throw new InvalidOperationException(EmbeddedStringLoader.Lookup(1805333184));
                }
                return config;
            }
            catch (FileNotFoundException)
            {
                return new HostAppConfig();
            }
            catch (Exception)
            {
                return new HostAppConfig();
            }
        }

        /// <summary>
        /// With no culture name in the settings, it keeps the current UI culture only if its name
        /// matches the second culture registered in OnStartup, and otherwise uses the first. A
        /// named culture is returned as is.
        /// </summary>
        private static CultureInfo GetCulture(PlatformSettings settings)
        {
            if (settings.SelectedCultureName.IsNullOrWhiteSpace())
            {
                CultureInfo currentCulture = Thread.CurrentThread.CurrentUICulture;
                return currentCulture.Name.CompareInvariant(EmbeddedStringLoader.Lookup(1805336473))
                    ? currentCulture
                    : new CultureInfo(EmbeddedStringLoader.Lookup(1805336461));
            }
            return CultureInfo.GetCultureInfo(settings.SelectedCultureName);
        }

        /// <summary>
        /// Replaces every occurrence of one fixed substring with another in the raw settings text.
        /// </summary>
        private static string PrepareSettingsData(string data)
        {
            return data.Replace(EmbeddedStringLoader.Lookup(1805333209), EmbeddedStringLoader.Lookup(1805333172));
        }

        /// <summary>
        /// Loads referenced assemblies recursively, starting from the executing assembly when null
        /// is passed. loadedNames stops repeats and cycles. Recursion continues only into
        /// assemblies that were not already loaded, loaded successfully, are not in the GAC and sit
        /// in the application folder.
        /// </summary>
        private static void LoadReferencedAssemblies(ISet<string> loadedNames, Assembly assembly)
        {
            if (assembly == null)
            {
                assembly = Assembly.GetExecutingAssembly();
            }
            string baseDirectory = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
            {
                if (loadedNames.Add(reference.FullName)
                    && !AppDomain.CurrentDomain.GetAssemblies().Any(loaded => loaded.GetName().FullName == reference.FullName)
                    && TryLoadAssembly(reference, out Assembly referenced)
                    && !referenced.GlobalAssemblyCache
                    && Path.GetDirectoryName(referenced.Location) == baseDirectory)
                {
                    LoadReferencedAssemblies(loadedNames, referenced);
                }
            }
        }

        /// <summary>
        /// Converts load failures into a logged false result, so one missing reference does not
        /// stop preloading.
        /// </summary>
        private static bool TryLoadAssembly(AssemblyName name, out Assembly assembly)
        {
            try
            {
                assembly = Assembly.Load(name);
                return true;
            }
            catch (Exception ex)
            {
                assembly = null;
                string source = EmbeddedStringLoader.Lookup(1805333127);
                string message = $"{EmbeddedStringLoader.Lookup(1805333133)}{name}{EmbeddedStringLoader.Lookup(1805333350)}";
                LoggerHelper.LogError(source, message, ex, true);
                return false;
            }
        }

        /// <summary>
        /// Creates and owns the named activation mutex on the calling thread and records that
        /// thread's dispatcher. Another process that finds this mutex in StartPlatform waits for it
        /// to be released.
        /// </summary>
        public void Activate()
        {
            string mutexName = this.GetActivationMutexName();
            this.activationMutex = new Tuple<Mutex, Dispatcher>(new Mutex(true, mutexName), Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Changed positions are passed to AddItem in the same way as new ones.
        /// </summary>
        private void OnPositionsChanged(IEnumerable<OBVENO.DataFeedsCore.Position> positions)
        {
            this.AddPositions(positions);
        }

        private void OnNewPositions(IEnumerable<OBVENO.DataFeedsCore.Position> positions)
        {
            this.AddPositions(positions);
        }

        private void OnOrderChanged(OBVENO.DataFeedsCore.Order order)
        {
            IItemCollection<OBVENO.DataFeedsCore.Order> orders = this.container.Resolve<IOrderRepository>();
            orders.AddItem(order);
        }

        private void OnNewSecurities(IEnumerable<OBVENO.DataFeedsCore.Security> securities)
        {
            this.AddSecurities(securities);
        }

        /// <summary>
        /// Changed portfolios are marked inactive, while new or individually updated portfolios are
        /// marked active.
        /// </summary>
        private void OnPortfoliosChanged(IEnumerable<OBVENO.DataFeedsCore.Portfolio> portfolios)
        {
            this.UpdatePortfolios(portfolios, false);
        }

        private void OnNewPortfolios(IEnumerable<OBVENO.DataFeedsCore.Portfolio> portfolios)
        {
            this.UpdatePortfolios(portfolios, true);
        }

        private void OnPortfolioUpdated(OBVENO.DataFeedsCore.Portfolio portfolio)
        {
            this.UpdatePortfolios(new OBVENO.DataFeedsCore.Portfolio[] { portfolio }, true);
        }

        private void AddPositions(IEnumerable<OBVENO.DataFeedsCore.Position> positions)
        {
            IItemCollection<OBVENO.DataFeedsCore.Position> collection = this.container.Resolve<IPositionCollection>();
            foreach (var position in positions)
            {
                collection.AddItem(position);
            }
        }

        private void AddSecurities(IEnumerable<OBVENO.DataFeedsCore.Security> securities)
        {
            IItemCollection<OBVENO.DataFeedsCore.Security> repository = this.container.Resolve<ISecurityRepository>();
            foreach (var security in securities)
            {
                repository.AddItem(security);
            }
        }

        private void UpdatePortfolios(IEnumerable<OBVENO.DataFeedsCore.Portfolio> portfolios, bool isActive)
        {
            IPortfolioRepository repository = this.container.Resolve<IPortfolioRepository>();
            foreach (var portfolio in portfolios)
            {
                repository.SetPortfolioActive(portfolio, isActive);
            }
        }

        /// <summary>
        /// Runs on the thread pool. It loads settings, waits for OnStartup and posts either a
        /// shutdown with exit code 1 or StartPlatform to the main dispatcher.
        /// </summary>
        private void LoadSettingsAndStart(object state)
        {
            bool settingsLoaded = this.LoadPlatformSettings();
            this.startupReady.WaitOne();
            this.startupReady.Dispose();
            if (!settingsLoaded)
            {
                this.Dispatcher.BeginInvoke(new Action<int>(this.Shutdown), 1);
                return;
            }
            this.Dispatcher.BeginInvoke(new Action<string[]>(this.StartPlatform), new object[] { this.commandLineArgs });
        }

        /// <summary>
        /// Used only when settingsLockTimestamp has a value; equal times count as not later.
        /// </summary>
        private bool IsAfterLastLock(EventLogEntry entry)
        {
            return entry.TimeGenerated > this.settingsLockTimestamp.Value;
        }

        /// <summary>
        /// Raised by the authorization view model when a workspace opens. It reports any earlier
        /// crash, traces the server name and posts OpenMainWindow to the main dispatcher.
        /// </summary>
        private void OnWorkspaceOpened(AuthorizationViewModel viewModel, WorkspaceSettings settings)
        {
            this.ReportPreviousCrash();
            TraceExtensions.TracePlatformSettingsName(this.platformSettings, viewModel.SelectedServer.Name);
            this.Dispatcher.BeginInvoke(new Action<AuthorizationViewModel, WorkspaceSettings>(this.OpenMainWindow), viewModel, settings);
        }

        /// <summary>
        /// Returns false when showing the box throws, which leaves messageShownFlag set in
        /// ShowErrorMessage.
        /// </summary>
        private bool ShowMessage(string message)
        {
            IMessageBoxService messageBoxService = this.GetMessageBoxService();
            try
            {
                if (messageBoxService != null)
                {
                    messageBoxService.Show(message, this.appConfig.ShortName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    DXMessageBox.Show(message, this.appConfig.ShortName, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return true;
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805333338), ex, true);
                return false;
            }
        }

        /// <summary>
        /// Runs as a constructor background task and creates the statistics trace, session store,
        /// log listener and amplitudeService. On failure these fields stay null, which explains the
        /// null-conditional use of amplitudeService elsewhere.
        /// </summary>
        private void InitializeStatistics()
        {
            try
            {
                HttpSystemStatisticsTransport transport = new HttpSystemStatisticsTransport(
                    new NewtonsoftJsonSerializer() { IncludeNullValues = true, IncludeTypeName = false },
                    new Uri(EmbeddedStringLoader.Lookup(1805333304)))
                {
                    UserName = EmbeddedStringLoader.Lookup(1805333491),
                    Password = EmbeddedStringLoader.Lookup(1805333502),
                };
                string source = EmbeddedStringLoader.Lookup(1805333456) + this.appConfig.ShortName;
                this.statisticsTrace = new QueuedSystemStatisticsTrace(source, this.appConfig.GetDescription(), transport)
                {
                    Interval = TimeSpan.FromMinutes(1),
                    DenyTypes = null,
                    IsDebug = false,
                };
                // The session store keeps these getters as delegates, so they read authClient when
                // called. That client is created later, in InitializeServerConnection.
                this.statisticSessionStore = new DefaultSystemStatisticSessionStore(this.GetSessionToken, this.GetLogin, this.GetAccountType, this.GetExpiryDate, this.GetProductDescription);
                SystemStatisticsLoggerListener listener = new SystemStatisticsLoggerListener(this.statisticSessionStore, this.statisticsTrace);
                this.logger.AddListener(listener);
                TraceExtensions.SetTrace(this.statisticsTrace);
                SystemStatisticsExtensions.SessionStore = this.statisticSessionStore;
                this.amplitudeService = new AmplitudeService(this.statisticSessionStore)
                {
                    ParentLoggerSource = this.logger,
                    ApiKey = EmbeddedStringLoader.Lookup(1805333471),
                    Uri = EmbeddedStringLoader.Lookup(1805333382),
                };
                TraceExtensions.TracePlatformStart(this);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805331564), ex, true);
            }
        }

        private string GetSessionToken()
        {
            return this.authClient?.SessionToken;
        }

        private string GetLogin()
        {
            // The login falls back to the one stored in the settings while no auth client exists.
            return this.authClient?.Login ?? this.platformSettings?.Login;
        }

        /// <summary>
        /// Returns null while there is no client or it is not online.
        /// </summary>
        private AccountTypes? GetAccountType()
        {
            IAuthClient client = this.authClient;
            if (client == null || !AccountInfoExtensions.IsOnline(client))
            {
                return null;
            }
            return this.authClient.AccountType;
        }

        private DateTime? GetExpiryDate()
        {
            return this.authClient?.ExpiryDate;
        }

        private string GetProductDescription()
        {
            return this.appConfig.GetDescription();
        }

        /// <summary>
        /// Runs on the thread pool from StartPlatform, after settings have loaded. It logs system
        /// info and applies the stored logger settings; errors are only logged.
        /// </summary>
        private void ConfigureLogger()
        {
            try
            {
                this.SetProgramName();
                ComputerInformation.Initialize(this.logger);
                ComputerInformation.LogSystemInfo(this.logger);
                LoggerSourceSettings settings = this.settingsGroup.Load<LoggerSourceSettings>(EmbeddedStringLoader.Lookup(1805331541));
                Logger.SetSettings(this.logger, settings);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this.logger, EmbeddedStringLoader.Lookup(1805331494), ex, true);
            }
        }

        /// <summary>
        /// Assigns fileStore and dataStorage as a side effect. StartDataStorageInitialization and
        /// Cleanup use both fields later.
        /// </summary>
        private IDataStorage CreateDataStorage()
        {
            this.fileStore = new ZipArchiveService();
            this.dataStorage = new DatabaseBackupManager(this.pathProvider, this.fileStore, this.platformSettings);
            this.dataStorage.SetParentLoggerSource(this.logger);
            return this.dataStorage;
        }

        /// <summary>
        /// Times the recursive preload, then logs every assembly loaded in the domain, even after a
        /// failure.
        /// </summary>
        private void PreloadAssemblies()
        {
            Stopwatch timer = Stopwatch.StartNew();
            try
            {
                LoadReferencedAssemblies(new HashSet<string>(), null);
            }
            catch (Exception ex)
            {
                LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805331519), ex, true);
            }
            finally
            {
                timer.Stop();
                LoggerHelper.LogInfo(this.logger, EmbeddedStringLoader.Lookup(1805331480), timer.Elapsed);
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                LoggerHelper.LogInfo(this.logger, EmbeddedStringLoader.Lookup(1805331710), assembly);
            }
        }

        /// <summary>
        /// The default update ID is the file name of the running executable.
        /// </summary>
        private AutoUpdaterSettings CreateDefaultAutoUpdaterSettings()
        {
            IApplicationPathsProvider paths = (IApplicationPathsProvider)this.pathProvider;
            return new AutoUpdaterSettings
            {
                AutoUpdateID = Path.GetFileName(paths.ExecutableFilePath),
            };
        }

        private IContainer GetContainer()
        {
            return this.container;
        }

        /// <summary>
        /// Resolved once as a singleton. The auth client is passed for two constructor parameters.
        /// </summary>
        private CachedInstrumentsProvider CreateInstrumentsProvider(IComponentContext context)
        {
            IConnectorManager connectorManager = context.Resolve<IConnectorManager>();
            IExchangeLookup exchangeLookup = context.Resolve<IExchangeLookup>();
            return new CachedInstrumentsProvider(this.authClient, exchangeLookup, connectorManager, this.settingsGroup, this.authClient);
        }

        private IServiceLocator CreateServiceLocator()
        {
            return new AutofacServiceLocator(this.container);
        }

        /// <summary>
        /// Outcome of InitializeServicesAsync. The error-only constructor leaves the task list
        /// null, and GetTasks is called only when HasError is false.
        /// </summary>
        private sealed class StartupResult
        {
            private readonly bool hasError;
            private readonly IEnumerable<Task> tasks;

            public StartupResult(bool hasError, IEnumerable<Task> tasks)
                : this(hasError)
            {
                this.tasks = tasks;
            }

            public StartupResult(bool hasError)
            {
                this.hasError = hasError;
            }

            public bool HasError => this.hasError;

            public IEnumerable<Task> GetTasks()
            {
                return this.tasks;
            }
        }
    }
}
