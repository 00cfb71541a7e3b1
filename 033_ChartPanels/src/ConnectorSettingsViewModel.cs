/*
 * Wraps one ConnectorDescriptor for the add-connector flow. Setting Model copies the descriptor's
 * name and help link into bindable properties, and CreateConnectorSettings asks that descriptor
 * for fresh settings.
 */
using BRARIVIA.Core;
using BRARIVIA.Localization;
using Utils.Common;

internal sealed class ConnectorSettingsViewModel : AddConnectorViewModelBase
{
    public ConnectorSettingsViewModel(ConnectorDescriptor model, string? category, IItemCollectionHandler provider, IConnectorSettingsCollection workspaceServices)
        : base(provider, workspaceServices)
    {
        Model = model;
        // A null category falls back to the localized common category.
        Category = category ?? Strings.Common;
    }

    public ConnectorDescriptor Model
    {
        get
        {
            return GetProperty(() => Model);
        }
        private set
        {
            SetProperty(() => Model, value, delegate
            {
                Name = value?.Name;
                var helpLink = value?.HelpLink;
                // HasHelpLink is false for a null, empty or whitespace link. HelpLink is still
                // assigned the raw value in those cases.
                HasHelpLink = !helpLink.IsNullOrWhiteSpace();
                HelpLink = helpLink;
            });
        }
    }

    protected override IConnectorSettings CreateConnectorSettings()
    {
        return Model.CreateSettings();
    }
}
