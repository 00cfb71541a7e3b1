/*
 * Keeps one chart panel's replay state and turns it into UI locks, analytics events and playback
 * pauses. StartReplay records whether the panel's contract is being replayed and the player state.
 * Any change of AllowChangeInstrument runs ApplyReplayLock, which disables cloning, layout
 * settings, group selection and the dock while replay holds the instrument. HandleClose reports
 * the closing of a connected, unfinished replay to the analytics service. BeginUpdate opens a
 * scope that pauses playback over the messenger and resumes it when the last open scope of any
 * instance is disposed.
 */
using ChartPanels;

using DevExpress.Mvvm;

using BRARIVIA.Core.Models;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.ViewModels.ReplayPlayer;
using BRARIVIA.SystemStatistics.Amplitude;

using System;
using System.Collections.Generic;
using System.Threading;

using Utils.Common.Logging;

internal sealed class ReplayPanelViewModel : ViewModelBase, IReplayPlayer, IDisposable
{
    #region Fields

    private readonly PanelViewModel __panel;
    private readonly IAmplitudeService __amplitudeService;
    private readonly IMessenger __messenger;
    private readonly IDelegateCommand[] __delegateCommands;
    private readonly IContractHolder __dock;
    private bool isConnected;
    private string panelTitle;
    private ReplayPlayerStates replayState;
    private bool isPlayContract;
    /// <summary>
    /// Starts true, so a new panel is unlocked; because the change callback runs only when the
    /// value changes, a first StartReplay with a stopped state applies no lock.
    /// </summary>
    private bool allowChangeInstrument = true;

    #endregion

    #region Constructor

    public ReplayPanelViewModel(
        string panelTitle,
        IContractHolder dock,
        PanelViewModel panel,
        IAmplitudeService amplitudeService,
        IMessenger messenger,
        params IDelegateCommand[] delegateCommands)
    {
        if (panel == null)
            throw new ArgumentNullException(nameof(panel));

        if (amplitudeService == null)
            throw new ArgumentNullException(nameof(amplitudeService));

        if (messenger == null)
            throw new ArgumentNullException(nameof(messenger));

        this.panelTitle = panelTitle;
        __dock = dock;

        // dock is not null-checked, but HandleClose and StartReplay read __dock.Contract, so
        // callers are expected to pass one.
        if (dock is IWithPanelTitle withPanelTitle)
            withPanelTitle.PanelTitle = this;

        __panel = panel;
        __amplitudeService = amplitudeService;
        __messenger = messenger;
        __delegateCommands = delegateCommands;
    } // ctor

    #endregion

    #region Public properties

    public string PanelTitle
    {
        get => panelTitle;
        set => SetValue(ref panelTitle, value, nameof(PanelTitle));
    }

    public ReplayPlayerStates ReplayState
    {
        get => replayState;
        set => SetValue(ref replayState, value, nameof(ReplayState));
    }

    public bool IsPlayContract
    {
        get => isPlayContract;
        set => SetValue(ref isPlayContract, value, nameof(IsPlayContract));
    }

    public void HandleClose(CloseReason reason)
    {
        LoggerHelper.LogInfo(this, "lplp {0}", reason);

        // Other close reasons only log the reason and send nothing.
        if (reason == CloseReason.CloseMainWindow
            || reason == CloseReason.ClosePanel
            || reason == CloseReason.CloseGroupPanels)
        {
            // The closed-module event is sent only for a connected replay that has not reached the
            // Stopped state.
            if (IsConnected && ReplayState != ReplayPlayerStates.Stopped)
            {
                LoggerHelper.LogInfo(this, "lpwu");

                __amplitudeService.ReplayClosedModule(
                    ResourceHelpers.GetPanelTitle(__panel),
                    $"{__dock.Contract}");
            }
        }
    } // HandleClose

    /// <summary>
    /// Commands re-query CanExecute first, then the three panel switches and their lock
    /// descriptions are set together: empty text when changes are allowed,
    /// Strings.LockFunctionByReplay when locked. A dock implementing IBooleanSetter is enabled or
    /// disabled to match.
    /// </summary>
    protected void ApplyReplayLock(bool allowChange)
    {
        // A null command array, which is possible when a caller passes null explicitly, is treated
        // as empty.
        foreach (var delegateCommand in __delegateCommands ?? Array.Empty<IDelegateCommand>())
            delegateCommand.RaiseCanExecuteChanged();

        __panel.CanClonePanel = allowChange;
        __panel.CanLayoutSettings = allowChange;
        ((PanelViewModelBase)__panel).CanSelectGroup = allowChange;

        if (allowChange)
        {
            __panel.LockClonePanelDescription = __panel.LockLayoutSettingsDescription = ((PanelViewModelBase)__panel).LockSelectGroupDescription = string.Empty;
        }
        else
        {
            __panel.LockClonePanelDescription = __panel.LockLayoutSettingsDescription =
                ((PanelViewModelBase)__panel).LockSelectGroupDescription = Strings.LockFunctionByReplay;
        }

        if (__dock is IBooleanSetter booleanSetter)
            booleanSetter.SetEnabled(allowChange);
    } // ApplyReplayLock

    private void OnAllowChangeInstrumentChanged()
    {
        ApplyReplayLock(AllowChangeInstrument);
    }

    public bool AllowChangeInstrument
    {
        get => allowChangeInstrument;
        set => SetValue(ref allowChangeInstrument, value, OnAllowChangeInstrumentChanged, nameof(AllowChangeInstrument));
    }

    public bool IsConnected
    {
        get => isConnected;
        set => SetValue(ref isConnected, value, nameof(IsConnected));
    }

    /// <summary>
    /// Sets only IsConnected; AllowChangeInstrument and the locks are left as they are.
    /// </summary>
    public void SetAllowChangeInstrument(bool isConnected)
    {
        IsConnected = isConnected;
    }

    /// <summary>
    /// Example: contracts {A, B}, dock contract B and a state that ReplayExtensions.IsStopped
    /// rejects give IsPlayContract true and AllowChangeInstrument false, which locks the panel; a
    /// later call with a stopped state unlocks it. contracts must not be null.
    /// </summary>
    public void StartReplay(HashSet<Contract> contracts, ReplayPlayerStates replayState)
    {
        IsPlayContract = contracts.Contains(__dock.Contract);
        ReplayState = replayState;
        AllowChangeInstrument = ReplayExtensions.IsStopped(replayState);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Each call opens its own scope, and the caller must dispose it, or the shared count never
    /// returns to zero and playback is not resumed.
    /// </summary>
    public IDisposable BeginUpdate()
    {
        var lockObject = new ReplayPlaybackScope(this, __messenger);

        return lockObject;
    } // BeginUpdate

    protected void Dispose3(bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose3(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #region Nested types

    /// <summary>
    /// Both counters are static, so scopes from every ReplayPanelViewModel count together, and only
    /// the first open scope decides whether to pause.
    /// </summary>
    private sealed class ReplayPlaybackScope : IDisposable
    {
        private static int __activeCount;
        /// <summary>
        /// 1 while a Pause sent by an open scope has not yet been followed by Play.
        /// </summary>
        private static int __pauseSent;
        private readonly ReplayPanelViewModel __owner;
        private readonly IMessenger __messenger;
        private bool __disposed;

        public ReplayPlaybackScope(ReplayPanelViewModel owner, IMessenger messenger)
        {
            __owner = owner;
            __messenger = messenger;

            // Example: the first scope moves the count from 0 to 1 and, if its owner plays the
            // contract, sends Pause; a second scope moves it to 2 and sends nothing, even when its
            // own owner plays the contract.
            if (Interlocked.Increment(ref __activeCount) > 1 || !__owner.IsPlayContract)
                return;

            Interlocked.Exchange(ref __pauseSent, 1);
            __messenger.Send(new CommandAccessor(PlaybackCommand.Pause));
        } // ctor

        public void Dispose()
        {
            if (__disposed)
                throw new ObjectDisposedException(nameof(ReplayPlaybackScope));

            // The flag keeps each scope to a single decrement of the shared count.
            __disposed = true;

            // Only the last scope to close resumes playback, and only when an open scope paused it.
            if (Interlocked.Decrement(ref __activeCount) > 0 || Interlocked.Exchange(ref __pauseSent, 0) == 0)
                return;

            // Example: two scopes are open after a Pause; the first Dispose moves the count from 2
            // to 1 and returns, and the second moves it to 0, swaps the flag from 1 to 0 and sends
            // Play.
            __messenger.Send(new CommandAccessor(PlaybackCommand.Play));
        }
    } // ReplayPlaybackScope

    #endregion
} // ReplayPanelViewModel
