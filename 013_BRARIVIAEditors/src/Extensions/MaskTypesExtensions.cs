using DevExpress.Xpf.Editors;
using BRARIVIA.Attributes.Editors;

namespace BRARIVIA.Editors.Extensions;

public static class MaskTypesExtensions
{
	/// <summary>
	/// The editor's mask type for a <see cref="MaskAttribute"/>'s kind of mask.
	/// </summary>
	public static MaskType ToMaskType(this MaskTypes maskType)
		=> maskType switch
		{
			MaskTypes.TimeSpan => MaskType.TimeSpan,
			_ => MaskType.None,
		};
}
