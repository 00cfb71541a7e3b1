/*
 * Whether a field is required, optional or constant.
 */
namespace BRARIVIA.Sbe.IR
{
	public enum Presence
    {
        Required,
        Optional,
        Constant
    }
}
