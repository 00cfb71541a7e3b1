// Stand-in for DevExpress.Mvvm.UI.Interactivity (DevExpress MVVM framework): behaviors, their collection and
// the Interaction.Behaviors attached property that attaches each behavior to the element that holds it.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Animation;

namespace DevExpress.Mvvm.UI.Interactivity
{
    public abstract class Behavior : Animatable
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        protected Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        protected Behavior()
            : this(typeof(DependencyObject))
        {
        }

        public DependencyObject AssociatedObject => associatedObject;

        public bool IsAttached => associatedObject != null;

        protected virtual Type AssociatedType => associatedType;

        public void Attach(DependencyObject obj)
        {
            if (ReferenceEquals(obj, associatedObject))
                return;
            if (associatedObject != null)
                throw new InvalidOperationException("The behavior is attached already.");
            if (obj != null && !AssociatedType.IsInstanceOfType(obj))
                throw new InvalidOperationException($"The behavior attaches only to {AssociatedType.Name}.");
            associatedObject = obj;
            OnAttached();
        }

        public void Detach()
        {
            if (associatedObject == null)
                return;
            OnDetaching();
            associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        public new T AssociatedObject => (T)base.AssociatedObject;
    }

    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private DependencyObject owner;

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnChanged;
        }

        internal void Attach(DependencyObject obj)
        {
            owner = obj;
            foreach (Behavior behavior in this)
                behavior.Attach(obj);
        }

        private void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Behavior behavior in e.OldItems)
                    behavior.Detach();
            if (owner != null && e.NewItems != null)
                foreach (Behavior behavior in e.NewItems)
                    behavior.Attach(owner);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public static class Interaction
    {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "BehaviorsInternal", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject d)
        {
            var behaviors = (BehaviorCollection)d.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                d.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(d);
            }
            return behaviors;
        }
    }
}
