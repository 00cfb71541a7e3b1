namespace BRARIVIA.Attributes.Editors;

/// <summary>
/// When a text editor selects all its text; None, the default, never.
/// </summary>
public enum SelectAllOnModes
{
    None,
    GotFocus,
    MouseUp,
}
