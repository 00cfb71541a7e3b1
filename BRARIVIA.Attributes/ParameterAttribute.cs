namespace BRARIVIA.Attributes;

using System;

/// <summary>
/// Marks an indicator property as one of its parameters.
/// </summary>
public class ParameterAttribute : Attribute
{
}
