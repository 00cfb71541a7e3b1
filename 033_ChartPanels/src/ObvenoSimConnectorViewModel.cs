/*
 * Drives the dialog that adds a connector bound to one server description. Assigning Model
 * refreshes the display name, help link and category. CreateConnectorSettings builds the settings
 * from the current Model. Run rejects a second connector for the same server id by showing an
 * error and closing the window; otherwise it defers to the base Run.
 */
using System;
using System.Linq;

using DevExpress.Mvvm;

using Utils.Common;

using BRARIVIA.Core;
using BRARIVIA.Core.Server;

using BRARIVIA.Platform.Settings.Connectors;

using BRARIVIA.Localization;

using BRARIVIA.Attributes;

internal sealed class ObvenoSimConnectorViewModel : AddConnectorViewModelBase
{
    private ServerDescription model;

    public ObvenoSimConnectorViewModel(ServerDescription model, IItemCollectionHandler connectorSettingsManager, IConnectorSettingsCollection connectorManager) : base(connectorSettingsManager, connectorManager)
    {
        if (model == null)
            throw new ArgumentNullException(nameof(model));

        Model = model;
    }

    public ServerDescription Model
    {
        get => model;
        // SetProperty runs ModelChanged only when the new value differs from the stored one.
        set => SetProperty(ref model, value, nameof(Model), () => ModelChanged(value));
    }

    protected override IConnectorSettings CreateConnectorSettings() => new ObvenoSimConnectorSettings(Model);

    public override void Run()
    {
        // Connectors are treated as duplicates only when the stored ServerDescriptionId equals
        // Model.Id.
        if (ConnectorSettingsManager.Settings.Any(d => d is ObvenoSimConnectorSettings settings && settings.ServerDescriptionId == Model.Id))
        {
            var service = this.GetService<ICurrentWindowService>();

            // The window is hidden before the message box appears and closed after it is
            // dismissed.
            service.Hide();

            this
                .GetService<IMessageBoxService>()
                .Show(Strings.ObvenoSimConnectorAlreadyExists.Put(Model.Name), Strings.AddConnectorTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

            service.Close();
        }

        else base.Run();
    }

    private void ModelChanged(ServerDescription server)
    {
        this.Name = server?.Name;

        // Help link and category come from the settings type, so they are the same for every
        // server.
        var type = typeof(ObvenoSimConnectorSettings);
        this.HelpLink = type.GetHelpLink();
        this.HasHelpLink = !HelpLink.IsNullOrWhiteSpace();
        this.Category = type.GetCategory();
    }
}
