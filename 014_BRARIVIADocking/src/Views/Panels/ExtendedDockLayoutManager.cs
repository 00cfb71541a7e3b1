/*
 * A DockLayoutManager whose layout serialization builds CustomLayoutPanel and CustomFloatGroup
 * items through overridable factories, and which refuses the Caption property during serialization
 * so the caption bindings made by the panels are kept.
 */
using DevExpress.Xpf.Core.Serialization;
using DevExpress.Xpf.Docking;
using System;
using System.Windows;

namespace BRARIVIA.Docking.Views.Panels;

public class ExtendedDockLayoutManager : DockLayoutManager
{
    static ExtendedDockLayoutManager()
    {
        // Registered once for the type; the handler forwards the routed event to the manager
        // instance that raised it.
        EventManager.RegisterClassHandler(typeof(ExtendedDockLayoutManager), DXSerializer.AllowPropertyEvent, (Delegate)new AllowPropertyEventHandler((s, e) =>
        {
            if (s is ExtendedDockLayoutManager manager)
                manager.AllowPropertyEvent(s, e);
        }));
    }

    public ExtendedDockLayoutManager()
    {
    }

    protected override ISerializationController CreateSerializationController()
    {
        return new ExtendedSerializationController(this);
    }

    protected internal virtual CustomLayoutPanel CreateCustomPanel()
    {
        return new CustomLayoutPanel();
    }

    protected internal virtual CustomFloatGroup CreateCustomFloatGroup()
    {
        return new CustomFloatGroup();
    }

    /// <summary>
    /// Prevent panel caption binding from being overriden.
    /// </summary>
    private void AllowPropertyEvent(object sender, AllowPropertyEventArgs e)
    {
        // Matched by name only, so a property called Caption on any serialized item is refused.
        if (e.Property.Name == LayoutPanel.CaptionProperty.Name)
        {
            e.Allow = false;
            ((RoutedEventArgs)e).Handled = true;
        }
    }

    protected override FloatGroup CreateFloatGroup()
    {
        return new CustomFloatGroup();
    }
}
