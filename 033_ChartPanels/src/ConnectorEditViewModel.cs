/*
 * View model for a dialog that edits one connector's settings and adds them to the collection
 * given to the constructor. When the base reports a new model through OnModelChanged, that model
 * becomes EditModel, which the Finish command validates and submits. Finish closes the window only
 * after AddSettings returns. If AddSettings throws, the error is logged and shown in a message
 * box, and the window stays open. Go back closes this window and reopens the connector type
 * selector for the current model's Type.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common.Logging;

internal sealed class ConnectorEditViewModel : ConnectorSettingsViewModel2
{
    private readonly IConnectorSettingsCollection _collection;
    private IConnectorSettings _editModel;
    private readonly ICommand _goBackCommand;
    private readonly ICommand _finishCommand;

    public ConnectorEditViewModel(IConnectorSettingsCollection d)
    {
        if (d == null)
        {
            throw new ArgumentNullException(nameof(d));
        }

        _collection = d;
        _goBackCommand = new DelegateCommand(GoBackCommandHandler);
        // Finish is enabled only while CanFinishCommandHandler reports EditModel as valid; Go back
        // is always enabled.
        _finishCommand = new DelegateCommand(FinishCommandHandler, CanFinishCommandHandler);
    }

    public IConnectorSettings EditModel
    {
        get { return _editModel; }
        set { SetValue(ref _editModel, value); }
    }

    protected override void OnModelChanged(IConnectorSettings d)
    {
        base.OnModelChanged(d);
        // EditModel is assigned the same object passed in, so the edits and AddSettings act on
        // that object.
        EditModel = d;
    }

    public ICommand GoBackCommand => _goBackCommand;

    private void GoBackCommandHandler()
    {
        // The current window is closed before the type selector dialog is shown.
        GetService<ICurrentWindowService>().Close();

        DialogExtensions2.ShowConnectorTypeSelector(GetService<IDialogService>(), this.GetParentViewModel<object>(), Model.Type);
    }

    public ICommand FinishCommand => _finishCommand;

    private bool CanFinishCommandHandler()
    {
        return ValidationExtensions2.IsValidObject(EditModel, false);
    }

    private void FinishCommandHandler()
    {
        try
        {
            // If AddSettings throws, the Close call below is skipped and the catch block handles
            // the error.
            _collection.AddSettings(EditModel);

            GetService<ICurrentWindowService>().Close();
        }
        catch (Exception e)
        {
            LoggerHelper.LogError(this, "Failed to add connector settings", e, true);
            GetService<IMessageBoxService>().Show(e.Message, Strings.AddConnectorTitle, MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }
}
