/*
 * Whether a version number is the template's own or a since-version.
 */
namespace BRARIVIA.Sbe.IR
{
	public enum VersionContext
    {
        TemplateVersion,
        SinceTemplateVersion
    }
}
