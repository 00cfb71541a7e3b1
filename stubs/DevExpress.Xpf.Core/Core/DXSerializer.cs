// Stand-in for DevExpress.Xpf.Core.Serialization's DXSerializer attached events (DevExpress WPF): the events that a
// layout's save and restore raise on the element.
using System.Windows;

namespace DevExpress.Xpf.Core.Serialization
{
    public class StartDeserializingEventArgs : RoutedEventArgs
    {
        public StartDeserializingEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public bool Allow { get; set; } = true;
    }

    public delegate void StartDeserializingEventHandler(object sender, StartDeserializingEventArgs e);
}

namespace DevExpress.Xpf.Core
{
    using DevExpress.Xpf.Core.Serialization;

    public static class DXSerializer
    {
        public static readonly RoutedEvent StartSerializingEvent = EventManager.RegisterRoutedEvent(
            "StartSerializing", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DXSerializer));

        public static readonly RoutedEvent StartDeserializingEvent = EventManager.RegisterRoutedEvent(
            "StartDeserializing", RoutingStrategy.Direct, typeof(StartDeserializingEventHandler), typeof(DXSerializer));

        public static void AddStartSerializingHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.AddHandler(StartSerializingEvent, handler);
        }

        public static void RemoveStartSerializingHandler(DependencyObject d, RoutedEventHandler handler)
        {
            (d as UIElement)?.RemoveHandler(StartSerializingEvent, handler);
        }

        public static void AddStartDeserializingHandler(DependencyObject d, StartDeserializingEventHandler handler)
        {
            (d as UIElement)?.AddHandler(StartDeserializingEvent, handler);
        }

        public static void RemoveStartDeserializingHandler(DependencyObject d, StartDeserializingEventHandler handler)
        {
            (d as UIElement)?.RemoveHandler(StartDeserializingEvent, handler);
        }
    }
}
