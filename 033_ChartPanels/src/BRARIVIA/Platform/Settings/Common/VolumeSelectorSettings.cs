/*
 * Record wrapping an optional array of item settings; Key equals the type name.
 */
namespace BRARIVIA.Platform.Settings.Common;

public record VolumeSelectorSettings
{
	public const string Key = nameof(VolumeSelectorSettings);

	public VolumeSelectorItemSettings[]? Settings { get; set; }
}
