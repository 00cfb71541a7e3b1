// Stand-in for DevExpress.Xpf.Core.Serialization's DXSerializer (DevExpress WPF): saves the properties of an element
// that are marked [XtraSerializableProperty] as XML and restores them, raising the attached events around it.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using DevExpress.Utils.Serializing;

namespace DevExpress.Xpf.Core.Serialization
{
    public enum AcceptNestedObjects
    {
        Default,
        Nothing,
        VisualTreeOnly,
        LogicalTreeOnly,
        AggregateTree,
        IgnoreChildrenOfDisabledObjects,
    }

    public class DXOptionsLayout
    {
        public string LayoutVersion { get; set; }

        public AcceptNestedObjects AcceptNestedObjects { get; set; }
    }

    public class BeforeLoadLayoutEventArgs : RoutedEventArgs
    {
        public BeforeLoadLayoutEventArgs(RoutedEvent routedEvent, string restoredVersion)
            : base(routedEvent)
        {
            RestoredVersion = restoredVersion;
        }

        public string RestoredVersion { get; }

        public bool Allow { get; set; } = true;
    }

    public delegate void BeforeLoadLayoutEventHandler(object sender, BeforeLoadLayoutEventArgs e);

    public class LayoutAllowEventArgs : EventArgs
    {
        public LayoutAllowEventArgs(string previousVersion)
        {
            PreviousVersion = previousVersion;
        }

        public string PreviousVersion { get; }

        public bool Allow { get; set; } = true;
    }

    public class StartDeserializingEventArgs : RoutedEventArgs
    {
        public StartDeserializingEventArgs(RoutedEvent routedEvent, LayoutAllowEventArgs args)
            : base(routedEvent)
        {
            Args = args;
        }

        public LayoutAllowEventArgs Args { get; }
    }

    public delegate void StartDeserializingEventHandler(object sender, StartDeserializingEventArgs e);

    public class AllowPropertyEventArgs : RoutedEventArgs
    {
        public AllowPropertyEventArgs(RoutedEvent routedEvent, PropertyDescriptor property, DependencyProperty dependencyProperty)
            : base(routedEvent)
        {
            Property = property;
            DependencyProperty = dependencyProperty;
        }

        public PropertyDescriptor Property { get; }

        public DependencyProperty DependencyProperty { get; }

        public bool Allow { get; set; } = true;
    }

    public delegate void AllowPropertyEventHandler(object sender, AllowPropertyEventArgs e);

    public class DXSerializable : Attribute
    {
    }

    public class CustomGetSerializablePropertiesEventArgs : RoutedEventArgs
    {
        private readonly System.Collections.Generic.Dictionary<DependencyProperty, Attribute> serializable = new();

        public CustomGetSerializablePropertiesEventArgs(RoutedEvent routedEvent)
            : base(routedEvent)
        {
        }

        public void SetPropertySerializable(DependencyProperty property, Attribute serializableAttribute)
        {
            serializable[property] = serializableAttribute;
        }

        internal System.Collections.Generic.IEnumerable<DependencyProperty> Properties => serializable.Keys;
    }

    public delegate void CustomGetSerializablePropertiesEventHandler(object sender, CustomGetSerializablePropertiesEventArgs e);
}

namespace DevExpress.Xpf.Core.Serialization
{
    public static class DXSerializer
    {
        public static readonly RoutedEvent StartSerializingEvent = EventManager.RegisterRoutedEvent(
            "StartSerializing", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DXSerializer));

        public static readonly RoutedEvent StartDeserializingEvent = EventManager.RegisterRoutedEvent(
            "StartDeserializing", RoutingStrategy.Direct, typeof(StartDeserializingEventHandler), typeof(DXSerializer));

        public static readonly RoutedEvent BeforeLoadLayoutEvent = EventManager.RegisterRoutedEvent(
            "BeforeLoadLayout", RoutingStrategy.Direct, typeof(BeforeLoadLayoutEventHandler), typeof(DXSerializer));

        public static readonly RoutedEvent AllowPropertyEvent = EventManager.RegisterRoutedEvent(
            "AllowProperty", RoutingStrategy.Direct, typeof(AllowPropertyEventHandler), typeof(DXSerializer));

        public static readonly RoutedEvent CustomGetSerializablePropertiesEvent = EventManager.RegisterRoutedEvent(
            "CustomGetSerializableProperties", RoutingStrategy.Direct, typeof(CustomGetSerializablePropertiesEventHandler), typeof(DXSerializer));

        public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached(
            "Enabled", typeof(bool), typeof(DXSerializer), new PropertyMetadata(true));

        public static readonly DependencyProperty LayoutVersionProperty = DependencyProperty.RegisterAttached(
            "LayoutVersion", typeof(string), typeof(DXSerializer), new PropertyMetadata(null));

        public static bool GetEnabled(DependencyObject d) => (bool)d.GetValue(EnabledProperty);

        public static void SetEnabled(DependencyObject d, bool value) => d.SetValue(EnabledProperty, value);

        public static string GetLayoutVersion(DependencyObject d) => (string)d.GetValue(LayoutVersionProperty);

        public static void SetLayoutVersion(DependencyObject d, string value) => d.SetValue(LayoutVersionProperty, value);

        public static void AddStartSerializingHandler(DependencyObject d, RoutedEventHandler handler) => Add(d, StartSerializingEvent, handler);

        public static void RemoveStartSerializingHandler(DependencyObject d, RoutedEventHandler handler) => Remove(d, StartSerializingEvent, handler);

        public static void AddStartDeserializingHandler(DependencyObject d, StartDeserializingEventHandler handler) => Add(d, StartDeserializingEvent, handler);

        public static void RemoveStartDeserializingHandler(DependencyObject d, StartDeserializingEventHandler handler) => Remove(d, StartDeserializingEvent, handler);

        public static void AddBeforeLoadLayoutHandler(DependencyObject d, BeforeLoadLayoutEventHandler handler) => Add(d, BeforeLoadLayoutEvent, handler);

        public static void RemoveBeforeLoadLayoutHandler(DependencyObject d, BeforeLoadLayoutEventHandler handler) => Remove(d, BeforeLoadLayoutEvent, handler);

        public static void AddAllowPropertyHandler(DependencyObject d, AllowPropertyEventHandler handler) => Add(d, AllowPropertyEvent, handler);

        public static void RemoveAllowPropertyHandler(DependencyObject d, AllowPropertyEventHandler handler) => Remove(d, AllowPropertyEvent, handler);

        private static void Add(DependencyObject d, RoutedEvent routedEvent, Delegate handler)
        {
            if (d is UIElement element)
                element.AddHandler(routedEvent, handler);
            else if (d is ContentElement content)
                content.AddHandler(routedEvent, handler);
        }

        private static void Remove(DependencyObject d, RoutedEvent routedEvent, Delegate handler)
        {
            if (d is UIElement element)
                element.RemoveHandler(routedEvent, handler);
            else if (d is ContentElement content)
                content.RemoveHandler(routedEvent, handler);
        }

        private static void Raise(DependencyObject d, RoutedEventArgs args)
        {
            if (d is UIElement element)
                element.RaiseEvent(args);
            else if (d is ContentElement content)
                content.RaiseEvent(args);
        }

        private static PropertyInfo[] SerializableProperties(DependencyObject d)
        {
            return d.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.IsDefined(typeof(XtraSerializablePropertyAttribute), true))
                .ToArray();
        }

        public static void Serialize(DependencyObject d, Stream stream, string appName, DXOptionsLayout options)
        {
            if (!GetEnabled(d))
                return;
            Raise(d, new RoutedEventArgs(StartSerializingEvent));
            var root = new XElement("XtraSerializer", new XAttribute("application", appName ?? string.Empty),
                new XAttribute("version", options?.LayoutVersion ?? GetLayoutVersion(d) ?? string.Empty));
            foreach (PropertyInfo property in SerializableProperties(d))
            {
                var allow = new AllowPropertyEventArgs(AllowPropertyEvent, TypeDescriptor.GetProperties(d)[property.Name], null);
                Raise(d, allow);
                if (!allow.Allow)
                    continue;
                object value = property.GetValue(d);
                TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                root.Add(new XElement("property", new XAttribute("name", property.Name),
                    value == null ? null : converter.ConvertToInvariantString(value)));
            }
            root.Save(stream);
        }

        public static void Deserialize(DependencyObject d, Stream stream, string appName, DXOptionsLayout options)
        {
            if (!GetEnabled(d))
                return;
            XElement root = XElement.Load(stream);
            var before = new BeforeLoadLayoutEventArgs(BeforeLoadLayoutEvent, (string)root.Attribute("version"));
            Raise(d, before);
            if (!before.Allow)
                return;
            var start = new StartDeserializingEventArgs(StartDeserializingEvent, new LayoutAllowEventArgs((string)root.Attribute("version")));
            Raise(d, start);
            if (!start.Args.Allow)
                return;
            PropertyInfo[] properties = SerializableProperties(d);
            foreach (XElement element in root.Elements("property"))
            {
                PropertyInfo property = properties.FirstOrDefault(p => p.Name == (string)element.Attribute("name"));
                if (property == null)
                    continue;
                TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                property.SetValue(d, element.IsEmpty ? null : converter.ConvertFromInvariantString(element.Value));
            }
        }
    }
}
