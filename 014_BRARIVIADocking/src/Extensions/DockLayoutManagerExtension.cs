using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Docking.Internal;
using BRARIVIA.Attributes;

namespace BRARIVIA.Docking.Extensions
{
public static class DockLayoutManagerExtension
{
    public static String SerializeToString(this DockLayoutManager dockLayoutManager)
    {
        return SerializationHelper.SerializeToString((Action<Stream>)dockLayoutManager.SaveLayoutToStream);
    }

    public static void DeserializeFromString(this DockLayoutManager dockLayoutManager, String value)
    {
        SerializationHelper.DeserializeFromString(value, (Action<Stream>)dockLayoutManager.RestoreLayoutFromStream);
    }

    public static void FixDecomposedGroups(this DockLayoutManager manager)
    {
        // Reflection reaches members of the docking library that are not public; if a member is
        // not found, its step is skipped through the null checks.
        var items = manager.DecomposedItems;
        var containerProperty = typeof(DevExpress.Xpf.Docking.BaseLayoutItem).GetProperty("Container", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        var rootProperty = typeof(LayoutGroup).GetProperty("Root", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

        // Iterate over a copy because items are removed from DecomposedItems inside the loop.
        foreach (var item in items.ToArray())
        {
            var container = containerProperty?.GetValue(item);
            var mi = container?.GetType().GetMethod("OnItemRemoved", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            // The callback passes each placeholder to the root of its parent group, and skips
            // placeholders that no longer have a parent.
            mi?.Invoke(container, new object[] {new Action<PlaceHolder>(ph =>
            {
                if (ph.Parent == null) return;

                var root = rootProperty?.GetValue(ph.Parent);
                var miRoot = root?.GetType().GetMethod("OnItemRemoved", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                miRoot?.Invoke(root, new object[] {ph});
            })});
            // The container view is refreshed after the removal callback and before the item
            // leaves the decomposed list.
            var mi1 = container?.GetType().GetMethod("UpdateView", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            mi1?.Invoke(container, null);
            items.Remove(item);
        }
    }

    /// <summary>
    /// Remove empty panels from hole list of closed
    /// when restoring panels, restores the empty panel first
    /// but the content is already created and saved in view model
    /// because of this disable contentProvider cache don't help cause
    /// serializer create empty panel and  close and after this restore the closed only. 
    /// </summary>
    public static void RemoveEmptyClosedPanels(this DockLayoutManager manager)
    {
        // ClosedPanels is changed in place, and the matches are copied first so that removing them
        // does not break the enumeration.
        var panels = manager.ClosedPanels;
                
        foreach (var panel in panels.Where(c=>c.Content==null).ToArray())
        {
            panels.Remove(panel);
        }
    }
}
}
