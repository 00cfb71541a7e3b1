/*
 * A settable panel title typed as object, so it need not be text.
 */
namespace BRARIVIA.Docking.ViewModels
{
	public interface IWithPanelTitle
	{
		object PanelTitle { get; set; }
	}
}
