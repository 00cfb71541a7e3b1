// Stand-in for DevExpress.Mvvm.UI.ServiceBase and ServiceBaseGeneric<T> (DevExpress MVVM framework): a service is a
// behavior that, once attached, registers itself in the service container of its element's view model.
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;

namespace DevExpress.Mvvm.UI
{
    public abstract class ServiceBase : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty YieldToParentProperty = DependencyProperty.Register(
            nameof(YieldToParent), typeof(bool), typeof(ServiceBase), new PropertyMetadata(false));

        private ISupportServices registeredIn;

        public bool YieldToParent
        {
            get => (bool)GetValue(YieldToParentProperty);
            set => SetValue(YieldToParentProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DataContextChanged += OnDataContextChanged;
            Register(AssociatedObject.DataContext);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DataContextChanged -= OnDataContextChanged;
            Unregister();
            base.OnDetaching();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Unregister();
            Register(e.NewValue);
        }

        private void Register(object dataContext)
        {
            if (dataContext is ISupportServices client)
            {
                client.ServiceContainer.RegisterService(Name(), this, YieldToParent);
                registeredIn = client;
            }
        }

        private void Unregister()
        {
            registeredIn?.ServiceContainer.UnregisterService(this);
            registeredIn = null;
        }

        private string Name()
        {
            string name = (string)GetValue(FrameworkElement.NameProperty);
            return string.IsNullOrEmpty(name) ? null : name;
        }
    }

    public abstract class ServiceBaseGeneric<T> : ServiceBase where T : FrameworkElement
    {
        public new T AssociatedObject => (T)base.AssociatedObject;

        protected override System.Type AssociatedType => typeof(T);
    }
}
