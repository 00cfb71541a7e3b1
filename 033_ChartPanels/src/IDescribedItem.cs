using System;

/// <summary>
/// A loadable item (indicator, strategy) described by its type, name and the licence feature that
/// makes it available.
/// </summary>
internal interface IDescribedItem
{
    string? Name { get; }

    string? Description { get; }

    Type? Type { get; }

    bool IsCustom { get; }

    string? GetSourceLabel();
}
