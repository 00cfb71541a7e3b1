namespace BRARIVIA.Attributes.Editors;

/// <summary>
/// The dialog of a <see cref="SelectFileEditorAttribute"/>. File (pick an existing file, as the
/// settings write it) is the open dialog.
/// </summary>
public enum SelectFileTypes
{
    Open,
    Save,
    File = Open,
}
