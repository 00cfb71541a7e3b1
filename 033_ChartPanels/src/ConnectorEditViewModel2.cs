/*
 * Edits one connector settings object through a memberwise copy, EditModel, so that the dialog
 * changes values without touching Model. OK and Apply copy each differing writable property back
 * onto Model. They pass Model to the settings collection only when something changed, and OK then
 * closes the window. Setting Model, directly or through a parameter that is connector settings,
 * rebuilds the copy.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;
using Utils.Common.Logging;
using CommonExtensions = Utils.Common.CommonExtensions;

internal sealed class ConnectorEditViewModel2 : ConnectorSettingsViewModel2, IDisposable
{
    private readonly IConnectorSettingsCollection _connectorSettingsManager;
    private IConnectorSettings _editModel;
    private bool _hasChanges;
    private readonly ICommand _okCommand;
    private readonly ICommand _applyCommand;

    public ConnectorEditViewModel2(IConnectorSettingsCollection connectorSettingsManager)
    {
        _connectorSettingsManager = connectorSettingsManager ?? throw new ArgumentNullException(nameof(connectorSettingsManager));
        _okCommand = new DelegateCommand(Ok, CanOk);
        _applyCommand = new DelegateCommand(ApplyChangesHandler, CanApplyHandler);
    }

    public bool HasChanges { get => _hasChanges; private set => _hasChanges = value; }

    public IConnectorSettings EditModel { get => _editModel; set => SetValue(ref _editModel, value, nameof(EditModel)); }

    protected override void OnModelChanged(IConnectorSettings model)
    {
        base.OnModelChanged(model);

        var current = Model;
        // A null Model clears EditModel, which disables both commands through CanOk and
        // CanApplyHandler.
        EditModel = current == null ? null : CommonExtensions.MemberwiseClone(current);
    }

    protected override void OnParameterChanged(object parameter)
    {
        base.OnParameterChanged(parameter);

        if (parameter is IConnectorSettings settings)
            Model = settings;
    }

    private bool ApplyChanges()
    {
        var hasChanges = false;

        // Only writable public instance properties of Model's runtime type are compared, with
        // object.Equals. For example, if only one property differs, only that property is set, and
        // the method returns true.
        foreach (var property in Model.GetType().GetProperties().Where(p => p.CanWrite))
        {
            var oldValue = property.GetValue(Model);
            var newValue = property.GetValue(EditModel);

            if (object.Equals(oldValue, newValue))
                continue;

            hasChanges = true;
            property.SetValue(Model, newValue);
        }

        return hasChanges;
    }

    private bool SaveChanges()
    {
        try
        {
            // HasChanges reflects only the latest save: a second Apply with no new edits sets it
            // back to false and skips SetSettings.
            HasChanges = ApplyChanges();

            if (HasChanges)
                _connectorSettingsManager.SetSettings(Model);

            return true;
        }
        catch (Exception e)
        {
            // The error is logged and shown, and returning false keeps the window open after OK.
            LoggerHelper.LogError(this, "Failed to apply the connector settings.", e, true);
            this.GetService<IMessageBoxService>().Show(e.Message, Strings.DeleteConnectorSettingsTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
    }

    public ICommand OkCommand => _okCommand;

    private bool CanOk()
    {
        var editModel = EditModel;
        return editModel != null && ValidationExtensions2.IsValidObject(editModel, false);
    }

    private void Ok()
    {
        if (SaveChanges())
            this.GetService<ICurrentWindowService>().Close();
    }

    public ICommand ApplyCommand => _applyCommand;

    private bool CanApplyHandler()
    {
        var editModel = EditModel;
        return editModel != null && ValidationExtensions2.IsValidObject(editModel, false);
    }

    private void ApplyChangesHandler()
    {
        SaveChanges();
    }

    public void Dispose()
    {
    }
}
