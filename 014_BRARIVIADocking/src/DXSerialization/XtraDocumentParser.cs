/*
 * Converts between XML layout text and an XtraDocument tree of XtraProperty nodes, and searches
 * that tree. FromString checks the root tag and attributes, then Convert(XElement) builds each
 * property item recursively, linking Parent and Children; ConvertToString walks the tree back out
 * through Convert(XtraProperty). FindPropertyByName matches a node's own Name, while
 * FindPropertyByObjectName matches the inner text of the child keyed by
 * LocalizationResources.NAME. FindParent climbs owners by resolving each owner-name child through
 * FindPropertyByObjectName over the whole document.
 */
using System.Xml;
using System.Xml.Linq;
using LocalizationResources = BRARIVIA.Rosetta.Repository.MAssemblyRepository;
using Res = BRARIVIA.Localization.Properties.Resources;
using Utils.Common;

namespace BRARIVIA.Docking.DXSerialization;

public class XtraDocumentParser : IXtraDocumentParser
{
    #region Методы -> Private

    /// <summary>
    /// Depth-first, pre-order search that returns the original node, not a copy, whose NAME-keyed
    /// child holds the given inner text; the lazy Select/Where/FirstOrDefault stops at the first
    /// matching branch and yields null when none matches.
    /// </summary>
    private XtraProperty CloneRecursive(XtraProperty xtraProperty, string name)
    {
        if (xtraProperty is null)
        {
            throw new ArgumentNullException(nameof(xtraProperty));
        }

        if (name is null)
        {
            throw new ArgumentNullException(nameof(name));
        }

        // Найден объект с указанным именем
        if (xtraProperty[LocalizationResources.NAME] == name)
        {
            return xtraProperty;
        }

        // Поиск среди дочерних
        return xtraProperty.Children
                           .Select(child => CloneRecursive(child, name))
                           .Where(value => value is not null)
                           .FirstOrDefault();
    }

    /// <summary>
    /// Matches the node's own Name property instead; the first hit in document order wins, and null
    /// means nothing below this node matches.
    /// </summary>
    private XtraProperty FindByNameRecursive(XtraProperty xtraProperty, string name)
    {
        if (xtraProperty.Name == name)
        {
            return xtraProperty;
        }

        foreach (var child in xtraProperty.Children)
        {
            var found = FindByNameRecursive(child, name);
            if (found is not null)
            {
                return found;
            }
        }

        return null;
    }

    private XtraProperty Convert(XElement element)
    {
        // nameof yields the member identifier, so the local name is compared with that identifier
        // text, not with the resource's value; any other tag or attribute throws instead of being
        // skipped.
        if (element.Name.LocalName != nameof(Res.TagPropertyItem))
        {
            throw new UnknowTagException(element.Name.LocalName);
        }

        XtraProperty result = new();

        // 1. Собственные атрибуты
        foreach (var attribute in element.Attributes())
        {
            string attributeName = attribute.Name.LocalName;
            switch (attributeName)
            {
                case "Name":
                    result.Name = attribute.Value;
                    break;
                case "Type":
                    result.Type = attribute.Value;
                    break;
                case "Value":
                    result.Value = attribute.Value;
                    break;
                case "IsKey":
                    result.IsKey = attribute.Value;
                    break;
                case "IsNull":
                    result.IsNull = attribute.Value;
                    break;
                case "OwnerType":
                    result.OwnerType = attribute.Value;
                    break;
                case "DependencyPropertyType":
                    result.DependencyPropertyType = attribute.Value;
                    break;
                default:
                    throw new UnknowAttributeException(attribute.Name.LocalName);
            }
        }

        // 2. Дочерние объекты
        if (element.HasElements)
        {
            foreach (var child in element.Elements())
            {
                var childProperty = Convert(child);
                result.Children.Add(childProperty);
                // Parent links back to the node just built; top-level items get no Parent because
                // only this loop sets it.
                childProperty.Parent = result;
            }
        }
        else
        {
            // Only a leaf keeps its text, as InnerValue; an empty element gives an empty string,
            // not null.
            result.InnerValue = element.Value;
        }

        return result;
    }
    // Конвертация итогового документа в элемент XML
    private XElement Convert(XtraProperty value)
    {
        XElement result = new(nameof(Res.TagPropertyItem));
        // SetAttributeValue adds nothing for a null value, so properties absent when parsed
        // produce no attribute on output.
        result.SetAttributeValue(XName.Get(nameof(XtraProperty.Name)), value.Name);
        result.SetAttributeValue(XName.Get(nameof(XtraProperty.IsNull)), value.IsNull);
        result.SetAttributeValue(XName.Get(nameof(XtraProperty.IsKey)), value.IsKey);
        result.SetAttributeValue(XName.Get(nameof(XtraProperty.Value)), value.Value);
        result.SetAttributeValue(XName.Get(nameof(XtraProperty.Type)), value.Type);
        result.SetAttributeValue(XName.Get(nameof(XtraProperty.OwnerType)), value.OwnerType);
        result.SetAttributeValue(nameof(XtraProperty.DependencyPropertyType), value.DependencyPropertyType);

        foreach (var child in value.Children)
        {

            result.Add(Convert(child));
        }

        // Setting XElement.Value replaces all content, including the children just added, so a
        // node with both children and inner text passing this check is written as text only.
        if (!value.InnerValue.IsNullOrWhiteSpace())
        {
            result.Value = value.InnerValue;
        }

        return result;
    }

    #endregion

    #region Методы

    /// <summary>
    /// Null throws ArgumentNullException, text rejected by IsNullOrWhiteSpace throws
    /// ArgumentException, and malformed XML becomes an ArgumentException wrapping the XmlException;
    /// tag and attribute errors keep their own types because only XmlException is caught.
    /// </summary>
    public XtraDocument FromString(string value)
    {
        if (value is null)
        {
            throw new ArgumentNullException(nameof(value));
        }

        if (value.IsNullOrWhiteSpace())
        {
            throw new ArgumentException(nameof(XtraProperty.Value));
        }

        try
        {
            // Normalize with no argument applies Unicode form C; trimming removes leading
            // whitespace that XDocument.Parse rejects before an XML declaration.
            value = value.Normalize().Trim();

            XElement root = XDocument.Parse(value).Root;
            if (root.Name.LocalName != nameof(Res.TagPropertyXML))
            {
                throw new UnknowTagException(root.Name.LocalName);
            }

            XtraDocument result = new();
            if (root is null)
            {
                return result;
            }

            // 1. Атрибуты данных
            foreach (var attribute in root.Attributes())
            {
                string attributeName = attribute.Name.LocalName;
                // Only Application and Version are accepted on the root; any other attribute
                // throws UnknowAttributeException.
                switch (attributeName)
                {
                    case nameof(XtraDocument.Application):
                        result.Application = attribute.Value;
                        break;
                    case nameof(XtraDocument.Version):
                        result.Version = attribute.Value;
                        break;
                    default:
                        throw new UnknowAttributeException(attribute.Name.LocalName);
                }
            }


            // 2. Дочерние элементы (Свойства)
            foreach (var element in root.Elements())
            {
                // Every direct child must be a property item, since Convert(XElement) throws on
                // any other tag.
                result.Children.Add(Convert(element));
            }

            return result;
        }
        catch (XmlException exception)
        {
            throw new ArgumentException(nameof(XtraProperty.Value), exception);
        }

    }

    /// <summary>
    /// Writes the root with Version and Application, then each top-level item in collection order;
    /// a null Version or Application produces no attribute.
    /// </summary>
    public string ConvertToString(XtraDocument document)
    {
        if (document is null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        XDocument result = new();
        XElement root = new(XName.Get(nameof(Res.TagPropertyXML)));
        root.SetAttributeValue(XName.Get(nameof(XtraDocument.Version)), document.Version);
        root.SetAttributeValue(XName.Get(nameof(XtraDocument.Application)), document.Application);
        foreach (XtraProperty child in document.Children)
        {
            root.Add(Convert(child));
        }

        result.AddFirst(root);
        return result.ToString();
    }

    /// <summary>
    /// Null or whitespace names throw before searching; otherwise top-level items are searched in
    /// order and the first match, or null, is returned.
    /// </summary>
    public XtraProperty FindPropertyByObjectName(XtraDocument document, string name)
    {
        if (document is null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        if (name is null)
        {
            throw new ArgumentNullException(nameof(name));
        }

        if (name.IsNullOrWhiteSpace())
        {
            throw new ArgumentException(nameof(XtraProperty.Name));
        }

        return document.Children
                       .Select(child => CloneRecursive(child, name))
                       .Where(child => child is not null)
                       .FirstOrDefault();
    }

    /// <summary>
    /// Renumbers a collection node: Value becomes the child count and children are renamed by
    /// position from one, so three children give Value "3" and names "1", "2", "3".
    /// </summary>
    public void ReindexForItems(XtraProperty itemsProperty)
    {
        if (itemsProperty is null)
        {
            throw new ArgumentNullException(nameof(itemsProperty));
        }

        itemsProperty.Value = itemsProperty.Children.Count.ToString();
        for (int index = 0; index < itemsProperty.Children.Count; index++)
        {
            itemsProperty.Children[index].Name = $"{index + 1}";
        }
    }

    public XtraProperty FindPropertyByName(XtraDocument document, string name)
    {
        if (document is null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        if (name.IsNullOrWhiteSpace())
        {
            throw new ArgumentException(nameof(XtraProperty.Name));
        }

        // В качестве результата будет выбираться первый не нулевой ресурс.
        // Ресурс может быть найден в корневой ветке или в дочерних 
        foreach (var item in document.Children)
        {
            var tmp = FindByNameRecursive(item, name);
            if (tmp is not null)
            {
                return tmp;
            }
        }

        return null;
    }

    /// <summary>
    /// Accepts the first node on the owner chain whose TYPE-keyed child holds typeName; a null or
    /// whitespace type name throws ArgumentNullException.
    /// </summary>
    public XtraPropertySearchResult FindParentByType(XtraDocument document, XtraProperty child, string typeName)
    {
        if (typeName.IsNullOrWhiteSpace())
        {
            throw new ArgumentNullException(nameof(typeName));
        }

        return FindParent(document, child, xtraProperty => xtraProperty[LocalizationResources.TYPE] == typeName);
    }

    /// <summary>
    /// The child itself is tested first, so a matching child comes back with a one-entry path.
    /// </summary>
    public XtraPropertySearchResult FindParent(XtraDocument document, XtraProperty child, Func<XtraProperty, bool> selector)
    {
        if (document is null)
        {
            throw new ArgumentNullException(nameof(document));
        }

        if (child is null)
        {
            throw new ArgumentNullException(nameof(child));
        }

        if (selector is null)
        {
            throw new ArgumentNullException(nameof(selector));
        }

        XtraProperty result = child;
        Dictionary<string, XtraProperty> path = new();
        while ((result is not null) && !selector(result))
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so two unnamed nodes on
            // one walk, or an owner chain returning to a visited node, ends in that exception.
            path.Add(result[LocalizationResources.NAME] ?? string.Empty, result);
            // The next step is found through the OWNER_NAME value anywhere in the document; a
            // missing owner name or an unresolved owner ends the walk with no result.
            string parentName = result[LocalizationResources.OWNER_NAME];
            if (parentName.IsNullOrWhiteSpace())
            {
                result = null;
            }
            else
            {
                result = FindPropertyByObjectName(document, parentName);
            }
        }

        if (result is not null)
        {
            // For a child named Panel1 whose owner Group1 matches, Path holds entries for Panel1
            // and Group1 and TargetProperty is Group1.
            path.Add(result[LocalizationResources.NAME] ?? string.Empty, result);
        }

        // A failed search discards the partial path and returns Exists false, no target and an
        // empty Path.
        return result is null ? new() :
        new()
        {
            Exists = true,
            Path = path,
            TargetProperty = result,
        };
    }

    #endregion
}
