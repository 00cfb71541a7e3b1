/*
 * Lets the user edit a set of alert notifier settings, check them when the dialog is confirmed,
 * and send a test message through one notifier. The OK handler and the test send share the
 * wait-indicator flag: the flag is raised while a test write is in flight, and CanOk returns false
 * for as long as it is up. Validation goes through the same object check in both paths, so a
 * notifier that blocks OK also refuses a test send.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using DevExpress.Mvvm;

using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;
using BRARIVIA.Platform.Settings.Alerts;

internal sealed partial class AlertNotifierSettingsViewModel : ViewModelBase, IWithDefaultDialogSize
{
    private IAlertNotifierSettings selectedItem;
    private bool waitIndicatorVisibility;

    public IAlertNotifierSettings[] SettingsSource { get; }

    public Size DefaultDialogSize { get; }

    public IAlertNotifierSettings SelectedItem
    {
        get => selectedItem;
        set => SetProperty(ref selectedItem, value);
    }

    public bool IsWaitIndicatorVisible
    {
        get => waitIndicatorVisibility;
        set => SetProperty(ref waitIndicatorVisibility, value);
    }

    public ICommand OkCommand { get; }

    /// <summary>
    /// Reports that OK is unavailable while a test message is still being written.
    /// </summary>
    private bool CanOk(CancelEventArgs e) => !IsWaitIndicatorVisible;

    /// <summary>
    /// Only enabled notifiers are checked, and disabled ones pass even if their fields are invalid.
    /// The first invalid one found is selected so the user sees it, and the dialog stays open. If
    /// every enabled notifier is valid, the event is left uncancelled.
    /// </summary>
    private void DoOk(CancelEventArgs e)
    {
        foreach (var notifierSettings in SettingsSource)
        {
            if (notifierSettings.IsEnabled && !ValidationExtensions2.IsValidObject(notifierSettings, true))
            {
                SelectedItem = notifierSettings;
                e.Cancel = true;

                DialogExtensions3.ShowConfiguredMessageBox(this,
                    Strings.AlertNotifiersSettingsHasValidationError,
                    Strings.AlertNotifiersSettingsTitle,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning,
                    "MessageBoxService");
                break;
            }
        }
    }

    public ICommand OpenLinkCommand { get; }
    private void OnOpenLinkExecute(string url) => NetworkHelper.OpenLink(url, false);

    public ICommand SendTestMessageCommand { get; }

    /// <summary>
    /// Lets the command run for any notifier that is not null, whether or not it is enabled or
    /// valid.
    /// </summary>
    private bool CanSendTestMessage(IAlertNotifierSettings settings) => !(settings is null);

    /// <summary>
    /// Failures here are reported, not rethrown. A disabled or invalid notifier raises an exception
    /// with a localized message, and the catch shows that message as an error box.
    /// </summary>
    private async void SendTestMessageExecute(IAlertNotifierSettings settings)
    {
        try
        {
            // A second click while a write is pending does nothing and leaves the indicator as it
            // is.
            if (IsWaitIndicatorVisible)
                return;

            if (!settings.IsEnabled)
                throw new Exception(Strings.NotifierDisabled);

            if (!ValidationExtensions2.IsValidObject(settings, true))
                throw new Exception(Strings.AlertNotifiersSettingsHasValidationError);

            IsWaitIndicatorVisible = true;

            // Builds a notifier from the settings and sends one sample marker stamped with the
            // current local time.
            await settings.Create().WriteAsync(new[]
            {
                new ChartMarker
                {
                    Time = DateTime.Now,
                    Instrument = "Test instrument",
                    Message = "Test message"
                }
            });

            IsWaitIndicatorVisible = false;
        }
        catch (Exception ex)
        {
            // Clears the indicator again here, because an exception from the write skips the reset
            // after the await.
            IsWaitIndicatorVisible = false;
            DialogExtensions3.ShowConfiguredMessageBox(this,
                ex.Message,
                Strings.AlertNotifiersSettingsTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Error,
                "MessageBoxService");
        }
    }
}
