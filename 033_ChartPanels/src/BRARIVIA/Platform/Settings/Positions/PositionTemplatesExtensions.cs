using BRARIVIA.Docking.Extensions;
using Utils.Common.Settings;

namespace BRARIVIA.Platform.Settings.Positions;

/// <summary>
/// The positions list's parameter templates, in the subgroup its panel registration and template
/// importer store them.
/// </summary>
public static class PositionTemplatesExtensions
{
	public static SettingsGroup GetPositionTemplates(this SettingsGroup group) =>
		group.GetTemplatesSubGroup(EmbeddedStringLoader.Lookup(1805347738), EmbeddedStringLoader.Lookup(1805349803));
}
