using System.Windows;
using DevExpress.Xpf.Core.Serialization;
using BRARIVIA.Docking.Extensions;

namespace BRARIVIA.Docking.Behaviors;

public partial class CurrentDockLayoutManagerService
{
    string ICurrentDockLayoutManagerService.GetLayoutString()
    {
        try
        {
            // As in SetLayoutString, serialization is on only while the layout is written.
            DXSerializer.SetEnabled(AssociatedObject, true);
            return AssociatedObject.SerializeToString();
        }
        finally
        {
            DXSerializer.SetEnabled(AssociatedObject, false);
        }
    }

    /// <summary>
    /// The window of the named layout item; without one, the owner window set on the service, else
    /// the manager's own window.
    /// </summary>
    public Window GetOwnerWindow(string targetName)
    {
        var target = targetName == null ? null : AssociatedObject.GetItem(targetName);
        if (target != null)
            return target.FindOwnerWindow();

        return OwnerWindow ?? AssociatedObject.FindOwnerWindow();
    }
}
