namespace BRARIVIA.Attributes;

using System;

/// <summary>
/// Marks a property that takes part in mapping one object onto another.
/// </summary>
public class MappingAttribute : Attribute
{
}
