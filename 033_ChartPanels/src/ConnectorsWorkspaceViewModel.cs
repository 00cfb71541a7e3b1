/*
 * Adds a workspace that, before the base class sets up its single panels, copies a stored
 * "Positions" single panel into the regular panel list as a visible positions list view.
 */
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Docking;
using BRARIVIA.Docking.Behaviors;
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.Factories;
using BRARIVIA.Docking.Settings;
using BRARIVIA.Docking.ViewModels.Panels;
using BRARIVIA.Docking.ViewModels.Workspaces;

internal sealed class ConnectorsWorkspaceViewModel : WorkspaceViewModel
{
    public ConnectorsWorkspaceViewModel(WorkspaceSettings model, IPanelViewModelFactory panelViewModelFactory,
        IEnumerable<IExtendedWorkspaceParameterWrapper> extendedParameters, IDockingHostAppConfig appConfig,
        ICurrentDockLayoutManagerService dockLayoutManagerService)
        : base(model, panelViewModelFactory, extendedParameters, appConfig, dockLayoutManagerService)
    {
    }

    protected override IEnumerable<IPanelViewModel> InitializeSinglePanels(IEnumerable<IPanelViewModel> candidates)
    {
        // Null-conditional lookup: with no single panels, or none with this id, nothing is added.
        var model = this.Model.SinglePanels?.FirstOrDefault(m => m.Id == "Positions");
        if (model != null)
        {
            this.Model.Panels.Add(new()
            {
                Id = model.Id,
                Name = model.Name,
                PanelInfoKey = IoCExtension.GetViewKey(typeof(PositionsListViewModel)),
                IsVisible = true,
                LayoutId = string.Empty
            });
        }
        return base.InitializeSinglePanels(candidates);
    }
}
