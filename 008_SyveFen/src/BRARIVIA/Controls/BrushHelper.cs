/*
 * Converts WPF brushes to and from XAML text and compares two brushes by value. Serialize writes a
 * brush through XamlWriter into a string. DeserializeBrush parses the text as XML and checks the
 * whole tree with EnsureMediaMarkup before XamlReader sees it, so markup outside the accepted
 * shape raises XamlParseException before any brush is built. IsEqual works apart from the text
 * path and compares solid, linear and radial gradient brushes field by field.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using BRARIVIA.Rendering.Settings;
using Utils.Common.Extensions;

namespace BRARIVIA.Controls;
public static class BrushHelper
{
    private const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
    private const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";
    /// <summary>
    /// A null brush returns null. XamlWriterMode.Value writes the current values of expressions
    /// rather than the expressions themselves. The writer is disposed before sb.ToString() so its
    /// buffered output is flushed into the builder first.
    /// </summary>
    public static string? Serialize(this Brush brush)
    {
        if (brush == null)
            return null;
        XmlWriterSettings xmlWriterSettings = new()
        {
            ConformanceLevel = ConformanceLevel.Fragment
        };
        StringBuilder sb = new();
        using (XmlWriter xmlWriter = XmlWriter.Create(sb, xmlWriterSettings))
        {
            XamlDesignerSerializationManager serializationManager = new(xmlWriter)
            {
                XamlWriterMode = XamlWriterMode.Value
            };

            System.Windows.Markup.XamlWriter.Save(brush, serializationManager);
        }
        return sb.ToString();
    }
    /// <summary>
    /// Null text returns null, and malformed XML throws XmlException from LoadXml. The markup check
    /// accepts any Freezable from System.Windows.Media as the root. The final cast is what rejects
    /// a non-brush root such as a lone GradientStop, which throws InvalidCastException.
    /// </summary>
    public static Brush? DeserializeBrush(this string data)
    {
        if (data == null)
            return null;
        XmlDocument xmlDocu = new();
        xmlDocu.LoadXml(data);
        if (xmlDocu.DocumentElement != null)
            EnsureMediaMarkup(xmlDocu.DocumentElement);
        return (Brush?)System.Windows.Markup.XamlReader.Load(new XmlNodeReader(xmlDocu));
    }

    /// <summary>
    /// Checks one element, then recurses into its child elements only, so text and comment nodes
    /// are never inspected. Only the part of the name before the first dot is looked up, so
    /// LinearGradientBrush.GradientStops resolves to LinearGradientBrush. An unknown name or a
    /// non-Freezable type is rejected. Namespace declarations are skipped, and any other prefixed
    /// attribute, such as x:Key, is rejected. A value starting with a brace fails unless it is a {}
    /// escape or exactly {x:Null} after leading spaces are trimmed, so {StaticResource Foo} never
    /// reaches the reader.
    /// </summary>
    private static void EnsureMediaMarkup(XmlElement element)
    {
        if (element.NamespaceURI != PresentationNamespace)
            throw new XamlParseException($"Unexpected element '{element.Name}' in brush markup.");
        var typeName = element.LocalName;
        var dot = typeName.IndexOf('.');
        if (dot >= 0)
            typeName = typeName.Substring(0, dot);
        var type = typeof(Brush).Assembly.GetType("System.Windows.Media." + typeName);
        if (type == null || !typeof(System.Windows.Freezable).IsAssignableFrom(type))
            throw new XamlParseException($"Unexpected element '{element.Name}' in brush markup.");
        foreach (XmlAttribute attribute in element.Attributes)
        {
            if (attribute.NamespaceURI == XmlnsNamespace)
                continue;
            if (attribute.NamespaceURI.Length != 0)
                throw new XamlParseException($"Unexpected attribute '{attribute.Name}' in brush markup.");
            var value = attribute.Value.TrimStart();
            if (value.StartsWith("{") && !value.StartsWith("{}") && value != "{x:Null}")
                throw new XamlParseException($"Unexpected value of attribute '{attribute.Name}' in brush markup.");
        }
        foreach (XmlNode child in element.ChildNodes)
        {
            if (child is XmlElement childElement)
                EnsureMediaMarkup(childElement);
        }
    }

    /// <summary>
    /// Two nulls are equal, while one null or two different runtime types are not. Opacity, radii
    /// and offsets are compared against double.Epsilon, which in effect demands exact equality.
    /// Brush types other than the three handled fall through to false, even when both arguments are
    /// the same instance.
    /// </summary>
    public static bool IsEqual(this Brush brush1, Brush brush2)
    {
        if (brush1 == null && brush2 == null)
            return true;
        if (brush1 == null || brush2 == null)
            return false;
        if (brush1.GetType() != brush2.GetType())
            return false;
        if (brush1 is SolidColorBrush)
        {
            var first = (SolidColorBrush)brush1;
            var second = (SolidColorBrush)brush2;
            return first.Color == second.Color && Math.Abs(first.Opacity - second.Opacity) < double.Epsilon;
        }

        if (brush1 is LinearGradientBrush)
        {
            var first = (LinearGradientBrush)brush1;
            var second = (LinearGradientBrush)brush2;
            var same = first.ColorInterpolationMode == second.ColorInterpolationMode;
            same = first.EndPoint == second.EndPoint && same;
            same = first.MappingMode == second.MappingMode && same;
            same = Math.Abs(first.Opacity - second.Opacity) < double.Epsilon && same;
            same = first.StartPoint == second.StartPoint && same;
            same = first.SpreadMethod == second.SpreadMethod && same;
            same = first.GradientStops.Count == second.GradientStops.Count && same;
            // Stops are compared pairwise by index, so the same stops in a different order compare
            // unequal.
            if (same && first.GradientStops.Count == second.GradientStops.Count)
            {
                for (int i = 0; i < first.GradientStops.Count; i++)
                {
                    same = first.GradientStops[i].Color == second.GradientStops[i].Color;
                    same = Math.Abs(first.GradientStops[i].Offset - second.GradientStops[i].Offset) < double.Epsilon && same;
                    if (!same)
                    {
                        return false;
                    }
                }
                return true;
            }
            return same;
        }

        if (brush1 is RadialGradientBrush)
        {
            var first = (RadialGradientBrush)brush1;
            var second = (RadialGradientBrush)brush2;
            var same = first.ColorInterpolationMode == second.ColorInterpolationMode;
            same = first.GradientOrigin == second.GradientOrigin && same;
            same = first.Center == second.Center && same;
            same = first.MappingMode == second.MappingMode && same;
            same = Math.Abs(first.Opacity - second.Opacity) < double.Epsilon && same;
            same = Math.Abs(first.RadiusX - second.RadiusX) < double.Epsilon && same;
            same = Math.Abs(first.RadiusY - second.RadiusY) < double.Epsilon && same;
            same = first.SpreadMethod == second.SpreadMethod && same;
            same = first.GradientStops.Count == second.GradientStops.Count && same;
            if (same && first.GradientStops.Count == second.GradientStops.Count)
            {
                for (var i = 0; i < first.GradientStops.Count; i++)
                {
                    same = first.GradientStops[i].Color == second.GradientStops[i].Color;
                    same = Math.Abs(first.GradientStops[i].Offset - second.GradientStops[i].Offset) < double.Epsilon && same;
                    if (!same)
                    {
                        return false;
                    }
                }
                return true;
            }
            return same;
        }
        return false;
    }
}
