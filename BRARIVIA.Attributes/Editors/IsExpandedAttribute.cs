namespace BRARIVIA.Attributes.Editors;

using System;

/// <summary>
/// Shows the property's row expanded in the property grid.
/// </summary>
public class IsExpandedAttribute : Attribute
{
}
