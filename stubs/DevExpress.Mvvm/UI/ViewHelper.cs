// Stand-in for DevExpress.Mvvm.UI.IViewLocator and ViewHelper (DevExpress MVVM framework): a view is found by name
// through a locator and given its view model, parent view model and parameter.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Mvvm.UI
{
    public interface IViewLocator
    {
        object ResolveView(string name);
        Type ResolveViewType(string name);
        string GetViewTypeName(Type type);
    }

    public static class ViewHelper
    {
        public static object CreateView(IViewLocator viewLocator, string documentType, DataTemplate viewTemplate = null, DataTemplateSelector viewTemplateSelector = null)
        {
            if (documentType == null && viewTemplate == null && viewTemplateSelector == null)
                throw new InvalidOperationException("Neither a view name nor a view template is given.");
            if (documentType != null)
            {
                if (viewLocator == null)
                    throw new ArgumentNullException(nameof(viewLocator));
                return viewLocator.ResolveView(documentType);
            }
            var presenter = new System.Windows.Controls.ContentPresenter { ContentTemplate = viewTemplate, ContentTemplateSelector = viewTemplateSelector };
            return presenter;
        }

        public static object CreateAndInitializeView(IViewLocator viewLocator, string documentType, object viewModel, object parameter, object parentViewModel, DataTemplate viewTemplate = null, DataTemplateSelector viewTemplateSelector = null)
        {
            object view = CreateView(viewLocator, documentType, viewTemplate, viewTemplateSelector);
            InitializeView(view, viewModel, parameter, parentViewModel);
            return view;
        }

        public static object GetViewModelFromView(object view)
        {
            return (view as FrameworkElement)?.DataContext ?? (view as FrameworkContentElement)?.DataContext;
        }

        public static void InitializeView(object view, object viewModel, object parameter, object parentViewModel)
        {
            if (view is FrameworkElement element)
            {
                if (viewModel != null)
                    element.DataContext = viewModel;
                if (element is System.Windows.Controls.ContentPresenter presenter && viewModel != null)
                    presenter.Content = viewModel;
            }
            object target = viewModel ?? (view as FrameworkElement)?.DataContext;
            if (parentViewModel != null && target is ISupportParentViewModel child && !ReferenceEquals(child, parentViewModel))
                child.ParentViewModel = parentViewModel;
            if (parameter != null && target is ISupportParameter withParameter)
                withParameter.Parameter = parameter;
        }
    }
}
