using BRARIVIA.Docking.Providers;
using BRARIVIA.Docking.ViewModels.Panels;

namespace BRARIVIA.Docking.ViewModels.Workspaces
{
    /// <summary>
    /// What a workspace tells a panel it shows: the workspace itself, where the panel goes and the
    /// parameter it is shown with.
    /// </summary>
    internal sealed class ShowConfig : IShowPanelConfig
    {
        public WorkspaceViewModel Workspace { get; set; }

        public string ApplicationName { get; set; }

        public string TargetName { get; set; }

        public object Parameter { get; set; }

        public PanelParameter PanelInfo { get; set; }

        object IShowPanelConfig.ParentViewModel => Workspace;

        PanelParameter IShowPanelConfig.PanelParameter => PanelInfo;
    }
}
