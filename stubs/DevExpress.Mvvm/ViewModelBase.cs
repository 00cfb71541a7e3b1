// Stand-in for DevExpress.Mvvm.ViewModelBase and its interfaces (DevExpress MVVM framework).
using System.ComponentModel;
using System.Windows;

namespace DevExpress.Mvvm
{
    public interface ISupportParentViewModel
    {
        object ParentViewModel { get; set; }
    }

    public interface ISupportParameter
    {
        object Parameter { get; set; }
    }

    public interface ISupportServices
    {
        IServiceContainer ServiceContainer { get; }
    }

    public abstract class ViewModelBase : BindableBase, ISupportParentViewModel, ISupportServices, ISupportParameter
    {
        private static bool? isInDesignMode;
        private object parentViewModel;
        private object parameter;
        private IServiceContainer serviceContainer;

        protected ViewModelBase()
        {
            // In design mode this stub runs no initializer, whereas the DevExpress ViewModelBase
            // calls OnInitializeInDesignMode in that case.
            if (!IsInDesignMode)
                OnInitializeInRuntime();
        }

        protected virtual void OnInitializeInRuntime()
        {
        }

        public static bool IsInDesignMode
        {
            get
            {
                isInDesignMode ??= DesignerProperties.GetIsInDesignMode(new DependencyObject());
                return isInDesignMode.Value;
            }
        }

        protected object ParentViewModel
        {
            get => parentViewModel;
            set
            {
                if (ReferenceEquals(parentViewModel, value))
                    return;
                parentViewModel = value;
                OnParentViewModelChanged(value);
            }
        }

        object ISupportParentViewModel.ParentViewModel
        {
            get => ParentViewModel;
            set => ParentViewModel = value;
        }

        protected object Parameter
        {
            get => parameter;
            set
            {
                if (Equals(parameter, value))
                    return;
                parameter = value;
                OnParameterChanged(value);
            }
        }

        object ISupportParameter.Parameter
        {
            get => Parameter;
            set => Parameter = value;
        }

        protected IServiceContainer ServiceContainer => serviceContainer ??= CreateServiceContainer();

        IServiceContainer ISupportServices.ServiceContainer => ServiceContainer;

        protected virtual IServiceContainer CreateServiceContainer()
        {
            return new ServiceContainer(this);
        }

        protected virtual void OnParentViewModelChanged(object parentViewModel)
        {
        }

        protected virtual void OnParameterChanged(object parameter)
        {
        }

        protected T GetService<T>() where T : class
        {
            return ServiceContainer.GetService<T>();
        }

        protected T GetService<T>(string key) where T : class
        {
            return ServiceContainer.GetService<T>(key);
        }

        protected T GetService<T>(ServiceSearchMode searchMode) where T : class
        {
            return ServiceContainer.GetService<T>(searchMode);
        }
    }
}
