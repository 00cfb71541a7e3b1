namespace BRARIVIA.Attributes.Editors;

/// <summary>
/// The editor of a <see cref="NumericEditorAttribute"/>. The docking selector knows SpinEditor
/// and TrackBarEditor, the editors' selector TrackBar; indicators write TrackBar and Int, so
/// those two are the same values under their callers' names.
/// </summary>
public enum NumericEditorTypes
{
    SpinEditor,
    TrackBarEditor,
    TrackBar = TrackBarEditor,
    Int = SpinEditor,
}
