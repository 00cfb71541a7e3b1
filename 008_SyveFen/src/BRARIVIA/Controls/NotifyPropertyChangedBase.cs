/*
 * Base for observable objects. SetProperty stores a new value, raises PropertyChanged and then
 * runs an optional callback, and it skips all of this when the new value equals the old one.
 * Handlers are added and removed with lock-free compare-and-swap loops, so concurrent
 * subscriptions are not lost.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading;

namespace BRARIVIA.Controls
{
	/// <summary>
	/// Provides basic event INotifyPropertyChanged
	/// </summary>
	[DataContract]
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
	{
        #region Fields

        private PropertyChangedEventHandler _propertyChanged;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Sets property
        /// </summary>
        protected void SetProperty<TProperty>(ref TProperty storage, TProperty value, [CallerMemberName] string propertyName = null, System.Action onChanged = null)
        {
            // Uses object.Equals, so value types are compared by value and null equals null; an
            // equal value raises nothing and skips onChanged.
            if (Equals(storage, value))
                return;

            storage = value;
            // Notification comes before onChanged, so listeners see the new value before the
            // callback's side effects happen.
            OnPropertyChanged(propertyName);
            onChanged?.Invoke();
        }

        /// <summary>
        /// Sets property named by an expression such as () => Property
        /// </summary>
        protected void SetProperty<TProperty>(ref TProperty storage, TProperty value, System.Linq.Expressions.Expression<System.Func<TProperty>> property, System.Action onChanged = null)
        {
            // The body must be a member access such as () => Brush, which gives "Brush"; any other
            // expression throws InvalidCastException here.
            SetProperty(ref storage, value, ((System.Linq.Expressions.MemberExpression)property.Body).Member.Name, onChanged);
        }

        /// <summary>
        /// Event invoke
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Reading the field once keeps the null check and the call on the same delegate, even
            // if another thread unsubscribes in between.
            var handler = _propertyChanged;
            if (handler == null)
                return;

            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Methods

        #region Events

        /// <summary>
        /// Event occurs when property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                var previous = _propertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = previous;
                    var desired = assumed + value;
                    // Writes the combined delegate only if the field still holds the one that was
                    // read; otherwise the loop retries with the value another thread stored.
                    previous = Interlocked.CompareExchange(ref _propertyChanged, desired, assumed);
                }
                while (previous != assumed);
            }

            remove
            {
                var previous = _propertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = previous;
                    // Removing a handler that was never added leaves the invocation list
                    // unchanged.
                    var desired = assumed - value;
                    previous = Interlocked.CompareExchange(ref _propertyChanged, desired, assumed);
                }
                while (previous != assumed);
            }
        }

        #endregion Events
    }
}
