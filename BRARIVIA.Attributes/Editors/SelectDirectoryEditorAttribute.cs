namespace BRARIVIA.Attributes.Editors;

using System;

/// <summary>
/// Edits a folder property with a folder dialog.
/// </summary>
public class SelectDirectoryEditorAttribute : Attribute
{
    public bool IsTextEditable { get; set; }

    public bool ShowNewFolderButton { get; set; }

    /// <summary>
    /// The dialog's root folder; null: the dialog's own.
    /// </summary>
    public Environment.SpecialFolder? InitialSpecialFolder { get; }
}
