/*
 * Handles a panel's parameter as object: it changes the parameter by ParameterSource, reads it per
 * ParameterTargets, and creates a default or a first one.
 */
using BRARIVIA.Docking.Extensions;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Docking.ViewModels.Panels;


namespace BRARIVIA.Docking.Providers
{
	public interface IParameterPanelWrapper
	{
		void ChangeParameter(ParameterSource source, object parameter);
		object GetParameter(ParameterTargets target);
		object CreateDefaultParameter();
		DialogResult<object> CreateFirstParameter(IShowPanelConfig config);
	}
}
