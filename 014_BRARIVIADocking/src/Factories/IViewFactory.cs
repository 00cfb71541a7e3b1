/*
 * Creates views by type or by name, or sets up an existing view, with a view model, a parent and
 * an optional parameter.
 */
using System;

namespace BRARIVIA.Docking.Factories
{
	public interface IViewFactory
	{
		void InitializeView(object view, object viewModel, object parentViewModel, object parameter = null);
		object CreateView(Type viewType, object viewModel, object parentViewModel, object parameter = null);
		object CreateView(string viewName, object viewModel, object parentViewModel, object parameter = null);
		object CreateView(string viewName);
	}
}
