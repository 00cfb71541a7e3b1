/*
 * A single Initialize call, separate from System.ComponentModel.ISupportInitialize.
 */
namespace BRARIVIA.Docking.ViewModels.Panels
{
	public interface ISupportInitialize
	{
		void Initialize();
	}
}
