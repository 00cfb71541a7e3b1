// Stand-in for DevExpress.Mvvm.POCO (DevExpress MVVM framework): the POCO view model interface and the
// extensions that link a view model to its parent.
using System;

namespace DevExpress.Mvvm.POCO
{
    public interface IPOCOViewModel
    {
        void RaisePropertyChanged(string propertyName);
        void RaisePropertyChanging(string propertyName);
    }

    public static class POCOViewModelExtensions
    {
        public static T SetParentViewModel<T>(this T viewModel, object parentViewModel)
        {
            if (viewModel is not ISupportParentViewModel child)
                throw new InvalidOperationException("The view model does not support a parent view model.");
            child.ParentViewModel = parentViewModel;
            return viewModel;
        }

        public static T GetParentViewModel<T>(this object viewModel) where T : class
        {
            return (viewModel as ISupportParentViewModel)?.ParentViewModel as T;
        }

        public static T GetService<T>(this object viewModel) where T : class
        {
            return ServiceContainerOf(viewModel).GetService<T>();
        }

        public static T GetService<T>(this object viewModel, string key) where T : class
        {
            return ServiceContainerOf(viewModel).GetService<T>(key);
        }

        private static IServiceContainer ServiceContainerOf(object viewModel)
        {
            if (viewModel is not ISupportServices services)
                throw new InvalidOperationException("The object does not support services.");
            return services.ServiceContainer;
        }

        /// <summary>
        /// Here the property is named by a string. The DevExpress extension names it with a lambda
        /// expression over the view model instead.
        /// </summary>
        public static void RaisePropertyChanged(this object viewModel, string propertyName)
        {
            if (viewModel is not IPOCOViewModel poco)
                throw new InvalidOperationException("The object is not a POCO view model.");
            poco.RaisePropertyChanged(propertyName);
        }

        public static void RaisePropertyChanging(this object viewModel, string propertyName)
        {
            if (viewModel is not IPOCOViewModel poco)
                throw new InvalidOperationException("The object is not a POCO view model.");
            poco.RaisePropertyChanging(propertyName);
        }
    }
}
