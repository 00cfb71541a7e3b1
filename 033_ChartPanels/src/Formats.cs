/// <summary>
/// The format strings the tape's settings start from, before their digit counts are set.
/// </summary>
internal static class Formats
{
	public const string TimeStringFormat = "HH:mm:ss";

	public const string TimeStringFormatWithMilliseconds = "HH:mm:ss.fff";

	public const string PriceNumericFormat = "0";

	public const string VolumeStringFormat1 = "0.0";
}
