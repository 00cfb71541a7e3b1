// Stand-in for DevExpress.Xpf.Core.Serialization's DXSerializer (DevExpress WPF): saves the properties of an element
// that are marked [XtraSerializableProperty], and a dock layout manager's layout items, as XML in the form 014's layout
// parser reads (TagPropertyXML, TagPropertyItem), and restores them, raising the attached events around it.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using DevExpress.Utils.Serializing;
using DevExpress.Xpf.Docking;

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

        /// <summary>
        /// This stub never raises this event, so properties added through SetPropertySerializable
        /// are not saved. DevExpress raises it while it collects the properties to serialize. Here
        /// only public read-write properties marked XtraSerializableProperty are written.
        /// </summary>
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

        /// <summary>
        /// This stub ignores options.AcceptNestedObjects. It writes only the element's own marked
        /// properties and, for a dock layout manager, that manager's layout items. DevExpress walks
        /// nested objects as that setting directs.
        /// </summary>
        public static void Serialize(DependencyObject d, Stream stream, string appName, DXOptionsLayout options)
        {
            if (!GetEnabled(d))
                return;
            Raise(d, new RoutedEventArgs(StartSerializingEvent));
            var root = new XElement(XmlTag, new XAttribute("Version", options?.LayoutVersion ?? GetLayoutVersion(d) ?? string.Empty),
                new XAttribute("Application", appName ?? string.Empty));
            root.Add(SerializeProperties(d));
            if (d is DockLayoutManager manager)
            {
                // Every layout item, parents before their children, under "Items": its type, its name and its
                // parent's name, then its own properties. An item without a name is given one, so that its
                // children can name it.
                BaseLayoutItem[] items = LayoutItems(manager).ToArray();
                for (int index = 0; index < items.Length; index++)
                {
                    if (string.IsNullOrEmpty(items[index].Name))
                        items[index].Name = TypeKey(items[index]) + (index + 1);
                }
                root.Add(Item("Items", items.Length, items.Select((item, index) => Item("Item" + (index + 1), null,
                    new[] { Property(ObjectType, TypeKey(item)), Property(ObjectName, item.Name), Property(TargetName, item.Parent?.Name) }
                        .Concat(SerializeProperties(item))))));
            }
            using var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), OmitXmlDeclaration = true });
            root.Save(writer);
        }

        public static void Deserialize(DependencyObject d, Stream stream, string appName, DXOptionsLayout options)
        {
            if (!GetEnabled(d))
                return;
            XElement root = XElement.Load(stream);
            var before = new BeforeLoadLayoutEventArgs(BeforeLoadLayoutEvent, (string)root.Attribute("Version"));
            Raise(d, before);
            if (!before.Allow)
                return;
            var start = new StartDeserializingEventArgs(StartDeserializingEvent, new LayoutAllowEventArgs((string)root.Attribute("Version")));
            Raise(d, start);
            if (!start.Args.Allow)
                return;
            DeserializeProperties(d, root);
            XElement items = root.Elements(ItemTag).FirstOrDefault(e => (string)e.Attribute("Name") == "Items");
            if (d is DockLayoutManager manager && items != null)
                RestoreItems(manager, items.Elements(ItemTag).ToArray());
        }

        private const string XmlTag = "TagPropertyXML";
        private const string ItemTag = "TagPropertyItem";
        private const string ObjectType = "ObjectType";
        private const string ObjectName = "Name";
        private const string TargetName = "TargetName";

        private static XElement Item(string name, object value, System.Collections.Generic.IEnumerable<XElement> children)
        {
            XElement[] content = children.ToArray();
            return new XElement(ItemTag, new XAttribute("Name", name), new XAttribute("IsKey", "true"),
                new XAttribute("Value", value ?? content.Length), content);
        }

        private static XElement Property(string name, string value)
            => value == null
                ? new XElement(ItemTag, new XAttribute("Name", name), new XAttribute("IsNull", "true"))
                : new XElement(ItemTag, new XAttribute("Name", name), value);

        private static System.Collections.Generic.IEnumerable<XElement> SerializeProperties(DependencyObject d)
        {
            foreach (PropertyInfo property in SerializableProperties(d))
            {
                var allow = new AllowPropertyEventArgs(AllowPropertyEvent, TypeDescriptor.GetProperties(d)[property.Name], null);
                Raise(d, allow);
                if (!allow.Allow)
                    continue;
                object value = property.GetValue(d);
                yield return Property(property.Name, value == null ? null : TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value));
            }
        }

        private static void DeserializeProperties(DependencyObject d, XElement owner)
        {
            PropertyInfo[] properties = SerializableProperties(d);
            foreach (XElement element in owner.Elements(ItemTag))
            {
                PropertyInfo property = properties.FirstOrDefault(p => p.Name == (string)element.Attribute("Name"));
                if (property == null)
                    continue;
                property.SetValue(d, (string)element.Attribute("IsNull") == "true"
                    ? null
                    : TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(element.Value));
            }
        }

        private static string Value(XElement item, string name)
            => item.Elements(ItemTag).FirstOrDefault(e => (string)e.Attribute("Name") == name) is { } e && (string)e.Attribute("IsNull") != "true" ? e.Value : null;

        /// <summary>The manager's items, each group followed by its children in their order: the root, the float groups, the closed panels.</summary>
        private static System.Collections.Generic.IEnumerable<BaseLayoutItem> LayoutItems(DockLayoutManager manager)
        {
            static System.Collections.Generic.IEnumerable<BaseLayoutItem> Tree(BaseLayoutItem item)
                => item is LayoutGroup group ? group.Items.SelectMany(Tree).Prepend(item) : new[] { item };

            return new BaseLayoutItem[] { manager.LayoutRoot }.Concat(manager.FloatGroups).Concat(manager.ClosedPanels)
                .Where(item => item != null).SelectMany(Tree);
        }

        /// <summary>The type key that the serialization controller creates an item of.</summary>
        private static string TypeKey(BaseLayoutItem item) => item switch
        {
            DocumentPanel => "documentPanel",
            LayoutPanel => "layoutpanel",
            FloatGroup => "floatGroup",
            TabbedGroup => "tabbedGroup",
            LayoutGroup => "layoutGroup",
            _ => item.GetType().Name,
        };

        /// <summary>
        /// Finds each saved item by its name, or has the manager's serialization controller create it by its type,
        /// gives it its properties and puts it in its parent group; an item without a parent is the layout root
        /// (the first group), a float group or a closed panel.
        /// </summary>
        private static void RestoreItems(DockLayoutManager manager, XElement[] items)
        {
            var restored = new System.Collections.Generic.List<ISerializableItem>();
            var byName = new System.Collections.Generic.Dictionary<string, BaseLayoutItem>();
            var placed = new System.Collections.Generic.List<(BaseLayoutItem Item, string Target)>();
            foreach (XElement element in items)
            {
                string name = Value(element, ObjectName);
                BaseLayoutItem item = (string.IsNullOrEmpty(name) ? null : manager.GetItem(name)) ?? manager.CreateItem(Value(element, ObjectType));
                if (item == null)
                    continue;
                if (!string.IsNullOrEmpty(name))
                {
                    item.Name = name;
                    byName[name] = item;
                }
                DeserializeProperties(item, element);
                item.Parent?.Items.Remove(item);
                manager.FloatGroups.Remove(item as FloatGroup);
                manager.ClosedPanels.Remove(item as LayoutPanel);
                placed.Add((item, Value(element, TargetName)));
                restored.Add(item);
            }
            bool rootSet = false;
            foreach ((BaseLayoutItem item, string target) in placed)
            {
                if (target != null && byName.TryGetValue(target, out BaseLayoutItem parent) && parent is LayoutGroup group)
                    group.Items.Add(item);
                else if (item is FloatGroup floatGroup)
                    manager.FloatGroups.Add(floatGroup);
                else if (item is LayoutGroup root && !rootSet)
                {
                    manager.LayoutRoot = root;
                    rootSet = true;
                }
                else if (item is LayoutPanel panel)
                    manager.ClosedPanels.Add(panel);
            }
            manager.CheckRestoredItems(restored);
        }
    }
}
