namespace BRARIVIA.Attributes.Editors;

using System;

/// <summary>
/// A text editor's input mask.
/// </summary>
public class MaskAttribute : Attribute
{
    public MaskAttribute(MaskTypes maskType, string mask)
    {
        MaskType = maskType;
        Mask = mask;
    }

    public MaskTypes MaskType { get; }

    public string Mask { get; }

    public bool MaskAsDisplayFormat { get; set; }

    /// <summary>
    /// A method of the edited object, taking nothing, that returns the mask to use instead.
    /// </summary>
    public string MethodName { get; set; }

    public string Culture { get; set; }
}
