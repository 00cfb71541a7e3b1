/*
 * Turns an AutoUpdater's events into bindable properties and commands for an update UI. The
 * constructor attaches handlers to the updater's checking, download, extract, install, progress,
 * settings, cancel and failure events. Most handlers pass their work to the GUI through GuiAsync
 * and move State, which then sets InProgress, resets Progress and records a rollback state used on
 * cancellation. InitializeAsync loads the updater and sets Branch from it. StartPeriodicCheck arms
 * a two-hour recheck timer and also changes how later available updates are announced. Dispose
 * stops the timer and detaches the same handlers the constructor attached.
 */
using ChartPanels;
using DevExpress.Mvvm;
using BRARIVIA.Controls.Extensions;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Common;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Utils.Common;
using Utils.Common.AutomaticUpdater;
using Utils.Common.Exceptions;
using Utils.Common.Formatters;
using Utils.Common.Logging;
using Utils.Common.Settings;

namespace BRARIVIA.Platform.ViewModels.AutoUpdates
{
    internal sealed class AutoUpdaterViewModel : ViewModelBase, IDisposable
    {
        private readonly AutoUpdater autoUpdater;
        private readonly SettingsGroup autoUpdaterSettings;
        private readonly HostAppConfig assemblyInfo;
        private readonly bool enableLogin;
        private UpdateStatus state;
        /// <summary>
        /// Last settled state (None, UpToDate, UpdateAvailable or UpdateReadyToInstall) seen before
        /// a transition; OnCancelled switches back to it.
        /// </summary>
        private UpdateStatus rollback;
        /// <summary>
        /// Guard for ShowUpdateWindow: 0 when no update dialog is open, 1 while one is; it is
        /// changed only through Interlocked.
        /// </summary>
        private int inProgressInt;
        private bool initialized;
        private string progessMessage;
        private string progessDescription;
        private int progress;
        private bool inProgress;
        /// <summary>
        /// Created by StartPeriodicCheck and disposed in DisposeCore; stays null if periodic
        /// checking never started.
        /// </summary>
        private Timer updateTimer;
        /// <summary>
        /// Becomes 1 on the first StartPeriodicCheck call. After that the timer is never created
        /// again, and OnUpdateAvailable shows a confirmation instead of the update dialog.
        /// </summary>
        private int initializedInt;
        /// <summary>
        /// Copied once from PlatformSettings at construction; later changes to those settings are
        /// not picked up here.
        /// </summary>
        private bool allowAlpha;
        private ReleaseChannel branch;

        #region Construction and destruction

        /// <summary>
        /// All reference arguments must be non-null. The handlers attached below must stay matched
        /// one for one with the removals in DisposeCore, or the updater keeps this instance alive.
        /// </summary>
        public AutoUpdaterViewModel(AutoUpdater autoUpdater, SettingsGroup autoUpdaterSettings, HostAppConfig assemblyInfo, PlatformSettings platformSettings, bool enableLogin)
        {
            if (autoUpdater == null)
                throw new ArgumentNullException(nameof(autoUpdater));
            if (autoUpdaterSettings == null)
                throw new ArgumentNullException(nameof(autoUpdaterSettings));
            if (assemblyInfo == null)
                throw new ArgumentNullException(nameof(assemblyInfo));
            if (platformSettings == null)
                throw new ArgumentNullException(nameof(platformSettings));
            this.autoUpdater = autoUpdater;
            this.autoUpdaterSettings = autoUpdaterSettings;
            this.assemblyInfo = assemblyInfo;
            this.enableLogin = enableLogin;
            this.allowAlpha = platformSettings.AllowAlpha;
            autoUpdater.BeforeChecking += OnBeforeChecking;
            autoUpdater.UpdateAvailable += OnUpdateAvailable;
            autoUpdater.UpToDate += OnUpToDate;
            autoUpdater.BeforeDownloading += OnBeforeDownloading;
            autoUpdater.BeforeExtracting += OnBeforeExtracting;
            autoUpdater.BeforeInstalling += OnBeforeInstalling;
            autoUpdater.ReadyToBeInstalled += OnReadyToBeInstalled;
            autoUpdater.UpdateSuccessful += OnUpdateSuccessful;
            autoUpdater.ProgressChanged += OnProgressChanged;
            autoUpdater.SettingsChanged += OnSettingsChanged;
            autoUpdater.Cancelled += OnCancelled;
            // Error handlers

            autoUpdater.DownloadingFailed += OnFail;
            // Download and extract failures go to OnFail, which can show a dialog for
            // FailArgs.Net46Required. Check and update failures go to OnCheckingFail, which only
            // logs and sets a failure state.
            autoUpdater.ExtractingFailed += OnFail;
            autoUpdater.CheckingFailed += OnCheckingFail;
            autoUpdater.UpdateFailed += OnCheckingFail;
            // Commands
            this.CancelUpdateCommand = new DelegateCommand(() => autoUpdater.Cancel());
            this.RecheckUpdateCommand = new DelegateCommand(() => autoUpdater.ForceCheckForUpdate(true));
            // CanSkipUpdate returns false, so this command is never executable; skipping happens
            // only through the dialog result in ShowUpdateWindow.
            this.SkipUpdateCommand = new DelegateCommand(this.HandleSkipUpdate, this.CanSkipUpdate);
            // Executable only while State is UpdateAvailable.
            this.UpdateNowCommand = new DelegateCommand(this.HandleUpdateNow, this.CanUpdateNow);
            ChangeBranchCommand = new DelegateCommand<ReleaseChannel>(HandleChangeBranch);
        }

        #endregion

        public bool IsInitialized
        {
            get => this.initialized;
            set => this.SetProperty(ref this.initialized, value, nameof(this.IsInitialized));
        }

        public string ProgressMessage
        {
            get => this.progessMessage;
            set => this.SetProperty(ref this.progessMessage, value, nameof(this.ProgressMessage));
        }

        public string ProgressDescription
        {
            get => this.progessDescription;
            set => this.SetProperty(ref this.progessDescription, value, nameof(this.ProgressDescription));
        }

        public int Progress
        {
            get => this.progress;
            set => this.SetProperty(ref this.progress, value, nameof(this.Progress));
        }

        public bool InProgress
        {
            get => this.inProgress;
            set => this.SetProperty(ref this.inProgress, value, nameof(this.InProgress));
        }

        /// <summary>
        /// Equal values are ignored, so OnStateChanged runs once per real transition, after
        /// PropertyChanged for State has been raised.
        /// </summary>
        public UpdateStatus State
        {
            get => this.state;
            set
            {
                if (this.state == value)
                    return;
                var previousState = this.state;
                this.state = value;
                RaisePropertyChanged();
                this.OnStateChanged(previousState, value);
            }
        }

        /// <summary>
        /// Passes straight through to the updater; no change notification is raised here.
        /// </summary>
        public string Login
        {
            get => this.autoUpdater.Login;
            set => this.autoUpdater.Login = value;
        }

        public ReleaseChannel Branch
        {
            get => this.branch;
            set
            {
                // SaveBranch runs only when the value actually changes. It pushes the channel name
                // to the updater and the version suffix.
                this.SetProperty(ref this.branch, value, nameof(Branch), SaveBranch);
            }
        }

        public bool AllowAlpha
        {
            get => this.allowAlpha;
            set => SetProperty(ref this.allowAlpha, value, nameof(this.AllowAlpha));
        }

        /// <summary>
        /// CompareExchange returns the previous flag value. If it is already 1, another dialog is
        /// open and this call returns at once. The flag is cleared only after the modal dialog
        /// returns.
        /// </summary>
        private void ShowUpdateWindow()
        {
            if (Interlocked.CompareExchange(ref this.inProgressInt, value: 1, comparand: 0) > 0)
                return;
            ICurrentWindowServiceEx currentWindowService = this.GetService<ICurrentWindowServiceEx>();
            if (currentWindowService?.IsClosed == true)
                return;
            var viewModel = new UpdateInfoViewModel(this.autoUpdater);
            // Shows two buttons: a cancel-style "later" command and a default "now" command. Their
            // ids are looked-up strings that are compared against the result below.
            var dialogResult = this.GetService<IDialogService>(EmbeddedStringLoader.Lookup(1805335157)).ShowDialog(
                dialogCommands: new[]
                                {
                                    new UICommand
                                        {
                                            Id = EmbeddedStringLoader.Lookup(1805379588),
                                            Caption = Strings.UpdateLaterButton,
                                            IsCancel = true
                                        },
                                    new UICommand
                                        {
                                            Id = EmbeddedStringLoader.Lookup(1805379600),
                                            Caption = Strings.UpdateNowButton,
                                            IsDefault = true
                                        }
                                },
                title: Strings.AvaliableNewVersionTitle,
                viewModel: viewModel,
                documentType: typeof(LayoutPlaceholderView).GetViewKey(),
                parameter: null,
                parentViewModel: this);
            Interlocked.Exchange(ref this.inProgressInt, value: 0);
            string resultMessageId = dialogResult?.Id?.ToString();
            // A result matching the "now" id installs, and a third looked-up id skips. Anything
            // else, including a dialog closed with no command (null result), only clears
            // InProgress and leaves State at UpdateAvailable.
            if (resultMessageId == EmbeddedStringLoader.Lookup(1805379600))
                this.autoUpdater.InstallNow();
            else if (resultMessageId == EmbeddedStringLoader.Lookup(1805379614))
                this.autoUpdater.SkipUpdate();
            else
                this.InProgress = false;
        }

        /// <summary>
        /// For example, UpdateAvailable to Checking stores UpdateAvailable as rollback. Checking to
        /// UpdateDownloading then leaves rollback alone, because Checking is not a settled state.
        /// </summary>
        private void OnStateChanged(UpdateStatus previousState, UpdateStatus value)
        {
            if (previousState is UpdateStatus.None or UpdateStatus.UpToDate or UpdateStatus.UpdateAvailable or UpdateStatus.UpdateReadyToInstall)
                this.rollback = previousState;

            switch (value)
            {
                case UpdateStatus.Checking:
                case UpdateStatus.UpdateDownloading:
                case UpdateStatus.UpdateExtracting:
                case UpdateStatus.UpdateInstalling:
                    this.InProgress = true;
                    break;
                case UpdateStatus.None:
                case UpdateStatus.UpToDate:
                case UpdateStatus.UpdateAvailable:
                case UpdateStatus.UpdateReadyToInstall:
                case UpdateStatus.UpdateCheckingFail:
                case UpdateStatus.UpdateFail:
                    this.InProgress = false;
                    break;
            }

            // Every transition restarts the progress bar from 0, including moves between busy
            // states such as downloading to extracting.
            this.Progress = 0;
        }

        /// <summary>
        /// Saves the updater's settings under this class's name as the key.
        /// </summary>
        private void OnSettingsChanged(AutoUpdaterSettings settings)
        {
            this.autoUpdaterSettings.Save(nameof(AutoUpdaterViewModel), settings);
        }

        /// <summary>
        /// Progress can be reported from a non-UI thread, so the assignment is passed through
        /// GuiAsync.
        /// </summary>
        private void OnProgressChanged(object sender, int value)
        {
            this.GuiAsync(() => this.Progress = value);
        }

        private void OnUpdateSuccessful(object sender, SuccessArgs e)
        {
            this.GuiAsync(() => this.InProgress = false);
        }

        /// <summary>
        /// No prompt comes at this stage: the state is queued for the GUI and installation starts
        /// immediately.
        /// </summary>
        private void OnReadyToBeInstalled(object sender, EventArgs e)
        {
            this.SwitchState(UpdateStatus.UpdateReadyToInstall);
            this.autoUpdater.InstallNow();
        }

        private void OnBeforeInstalling(object sender, BeforeArgs e)
        {
            this.SwitchState(UpdateStatus.UpdateInstalling);
        }

        private void OnBeforeExtracting(object sender, BeforeArgs e)
        {
            this.SwitchState(UpdateStatus.UpdateExtracting);
        }

        private void OnBeforeDownloading(object sender, BeforeArgs e)
        {
            this.SwitchState(UpdateStatus.UpdateDownloading);
        }

        private void OnUpToDate(object sender, SuccessArgs e)
        {
            this.SwitchState(UpdateStatus.UpToDate);
        }

        /// <summary>
        /// Returns to the last settled state. For example, a download cancelled after
        /// UpdateAvailable goes back to UpdateAvailable, not to None.
        /// </summary>
        private void OnCancelled(object sender, EventArgs e)
        {
            LoggerHelper.LogWarn(this, EmbeddedStringLoader.Lookup(1805379813));
            this.SwitchState(this.rollback);
        }

        /// <summary>
        /// Logs first, then on the GUI either shows a close-only failure dialog when Net46Required
        /// is set, leaving State unchanged, or sets UpdateFail with the error message.
        /// </summary>
        private void OnFail(object sender, FailArgs e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805379780), e.ErrorMessage);
            this.GuiAsync(() =>
            {
                if (e.Net46Required)
                {
                    var viewModel = new UpdateFailureViewModel(e);
                    this.GetService<IDialogService>().ShowDialog(
                        dialogCommands: new[]
                                        {
                                            new UICommand
                                                {
                                                    Id = MessageResult.Cancel,
                                                    Caption = Strings.CloseButton,
                                                    IsCancel = true
                                                }
                                        },
                        title: e.ErrorTitle,
                        viewModel: viewModel,
                        documentType: typeof(BlankView).GetViewKey(),
                        parameter: null,
                        parentViewModel: this);
                }
                else
                {
                    this.OnCheckingFail(UpdateStatus.UpdateFail, e.ErrorTitle, e.ErrorMessage);
                }
            });
        }

        private void OnBeforeChecking(object sender, BeforeArgs e)
        {
            this.SwitchState(UpdateStatus.Checking);
        }

        /// <summary>
        /// Handles both CheckingFailed and UpdateFailed and reports both as UpdateCheckingFail, so
        /// the two failures look the same to the UI.
        /// </summary>
        private void OnCheckingFail(object sender, FailArgs e)
        {
            LoggerHelper.LogError(this, EmbeddedStringLoader.Lookup(1805379772), e.ErrorMessage);
            this.OnCheckingFail(UpdateStatus.UpdateCheckingFail, e.ErrorTitle, e.ErrorMessage);
        }

        /// <summary>
        /// Takes one of three paths. With enableLogin it installs at once with no UI. Once
        /// StartPeriodicCheck has run, it shows a confirmation and leaves State unchanged.
        /// Otherwise it sets UpdateAvailable and opens the update dialog when e.ShowInfo is set.
        /// </summary>
        private void OnUpdateAvailable(object sender, UpdateAvailableArgs e)
        {
            if (this.enableLogin)
            {
                this.autoUpdater.InstallNow();
                return;
            }

            if (this.initializedInt > 0)
            {
                var dialogService = this.Resolve<IDialogService2>();
                // The message receives the updater's Guid and new version and the running entry
                // assembly's version. If GetEntryAssembly returns null, the last argument is null.
                dialogService.ShowConfirmation(this.assemblyInfo.ProgramName, Strings.AvailableNewVersionMessage.Put(this.autoUpdater.Guid, this.autoUpdater.Version, Assembly.GetEntryAssembly()?.GetName().Version), false, null);
                return;
            }

            this.GuiAsync(
                () =>
                {
                    this.State = UpdateStatus.UpdateAvailable;
                    if (e.ShowInfo)
                        this.ShowUpdateWindow();
                });
        }

        /// <summary>
        /// Sets state directly rather than through GuiAsync. Its only callers are the command
        /// handlers, which are invoked through commands.
        /// </summary>
        private void SetError(UpdateStatus fail, Exception exception)
        {
            this.State = fail;
            this.ProgressDescription = exception.Message;
            this.Progress = 0;
        }

        /// <summary>
        /// Only the message reaches the UI; State and ProgressDescription are set together inside
        /// one GUI callback.
        /// </summary>
        private void OnCheckingFail(UpdateStatus fail, string title, string message)
        {
            this.GuiAsync(
                () =>
                {
                    this.State = fail;
                    this.ProgressDescription = message;
                });
        }

        private void SwitchState(UpdateStatus newState)
        {
            this.GuiAsync(() => this.State = newState);
        }

        /// <summary>
        /// Timer callback. It runs on a thread-pool thread every two hours, and the parameter is
        /// the null state passed to the Timer.
        /// </summary>
        private void RecheckUpdates(object parameter)
        {
            this.autoUpdater.ForceCheckForUpdate(true);
        }

        /// <summary>
        /// Runs after Branch changes, via SetProperty. The same channel name is written to the
        /// updater and used as the version suffix.
        /// </summary>
        private void SaveBranch()
        {
            var branch = this.Branch.ToChannelName();
            this.autoUpdater.Branch = branch;
            this.assemblyInfo.SetVersionSuffix(branch);
        }

        /// <summary>
        /// Gives the closing phrase for the branch-change prompt; a ReleaseChannel value not listed
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetEndingBranchMessage(ReleaseChannel newBranch)
        {
            switch (newBranch)
            {
                case ReleaseChannel.Stable:
                    return Strings.StableMessageEnding;
                case ReleaseChannel.Latest:
                    return Strings.LatestMessageEnding;
                case ReleaseChannel.Beta:
                    return Strings.BetaMessageEnding;
                case ReleaseChannel.Alpha:
                    return Strings.AlphaMessageEnding;
                default:
                    throw new ArgumentOutOfRangeException(EmbeddedStringLoader.Lookup(1805379949));
            }
        }

        /// <summary>
        /// Gives the description of the target channel, filled with the current license text; a
        /// value not listed throws.
        /// </summary>
        private string GetNewBranchMessage(ReleaseChannel newBranch)
        {
            switch (newBranch)
            {
                case ReleaseChannel.Stable:
                    return Strings.StableMessage.Put(this.assemblyInfo.GetLicense());
                case ReleaseChannel.Latest:
                    return Strings.LatestMessage.Put(this.assemblyInfo.GetLicense());
                case ReleaseChannel.Beta:
                    return Strings.BetaMessage.Put(this.assemblyInfo.GetLicense());
                case ReleaseChannel.Alpha:
                    return Strings.AlphaMessage.Put(this.assemblyInfo.GetLicense());
                default:
                    throw new ArgumentOutOfRangeException(EmbeddedStringLoader.Lookup(1805379960));
            }
        }

        public void Cancel()
        {
            this.autoUpdater.Cancel();
        }

        public void CheckForUpdates()
        {
            this.autoUpdater.ForceCheckForUpdate(true);
        }

        /// <summary>
        /// Returns early once IsInitialized is true. A missing branch name becomes Latest for
        /// Branch, and a looked-up text only for logging and tracing.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (this.IsInitialized)
                return;
            await this.autoUpdater.Initialize();
            string branchName = this.autoUpdater.Branch;
            // Assigning Branch calls SaveBranch when the parsed channel differs from the current
            // field, writing the normalized name back to the updater.
            this.Branch = ReleaseChannelExtensions.ParseReleaseChannel(branchName, ReleaseChannel.Latest);
            if (branchName == null)
                branchName = EmbeddedStringLoader.Lookup(1805381403);
            LoggerHelper.LogInfo(this, EmbeddedStringLoader.Lookup(1805381611), branchName);
            TraceExtensions.TracePlatformMessage(this, branchName);
            this.IsInitialized = true;
        }

        /// <summary>
        /// Only the first call creates the timer. The first recheck comes two hours after that
        /// call, then one every two hours.
        /// </summary>
        public void StartPeriodicCheck()
        {
            if (Interlocked.CompareExchange(ref this.initializedInt, value: 1, comparand: 0) > 0)
                return;
            var timeSpan = TimeSpan.FromHours(2);
            this.updateTimer = new Timer(RecheckUpdates, null, timeSpan, timeSpan);
        }

        #region Dispose

        public void Dispose()
        {
            this.DisposeCore(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes exactly the handlers added in the constructor; the disposing argument does not
        /// change what is done.
        /// </summary>
        protected void DisposeCore(bool disposing)
        {
            this.updateTimer?.Dispose();
            this.autoUpdater.BeforeChecking -= OnBeforeChecking;
            this.autoUpdater.UpdateAvailable -= OnUpdateAvailable;
            this.autoUpdater.UpToDate -= OnUpToDate;
            this.autoUpdater.BeforeDownloading -= OnBeforeDownloading;
            this.autoUpdater.BeforeExtracting -= OnBeforeExtracting;
            this.autoUpdater.BeforeInstalling -= OnBeforeInstalling;
            this.autoUpdater.ReadyToBeInstalled -= OnReadyToBeInstalled;
            this.autoUpdater.UpdateSuccessful -= OnUpdateSuccessful;
            this.autoUpdater.ProgressChanged -= OnProgressChanged;
            this.autoUpdater.SettingsChanged -= OnSettingsChanged;
            this.autoUpdater.Cancelled -= OnCancelled;
            this.autoUpdater.DownloadingFailed -= OnFail;
            this.autoUpdater.ExtractingFailed -= OnFail;
            this.autoUpdater.CheckingFailed -= OnCheckingFail;
            this.autoUpdater.UpdateFailed -= OnCheckingFail;
        }

        #endregion

        public ICommand CancelUpdateCommand { get; }

        public ICommand RecheckUpdateCommand { get; }

        public ICommand SkipUpdateCommand { get; }

        private bool CanSkipUpdate()
        {
            return false;
        }

        private void HandleSkipUpdate()
        {
            try
            {
                this.autoUpdater.SkipUpdate();
            }
            catch (Exception exception)
            {
                this.SetError(UpdateStatus.UpdateFail, exception);
            }
        }

        public ICommand UpdateNowCommand { get; }

        private bool CanUpdateNow()
        {
            return State == UpdateStatus.UpdateAvailable;
        }

        private void HandleUpdateNow()
        {
            try
            {
                this.autoUpdater.InstallNow();
            }
            catch (Exception exception)
            {
                this.SetError(UpdateStatus.UpdateFail, exception);
            }
        }

        public ICommand ChangeBranchCommand { get; }

        /// <summary>
        /// Choosing the current branch only re-raises Branch so a bound selector refreshes. Branch
        /// itself is never assigned here, so a declined or failed change reverts the selector by
        /// re-raising it as well.
        /// </summary>
        private void HandleChangeBranch(ReleaseChannel newBranch)
        {
            if (newBranch == Branch)
            {
                base.RaisePropertyChanged(nameof (Branch));
                return;
            }
            string text = newBranch.ToChannelName();
            // The prompt is the change message with the ending phrase, a separator text, the
            // new-channel description with license, and a trailing looked-up text.
            StringBuilder stringBuilder = new StringBuilder().AppendFormat(format: Strings.ChangeVersionBranchMessage, arg0: this.GetEndingBranchMessage(newBranch)).AppendLine().Append(value: EmbeddedStringLoader.Lookup(1805379911)).AppendLine().Append(
                value: this.GetNewBranchMessage(newBranch)).Append(EmbeddedStringLoader.Lookup(1805379877));
            // Because of short-circuiting, the elevated relaunch is attempted only after the user
            // answers Yes. The new channel name is appended to the relaunch argument, and a false
            // result counts as failure.
            if (DialogExtensions3.ShowConfiguredMessageBox(this, stringBuilder.ToString(), Strings.ChangeVersionBranchTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, EmbeddedStringLoader.Lookup(1805379895)) != MessageBoxResult.Yes || !ElevationHelper.RelaunchElevated(Application.Current, EmbeddedStringLoader.Lookup(1805379854) + text))
            {
                base.RaisePropertyChanged(nameof (Branch));
                return;
            }
            // Reached only after a successful elevated relaunch; the current window is closed.
            this.GetService<ICurrentWindowService>().Close();
        }
    }
}
