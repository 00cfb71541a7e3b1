using DevExpress.Xpf.Editors;

namespace BRARIVIA.Editors
{
    /// <summary>
    /// The track-bar editor of numeric settings (a numeric property whose attribute asks for a track bar), beside
    /// <see cref="SpinEditor"/>.
    /// </summary>
    public class TrackBarEditor : TrackBarEdit
    {
    }
}
