#nullable enable

/// <summary>
/// Display metadata for enum-like fields; Category reuses the BindingMode type.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
internal sealed class FieldDescriptionAttribute : Attribute
{
    public bool IsEnabled { get; set; } 
    public string? DisplayName { get; set; }
    public string? Description { get; set; }
    public BindingMode Category { get; set; }

    /// <summary>
    /// How the property made for the field is written: with a public setter, or a private one.
    /// </summary>
    public enum BindingMode
    {
        Default,
        PrivateSetter
    }
}
