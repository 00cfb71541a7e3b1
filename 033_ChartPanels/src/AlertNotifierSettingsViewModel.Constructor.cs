/*
 * Builds the alert channel settings dialog model: it checks the channel array, selects its first
 * entry, sets the dialog's starting size and wires each command to its handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm;
using BRARIVIA.Platform.Settings.Alerts;

internal sealed partial class AlertNotifierSettingsViewModel
{
    /// <summary>
    /// Edits the given delivery channels' settings; the first one starts selected.
    /// </summary>
    public AlertNotifierSettingsViewModel(IAlertNotifierSettings[] settingsSource)
    {
        SettingsSource = settingsSource ?? throw new ArgumentNullException(nameof(settingsSource));
        // An empty array leaves SelectedItem null, as FirstOrDefault finds nothing.
        SelectedItem = settingsSource.FirstOrDefault();
        DefaultDialogSize = new Size(550, 450);
        OkCommand = new DelegateCommand<CancelEventArgs>(DoOk, CanOk);
        OpenLinkCommand = new DelegateCommand<string>(OnOpenLinkExecute);
        SendTestMessageCommand = new DelegateCommand<IAlertNotifierSettings>(SendTestMessageExecute, CanSendTestMessage);
    }
}
