/*
 * Creates new connector settings from a subclass, has the user confirm them in a dialog, and then
 * either stores them directly or opens a modal edit dialog for them. Subclasses supply only
 * CreateConnectorSettings, and Run drives the rest of the flow. Any exception is logged and shown
 * in a message box rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ChartPanels;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Core;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Localization;
using Utils.Common.Logging;

internal abstract class AddConnectorViewModelBase : ActionItemViewModel
{
    private readonly IItemCollectionHandler _itemCollectionHandler;
    private readonly IConnectorSettingsCollection _connectorSettingsManager;

    protected AddConnectorViewModelBase(IItemCollectionHandler itemCollectionHandler, IConnectorSettingsCollection connectorSettingsManager)
    {
        if (itemCollectionHandler == null)
            throw new ArgumentNullException(nameof(itemCollectionHandler));

        if (connectorSettingsManager == null)
            throw new ArgumentNullException(nameof(connectorSettingsManager));

        _itemCollectionHandler = itemCollectionHandler;
        _connectorSettingsManager = connectorSettingsManager;
    }

    public IConnectorSettingsCollection ConnectorSettingsManager => _connectorSettingsManager;

    public override void Run()
    {
        try
        {
            var settings = CreateConnectorSettings();

            // When the confirmation returns false, Run stops here: nothing is added and the window
            // is neither hidden nor closed.
            if (!DialogExtensions2.ConfirmConnectorSettings(_itemCollectionHandler, this.GetService<IDialogService>("ConnectorTypeDialogService"), settings, this))
                return;

            var windowService = this.GetService<ICurrentWindowService>();

            // Settings with no setting types need no editing, so they are added straight to the
            // collection and the window closes.
            if (settings.SettingsTypes == ConnectorSettingsTypes.None)
            {
                ConnectorSettingsManager.AddSettings(settings);
                windowService.Close();
                return;
            }

            // The window is hidden, not closed, while the modal edit dialog is open, and it is
            // closed only after ShowDialog returns.
            windowService.Hide();

            var viewModel = ResolveExtension.Resolve<ConnectorEditViewModel>(this);
            viewModel.Model = settings;
            viewModel.SetParentViewModel(this.GetParentViewModel<object>());

            this.GetService<IDialogService>().ShowDialog((IEnumerable<UICommand>)null, Strings.AddConnectorTitle, IoCExtension.GetViewKey(typeof(InfoView)), viewModel, null, this);
            windowService.Close();
        }
        catch (Exception e)
        {
            // This also catches failures from the subclass's CreateConnectorSettings.
            LoggerHelper.LogError(this, Strings.SelectConnectorTypeTitle, e, true);
            this.GetService<IMessageBoxService>().Show(e.Message, Strings.SelectConnectorTypeTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    protected abstract IConnectorSettings CreateConnectorSettings();
}
