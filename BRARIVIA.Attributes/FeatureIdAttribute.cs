namespace BRARIVIA.Attributes;

using System;

/// <summary>
/// The feature id of an indicator or strategy; the catalogs use it as the type's alias.
/// </summary>
public class FeatureIdAttribute : Attribute
{
    public FeatureIdAttribute(string id)
    {
        Id = id;
    }

    public string Id { get; }
}
