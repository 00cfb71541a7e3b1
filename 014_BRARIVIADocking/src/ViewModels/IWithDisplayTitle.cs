/*
 * A read-only string title, unlike the object-typed PanelTitle.
 */
namespace BRARIVIA.Docking.ViewModels
{
	public interface IWithDisplayTitle
	{
		string DisplayTitle { get; }
	}
}
