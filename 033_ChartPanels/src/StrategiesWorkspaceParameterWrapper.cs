/*
 * Saves and restores strategy settings as a workspace parameter by reading them from, and writing
 * them to, the injected strategy collection. The workspace argument passed in is not used.
 */
using BRARIVIA.Docking.ViewModels.Workspaces;
using BRARIVIA.Platform.Settings.Strategies;

using System;

internal sealed class StrategiesWorkspaceParameterWrapper : ExtendedWorkspaceParameterWrapperBase<StrategiesSettings>
{
    private readonly IStrategyCollection _service;

    public StrategiesWorkspaceParameterWrapper(IStrategyCollection service)
    {
        if (service == null)
            throw new ArgumentNullException(nameof(service));
            
        _service = service;
    }

    protected override StrategiesSettings GetParameter(WorkspaceViewModel workspace) 
        => _service.GetSettings();

    protected override void LoadParameter(StrategiesSettings parameter, WorkspaceViewModel workspace) 
        => _service.SetSettings(parameter);
}
