/*
 * Creates workspace view models, passing the same four injected collaborators to every workspace,
 * either for an empty workspace or for one built from saved WorkspaceSettings. The constructor
 * checks all four for null, so every workspace it creates gets non-null collaborators. Each call
 * returns a new WorkspaceViewModel, and no workspace is cached here.
 */
using System;
using System.Collections.Generic;
using BRARIVIA.Docking;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Workspaces;

sealed class WorkspaceViewModelFactory : IWorkspaceViewModelFactory
{
    private readonly IPanelViewModelFactory panelFactory;
    /// <summary>
    /// Kept as the sequence that was given and handed to each workspace unchanged; it is not copied
    /// or enumerated here.
    /// </summary>
    private readonly IEnumerable<IExtendedWorkspaceParameterWrapper> parameterProviders;
    private readonly IDockingHostAppConfig dockingHostAppConfig;
    private readonly ICurrentDockLayoutManagerService currentLayoutManager;
    public WorkspaceViewModelFactory(IPanelViewModelFactory panelFactory, IEnumerable<IExtendedWorkspaceParameterWrapper> parameterProviders, IDockingHostAppConfig dockingHostAppConfig, ICurrentDockLayoutManagerService currentLayoutManager)
    {
        if (panelFactory == null)
        {
            throw new ArgumentNullException("panelFactory");
        }
        if (parameterProviders == null)
        {
            throw new ArgumentNullException("parameterProviders");
        }
        if (dockingHostAppConfig == null)
        {
            throw new ArgumentNullException("dockingHostAppConfig");
        }
        if (currentLayoutManager == null)
        {
            throw new ArgumentNullException("currentLayoutManager");
        }
        this.panelFactory = panelFactory;
        this.parameterProviders = parameterProviders;
        this.dockingHostAppConfig = dockingHostAppConfig;
        this.currentLayoutManager = currentLayoutManager;
    }
    public WorkspaceViewModel CreateWorkspace()
    {
        var workspace = new WorkspaceViewModel(this.panelFactory, this.parameterProviders, this.dockingHostAppConfig, this.currentLayoutManager);
        return workspace;
    }
    /// <summary>
    /// settings is not checked here; a null value is passed straight to the WorkspaceViewModel
    /// constructor, which decides how to handle it.
    /// </summary>
    public WorkspaceViewModel CreateWorkspace(WorkspaceSettings settings)
    {
        var workspace = new WorkspaceViewModel(settings, this.panelFactory, this.parameterProviders, this.dockingHostAppConfig, this.currentLayoutManager);
        return workspace;
    }
}
