/*
 * A view model for a dialog that recovers a database in one of three ways: restore from a backup
 * file, recover damaged data from the storage's named backups, or clear all data. The constructor
 * turns the storage's backup files into entries sorted newest first. It also adds one entry with
 * no path, which stands for damaged-data recovery. All commands share IsBusy, so none can run
 * while another is in progress. A successful operation closes the dialog with IsContinue set to
 * true. A failed one logs the error, shows a message box and marks the entry with HasError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;

internal sealed class BackupRestoreViewModel : ViewModelBase
{
    private readonly IDataStorage _storage;
    /// <summary>
    /// This entry's null BackupPath is what sends RestoreFromAsync to damaged-data recovery. The
    /// finally blocks find it by reference comparison.
    /// </summary>
    private readonly BackupEntry _recoverFromDefaultRestore;
    private string? _message;
    private BackupEntry? _selectedBackup;
    private bool _isBusy;
    private bool _allowRecoverDamagedData;
    private bool _hasBackups;
    private bool _needReinitialize;
    private readonly IReadOnlyList<BackupEntry> _backups;
    private bool _isContinue;

    public BackupRestoreViewModel(IDataStorage storage)
    {
        _storage = storage ?? throw new ArgumentNullException(nameof(storage));

        var filesBackup = storage.Backups;
        // Each file's creation time gives both the entry's date and its display name. For example,
        // a file created yesterday is listed before one created last week.
        _backups = filesBackup.Select(path =>
        {
            var date = File.GetCreationTime(path);
            return new BackupEntry
            {
                Name = Strings.RestoreDatabaseFrom.Put(date.ToShortDateString()),
                Date = date,
                BackupPath = path
            };
        }).OrderByDescending(x => x.Date).ToArray();

        _recoverFromDefaultRestore = new BackupEntry
        {
            Name = Strings.RecoverDamagedData
        };
        AllowRecoverDamagedData = storage.GetBackupNames().Any();
        // The damaged-data entry is preselected only when named backups exist. Otherwise the
        // newest file backup is preselected, or nothing if there are no files.
        SelectedBackup = AllowRecoverDamagedData ? _recoverFromDefaultRestore : Backups.FirstOrDefault();
        // This is true when named backups exist or when the storage reports it is loaded.
        HasBackups = AllowRecoverDamagedData || storage.IsLoaded();

        ClearAllDataCommand = new AsyncCommand(ClearAllDataAsync, () => !IsBusy);
        RecoverDamagedDataCommand = new AsyncCommand(RecoverDamagedDataAsync, () => !IsBusy);
        RestoreFromCommand = new AsyncCommand<BackupEntry>(entry => RestoreFromAsync(entry), CanRestoreFrom);
        DefaultRestoreCommand = new AsyncCommand(DefaultRestoreAsync, CanDefaultRestore);
    }

    public bool IsBusy
    {
        get => _isBusy;
        set => SetProperty(ref _isBusy, value);
    }

    public bool NeedReinitialize {
        get =>_needReinitialize;
        set =>_needReinitialize= value;
    }

    public bool AllowRecoverDamagedData
    {
        get => _allowRecoverDamagedData;
        set => SetProperty(ref _allowRecoverDamagedData, value);
    }

    public string? Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    public IReadOnlyList<BackupEntry> Backups => _backups;

    public BackupEntry? SelectedBackup
    {
        get => _selectedBackup;
        set => SetProperty(ref _selectedBackup, value);
    }

    public bool HasBackups
    {
        get => _hasBackups;
        set => SetProperty(ref _hasBackups, value);
    }

    public bool IsContinue
    {
        get => _isContinue;
        set => _isContinue = value;
    }

    /// <summary>
    /// IsContinue is set before the dialog closes, so code reading it after the dialog returns sees
    /// the outcome.
    /// </summary>
    private void Close(bool isContinue)
    {
        IsContinue = isContinue;
        GetService<ICurrentDialogService>().Close();
    }

    /// <summary>
    /// With needReinit, storage is saved and then reset. Without it, storage is stopped and then
    /// cleared. Any exception is logged and reported as false, not rethrown.
    /// </summary>
    private async Task<bool> RestoreAsync(bool needReinit)
    {
        try
        {
            await Task.Run(() =>
            {
                if (needReinit)
                {
                    _storage.Save();
                    _storage.Reset();
                    return Task.CompletedTask;
                }
                _storage.Stop2();
                // Task.Run unwraps the returned task, so ClearAsync is awaited before this method
                // reports success.
                return _storage.ClearAsync();
            });
            return true;
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, "Failed to restore DB.", e, true);
            return false;
        }
    }

    private async Task<bool> RestoreFromAsync(string backupPath)
    {
        try
        {
            await _storage.LoadBackupAsync(backupPath);
            // Reset runs on a worker thread only after the backup has finished loading.
            await Task.Run(_storage.Reset);
            return true;
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, $"Failed to restore from {backupPath}", e, true);
            return false;
        }
    }

    private async Task<bool> RestoreDamagedDataAsync()
    {
        // The names are read outside the try, so the failure log can list them. An exception from
        // this call is not caught here.
        var backupNames = _storage.GetBackupNames();
        try
        {
            await _storage.RestoreAsync(backupNames);
            await Task.Run(_storage.Reset);
            return true;
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, $"Failed to recover damaged data from {string.Join(", ", backupNames)}", e, true);
            return false;
        }
    }

    private void ShowError(string error)
    {
        GetService<IMessageBoxService>().ShowMessage(Strings.RestoreDatabaseError, error, MessageButton.OK, MessageIcon.Error);
    }

    public ICommand ClearAllDataCommand { get; }

    private async Task ClearAllDataAsync()
    {
        try
        {
            IsBusy = true;
            // NeedReinitialize is false unless the caller sets it, so clearing defaults to the
            // stop-and-clear path.
            if (await RestoreAsync(NeedReinitialize))
                Close(true);
            else
                ShowError(Strings.ClearAllData);
        }
        finally
        {
            IsBusy = false;
            AllowRecoverDamagedData = false;
            // Damaged-data recovery is offered once at most, so its entry is replaced by the
            // newest file backup.
            if (SelectedBackup == _recoverFromDefaultRestore)
                SelectedBackup = Backups.FirstOrDefault();
        }
    }

    public ICommand RecoverDamagedDataCommand { get; }

    /// <summary>
    /// This always targets the damaged-data entry, whatever the current selection is.
    /// </summary>
    private Task RecoverDamagedDataAsync() => RestoreFromAsync(_recoverFromDefaultRestore);

    public ICommand RestoreFromCommand { get; }

    private bool CanRestoreFrom(BackupEntry? restore) => !IsBusy && restore != null;

    public ICommand DefaultRestoreCommand { get; }

    private bool CanDefaultRestore() => !IsBusy && SelectedBackup != null;

    private Task DefaultRestoreAsync() => RestoreFromAsync(SelectedBackup);

    /// <summary>
    /// The selection moves to the entry being restored before work starts. Entries with a path load
    /// that file; the entry without a path recovers from named backups.
    /// </summary>
    private async Task RestoreFromAsync(BackupEntry? restore)
    {
        SelectedBackup = restore;
        try
        {
            IsBusy = true;
            // A null entry counts as a failed restore.
            var restoring = restore == null
                ? Task.FromResult(false)
                : restore.BackupPath == null
                    ? RestoreDamagedDataAsync()
                    : RestoreFromAsync(restore.BackupPath);
            if (await restoring)
            {
                Close(true);
                return;
            }
            // HasError stays set on the entry after this attempt, so a later view of the list can
            // still show that this entry failed.
            restore!.HasError = true;
            ShowError(restore.Name!);
        }
        finally
        {
            IsBusy = false;
            AllowRecoverDamagedData = false;
            // After the damaged-data option has been tried, the selection falls back to the newest
            // file backup.
            if (restore == _recoverFromDefaultRestore)
                SelectedBackup = Backups.FirstOrDefault();
        }
    }

    /// <summary>
    /// BackupEntry describes one choice in the list. Its HasError raises change notifications,
    /// while the other properties are set once at creation.
    /// </summary>
    internal sealed class BackupEntry : ViewModelBase
    {
        private bool _hasError;

        public string? Name { get; set; }

        public string? BackupPath { get; set; }

        public DateTime Date { get; set; }

        public bool HasError
        {
            get => _hasError;
            set => SetProperty(ref _hasError, value);
        }

        public override string ToString()
        {
            // The list shows Name as the entry's text.
            return Name!;
        }
    }
}
