/*
 * Receives the old and new group index, either of which may be null.
 */
namespace BRARIVIA.Docking.ViewModels.Panels
{
	public interface IGroupChangedListener
	{
		void GroupOnChanged(int? oldGroup, int? newGroup);
	}
}
