using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Platform;
using BRARIVIA.Docking.Behaviors;

namespace BRARIVIA.Docking.Extensions;

public static partial class PanelsExtensions
{
    /// <summary>
    /// The window that shows the item: its floating window when it floats, else the window it is in.
    /// </summary>
    /// <summary>
    /// The item's visual element of the given type (its presenter or control), or null while it has none.
    /// </summary>
    public static T GetUIElement<T>(this DevExpress.Xpf.Docking.BaseLayoutItem item) where T : class
        => item.UIElements.GetElement<T>();

    public static Window GetParentWindow(this DependencyObject item)
    {
        if (item == null)
            return null;

        return LayoutHelper.FindParentObject<FloatingPaneWindow>(item) ?? Window.GetWindow(item);
    }

    /// <summary>
    /// Keeps the floating window of a panel above the others, or lets it go. A view model sets it
    /// through its panel's layout service. False when the panel floats in no window (yet): a docked
    /// panel has no window of its own to raise.
    /// </summary>
    public static bool SetPanelTopmost(this object item, bool topmost)
    {
        if (item is DependencyObject element)
        {
            if (element.GetParentWindow() is not FloatingPaneWindow window)
                return false;

            window.Topmost = topmost;
            return true;
        }

        var service = (item as ISupportServices)?.ServiceContainer.GetService<ICurrentLayoutPanelService>();
        return service?.SetTopmost(topmost) ?? false;
    }

    /// <summary>
    /// Whether the floating window of a panel is kept above the others.
    /// </summary>
    public static bool GetPanelTopmost(this DependencyObject item)
        => item.GetParentWindow() is FloatingPaneWindow window && window.Topmost;
}
