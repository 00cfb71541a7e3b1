/*
 * Receives the new visibility value when it changes.
 */
namespace BRARIVIA.Docking.ViewModels.Panels
{
	public interface IVisibleChangeListener
	{
		void IsVisibleOnChanged(bool isVisible);
	}
}
