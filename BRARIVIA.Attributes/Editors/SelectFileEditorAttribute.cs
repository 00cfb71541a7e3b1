namespace BRARIVIA.Attributes.Editors;

using System;

/// <summary>
/// Edits a path property with a file dialog.
/// </summary>
public class SelectFileEditorAttribute : Attribute
{
    public SelectFileEditorAttribute(Environment.SpecialFolder initialSpecialFolder)
    {
        InitialSpecialFolder = initialSpecialFolder;
    }

    /// <summary>
    /// The dialog's filter, as in "Quik (info.exe)|*.exe".
    /// </summary>
    public string Filter { get; set; }

    public bool Multiselect { get; set; }

    public bool IsTextEditable { get; set; }

    public SelectFileTypes SelectFileType { get; set; }

    public string InitialFolder { get; set; }

    /// <summary>
    /// Wins over <see cref="InitialFolder"/>.
    /// </summary>
    public Environment.SpecialFolder? InitialSpecialFolder { get; }
}
