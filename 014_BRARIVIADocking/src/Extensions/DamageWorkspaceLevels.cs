/*
 * Grades a workspace as valid, damaged but loadable, or damaged and not loadable.
 */
namespace BRARIVIA.Docking.Extensions
{
	public enum DamageWorkspaceLevels
	{
		Valid,
		DamagedButCanLoad,
		DamagedNoCanLoad
	}
}
