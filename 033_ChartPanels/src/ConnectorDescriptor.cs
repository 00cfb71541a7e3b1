/*
 * Reads a connector settings type's display name, description, logo address, help link and
 * comma-separated categories once through attribute helpers, and keeps them in read-only fields.
 * The getters only return these cached values. CreateSettings builds a new settings object of the
 * stored type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIVIA.Core;
using Utils.Common;

/// <summary>
/// 连接器描述
/// </summary>
/// <remarks>
/// 功能：从连接器设置类型的特性读取名称、说明、图标、帮助链接和分类
/// </remarks>
public sealed class ConnectorDescriptor
{
    private readonly string _name;
    private readonly string _description;
    private readonly Uri _logoUri;
    private readonly string _helpLink;
    private readonly IEnumerable<string> _categories;
    private readonly Type _connectorType;

    public ConnectorDescriptor(Type connectorType)
    {
        if (connectorType == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805365256));
        }

        _connectorType = connectorType;
        _name = ReflectionExtensions.GetDisplayName(connectorType);
        _description = ReflectionExtensions.GetDescription(connectorType);
        _logoUri = BRARIVIA.Attributes.Extensions.GetLogoUri(connectorType);
        _helpLink = BRARIVIA.Attributes.Extensions.GetHelpLink(connectorType);
        // Splitting drops empty pieces but keeps spaces, so "Chart, Data,," gives "Chart" and "
        // Data". A null category string is replaced by an empty sequence on the next line, so
        // GetCategories never returns null.
        IEnumerable<string> categories = ReflectionExtensions.GetCategory(connectorType)?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        _categories = categories ?? Enumerable.Empty<string>();
    }

    public string Name => _name;

    public string Description => _description;

    public string HelpLink => _helpLink;

    public Uri GetLogoUri()
    {
        return _logoUri;
    }

    public IEnumerable<string> GetCategories()
    {
        return _categories;
    }

    public Type GetConnectorType()
    {
        return _connectorType;
    }

    public IConnectorSettings CreateSettings()
    {
        // The stored type needs a public parameterless constructor, and the cast throws if it does
        // not implement IConnectorSettings.
        return (IConnectorSettings)Activator.CreateInstance(GetConnectorType());
    }

    public override string ToString()
    {
        return Name;
    }
}
