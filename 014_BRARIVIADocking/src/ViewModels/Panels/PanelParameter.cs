/*
 * Bundles the position, size, visibility and layout settings for a panel about to be shown; the
 * clone command in PanelViewModel fills one and passes it to ShowPanelViewModel.
 */
using System.Windows;
using DevExpress.Xpf.Docking;

namespace BRARIVIA.Docking.ViewModels.Panels;

public class PanelParameter {

    public Point? FloatLocation { get; set; }

    public Size? FloatSize { get; set; }

    public bool? Topmost { get; set; }

    public string LayoutId { get; set; }

    public bool? InLayout { get; set; }

    public bool? IsVisible { get; set; }

    /// <summary>
    /// The clone command copies this from the panel's parent float group when the panel is a
    /// floating root item, and uses Normal otherwise.
    /// </summary>
    public FloatState? FloatState { get; set; }

    public bool IsClone { get; set; }

    public Rect? RestoreFloatBounds { get; set; }

    public int? GroupIndex { get; set; }

    public IPanelViewModel CenterByPanel { get; set; }

    public string TargetName { get; set; }

}
