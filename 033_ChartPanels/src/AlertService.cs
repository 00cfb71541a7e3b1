/*
 * Collects chart markers raised as alerts and keeps them in an in-memory list. It passes each
 * marker to subscribers and to a batched set of external notifiers, and sends it to sound and a
 * confirmation dialog only for the active layout. Alerts enter through ShowAlert or
 * SetNotifierEnabled. External delivery is deferred: each marker is queued in
 * FPendingNotifications and resets a 300 ms timer, and the timer's handler writes the accumulated
 * batch to every enabled notifier. Settings are stored under the "AlertManager" key, where Reset
 * reloads them and rebuilds the notifiers and Initialize saves the current values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using BRARIVIA.Docking.Providers;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Alerts;
using Utils.Common;
using Utils.Common.Collections;
using Utils.Common.Collections.Synchronized;
using Utils.Common.Logging;
using Utils.Common.Settings;
using Action = System.Action;

internal sealed class AlertService : BaseLoggerSource, IAlertsSettingsProvider, AlertSink
{
    /// <summary>
    /// Each entry pairs a notifier's settings with the logger created from them, so
    /// GetNotifierSettings can return the settings and OnTimerActivated can write through the
    /// logger.
    /// </summary>
    private readonly SyncList<Tuple<IAlertNotifierSettings, IEnableableLogger>> FExternalNotifiers = new SyncList<Tuple<IAlertNotifierSettings, IEnableableLogger>>();
    /// <summary>
    /// Counts back-to-back write failures per notifier, and the entry is removed after a successful
    /// write. The dictionary is locked on itself because the write continuations can run
    /// concurrently.
    /// </summary>
    private readonly Dictionary<IEnableableLogger, int> FExternalNotifiersErrorCounters = new Dictionary<IEnableableLogger, int>();
    private readonly IDialogService2 FSignalExecutor;
    private readonly ISoundPlayer FPlayer;
    private readonly SettingsGroup FStrategySettings;
    /// <summary>
    /// Holds markers waiting for the next timer tick. It is only touched under FSyncRoot, because
    /// callers add to it while the timer handler drains it.
    /// </summary>
    private readonly List<ChartMarker> FPendingNotifications = new List<ChartMarker>();
    private readonly ResettableTimer FTimer;
    private readonly SyncRoot FSyncRoot = new SyncRoot();
    /// <summary>
    /// Not synchronized, and this same list object is what GetNotifiers returns, so callers see
    /// later additions and removals.
    /// </summary>
    private readonly IList<ChartMarker> FNotifications = new List<ChartMarker>();
    private readonly ISession FSession;
    private event Action<ChartMarker> FAlertAdded;

    public AlertService(ISoundPlayer player, IDialogService2 signalExecutor, ISession session, SettingsGroup strategySettings, Logger parentLogger)
    {
        if (player == null)
            throw new ArgumentNullException("strategyManager");

        if (signalExecutor == null)
            throw new ArgumentNullException("player");

        if (session == null)
            throw new ArgumentNullException("session");

        if (strategySettings == null)
            throw new ArgumentNullException("strategySettings");

        if (parentLogger == null)
            throw new ArgumentNullException("session");

        ParentLoggerSource = parentLogger;
        LoggerName = "AlertManager";
        FSignalExecutor = signalExecutor;
        FPlayer = player;
        FSession = session;
        FStrategySettings = strategySettings;
        FTimer = new ResettableTimer{Period = TimeSpan.FromMilliseconds(300)};
        FTimer.Activated += OnTimerActivated;
    }

    public void AddNotifierHandler(Action<ChartMarker> handler)
    {
        FAlertAdded += handler;
    }

    public void RemoveNotifierHandler(Action<ChartMarker> handler)
    {
        FAlertAdded -= handler;
    }

    public IEnumerable<ChartMarker> GetNotifiers()
    {
        return FNotifications;
    }

    public bool IsEnabledNotification { get; set; }

    public bool IsEnabledSounds { get; set; }

    public bool IsReceiveAllLayouts { get; set; }

    public IEnumerable<IAlertNotifierSettings> GetNotifierSettings()
    {
        return FExternalNotifiers.Cache.Select(_ => _.Item1);
    }

    public void SetNotifierSettings(IEnumerable<IAlertNotifierSettings> value)
    {
        if(value == null)
            throw new ArgumentNullException("value");

        // Existing notifiers are dropped before the new set is built, so an empty sequence leaves
        // no external notifiers. A notifier whose Create throws is logged by name and skipped, and
        // the remaining ones are still added.
        FExternalNotifiers.Clear();
        foreach (var notifierSettings in value)
        {
            var s = notifierSettings;
            try
            {
                FExternalNotifiers.Add(Tuple.Create(s, s.Create()));
            }
            catch (Exception ex)
            {
                this.LogError(Strings.ErrorOnCreation + " (" + s.Name + ")", ex);
            }
        }
    }

    /// <summary>
    /// Reloads the saved settings and rebuilds the external notifiers from them, replacing the
    /// current in-memory values.
    /// </summary>
    public void Reset()
    {
        LoadSettings();
    }

    public AlertsSettings GetSettings()
    {
        var settings = new AlertsSettings();
        settings.IsEnabledSounds = IsEnabledSounds;
        settings.IsEnabledNotification = IsEnabledNotification;
        settings.IsReceiveAllLayouts = IsReceiveAllLayouts;
        settings.ExternalNotifiers = GetNotifierSettings().ToArray();
        return settings;
    }

    /// <summary>
    /// Writes the current values under the same key that LoadSettings reads, so a later Reset
    /// restores them.
    /// </summary>
    public void Initialize()
    {
        FStrategySettings.Save("AlertManager", GetSettings());
    }

    public void ShowAlert(string key, string instrument, string message, Color backgroundColor, Color foregroundColor)
    {
        var notification = new ChartMarker { Time = DateTime.Now, Key = key, Instrument = instrument, Background = backgroundColor, Foreground = foregroundColor, Message = message };
        // Passing true also allows the sound for this alert when sounds are enabled.
        SetNotifierEnabled(notification, true);
    }

    public void SetNotifierEnabled(ChartMarker notification, bool createDockIndicatorAlert)
    {
        if (notification == null)
            throw new ArgumentNullException("signal");

        // The marker is stored, raised to subscribers and queued for external notifiers before the
        // layout check, so these happen for every layout. Only the sound and the confirmation
        // dialog are limited by it.
        FNotifications.Add(notification);
        FAlertAdded?.Invoke(notification);

        ApplyExternalNotifier(notification);

        // With IsReceiveAllLayouts off, a marker whose LayoutId differs from the current layout's
        // Id stops here. With no active workspace or layout the comparison is against null, so
        // only markers with a null LayoutId pass.
        if (!IsReceiveAllLayouts)
            if (notification.LayoutId != FSession.ActiveWorkspace?.CurrentLayout?.Id)
                return;

        if(IsEnabledSounds && createDockIndicatorAlert)
            FPlayer.PlaySoundByNameAsync(notification.Key, false).ObserveException();

        if (IsEnabledNotification)
            FSignalExecutor.ShowConfirmation(notification.Instrument, notification.Message, false, notification.GetCallback());
    }

    public void RemoveNotifier(string layoutId)
    {
        if(layoutId == null)
            throw new ArgumentNullException("layoutId");

        // Drops every stored marker that belongs to the given layout.
        FNotifications.RemoveWhere(_ => _.LayoutId == layoutId);
    }

    public void Stop()
    {
        FNotifications.Clear();
    }

    public void AddNotifier(ChartMarker notification)
    {
        if (notification == null)
            throw new ArgumentNullException("notification");

        FNotifications.Remove(notification);
    }

    private void LoadSettings()
    {
        var settings = FStrategySettings.Load<AlertsSettings>("AlertManager");
        Initialize(settings);
    }

    private void Initialize(AlertsSettings settings)
    {
        IsEnabledSounds = settings.IsEnabledSounds;
        IsEnabledNotification = settings.IsEnabledNotification;
        IsReceiveAllLayouts = settings.IsReceiveAllLayouts;
        SetNotifierSettings(settings.ExternalNotifiers);
    }

    private void ApplyExternalNotifier(ChartMarker notification)
    {
        lock (FSyncRoot)
        {
            FPendingNotifications.Add(notification);
        }
        // Each queued marker resets the timer. The batch delivered by OnTimerActivated holds
        // everything queued since the previous drain.
        FTimer.Reset();
    }

    private void OnTimerActivated()
    {
        ChartMarker[] pendedNotifications;

        lock (FSyncRoot)
        {
            // A tick with nothing queued does nothing. Otherwise the queue is copied and emptied
            // inside the lock, so markers added during delivery wait for the next tick.
            if(FPendingNotifications.Count == 0)
                return;

            pendedNotifications = FPendingNotifications.CopyAndClear().CastToArray();
        }

        try
        {
            // Every enabled notifier receives the same array. Task.WaitAll blocks this handler
            // until each write and its continuation have finished, and any exception that escapes
            // is logged below.
            Task.WaitAll(FExternalNotifiers.Cache.Where(_ => _.Item2.IsEnabled).Select(_ => _.Item2).Select(notifier => notifier.WriteAsync(pendedNotifications).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    // Marks the fault's inner exceptions as handled, so the failure is only
                    // counted here.
                    task.Exception?.Handle(_ => true);

                    int errors;
                    lock (FExternalNotifiersErrorCounters)
                        errors = FExternalNotifiersErrorCounters.IncrementValue(notifier, 1);
                    // While the returned count is below 5, the notifier stays enabled. Once the
                    // count for this notifier reaches 5, it is disabled, logged and reported in a
                    // confirmation dialog.
                    if (errors < 5)
                        return;

                    notifier.IsEnabled = false;
                    var errorText = Strings.AlertNotifierWasDisabledBecauseOfErrors.Put(notifier.LoggerName);
                    this.LogError(errorText);
                    FSignalExecutor.ShowConfirmation(errorText, notifier.LoggerName, true, null);
                }
                else
                    lock (FExternalNotifiersErrorCounters)
                        FExternalNotifiersErrorCounters.Remove(notifier);
            })).ToArray());
        }
        catch (Exception ex)
        {
            this.LogError(Strings.AlertNotifierError, ex);
        }
    }
}
