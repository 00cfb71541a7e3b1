/*
 * Describes an indicator type with display text, a group and a source label, and creates a new
 * instance of that type on request.
 */
using System;
using OBVENO.Indicators;

internal sealed class IndicatorDescriptor : IDescribedItem
{
    private string? _group;
    private string? _sourceLabel;

    public string? Name { get; set; }

    public string? Description { get; set; }

    public string? GetGroup()
    {
        return _group;
    }

    public void SetGroup(string? group)
    {
        _group = group;
    }

    public string? GetSourceLabel()
    {
        return _sourceLabel;
    }

    public void SetAlias(string? alias)
    {
        // The alias is the value that GetSourceLabel returns.
        _sourceLabel = alias;
    }

    public Type? Type { get; set; }

    public bool IsCustom { get; set; }

    public Indicator CreateIndicator()
    {
        if (Type == null)
            throw new InvalidOperationException(EmbeddedStringLoader.Lookup(1805356219));

        // Activator needs a public parameterless constructor, and the cast fails if Type is not an
        // Indicator.
        return (Indicator)Activator.CreateInstance(Type)!;
    }

    public override string? ToString()
    {
        return Name;
    }
}
