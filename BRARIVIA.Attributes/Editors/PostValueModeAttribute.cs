namespace BRARIVIA.Attributes.Editors;

using System;

/// <summary>
/// When an editor posts its value to the property, and what it selects on focus.
/// </summary>
public class PostValueModeAttribute : Attribute
{
    public PostValueModeAttribute()
    {
    }

    public PostValueModeAttribute(PostValueModes mode)
    {
        Mode = mode;
    }

    public PostValueModes Mode { get; }

    /// <summary>
    /// The delay of <see cref="PostValueModes.Delayed"/>.
    /// </summary>
    public int DelayMilliseconds { get; set; }

    public SelectAllOnModes SelectAllOnMode { get; set; }
}
