/*
 * REST API versions; V1 is the only member.
 */
namespace BRARIVIA.Bitmex.Rest.Enums;

internal enum ApiVersions
{
	V1
}
