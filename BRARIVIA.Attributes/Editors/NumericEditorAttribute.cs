namespace BRARIVIA.Attributes.Editors;

using System;

/// <summary>
/// Edits a numeric property with a spin box or a slider, within the given bounds.
/// </summary>
public class NumericEditorAttribute : Attribute
{
    public NumericEditorAttribute()
    {
    }

    public NumericEditorAttribute(double minValue)
    {
        MinValue = minValue;
    }

    public NumericEditorAttribute(double minValue, double maxValue)
        : this(minValue)
    {
        MaxValue = maxValue;
    }

    public NumericEditorAttribute(NumericEditorTypes editorType, double minValue, double maxValue)
        : this(minValue, maxValue)
    {
        EditorType = editorType;
    }

    public NumericEditorTypes EditorType { get; }

    /// <summary>
    /// Null: no lower bound.
    /// </summary>
    public double? MinValue { get; }

    /// <summary>
    /// Null: no upper bound.
    /// </summary>
    public double? MaxValue { get; }

    /// <summary>
    /// The spin box's increment.
    /// </summary>
    public double Step { get; set; } = 1;

    /// <summary>
    /// A numeric mask, also used for display.
    /// </summary>
    public string DisplayFormat { get; set; }
}
