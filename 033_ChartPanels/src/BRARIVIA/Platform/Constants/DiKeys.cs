namespace BRARIVIA.Platform.Constants;

/// <summary>
/// Names under which services are registered in the container.
/// </summary>
internal static class DiKeys
{
	public const string PlatformSerializerKey = "PlatformSerializer";
}
