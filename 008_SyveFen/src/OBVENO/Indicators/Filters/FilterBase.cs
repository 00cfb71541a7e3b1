using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace OBVENO.Indicators
{
    /// <summary>
    /// A setting with a value that can be switched on and off. A changing handler may replace the
    /// value being set; a changed handler is told of the value once set.
    /// </summary>
    public abstract class FilterBase<TFilter, TValue> : INotifyPropertyChanged
        where TFilter : FilterBase<TFilter, TValue>
    {
        private bool _enabled;
        private TValue _value;
        private Func<(TValue OldValue, TValue NewValue), TValue> _valueOnChanging;
        private Action<TValue> _valueOnChanged;

        protected FilterBase()
        {
        }

        protected FilterBase(bool isEnabled, bool hideEnabled)
        {
            _enabled = isEnabled;
            HideEnabled = hideEnabled;
        }

        protected FilterBase(string name, bool hideEnabled)
        {
            Name = name;
            HideEnabled = hideEnabled;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; }

        /// <summary>
        /// The value is used without a switch to turn it off.
        /// </summary>
        public bool HideEnabled { get; }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                OnPropertyChanged();
            }
        }

        public TValue Value
        {
            get => _value;
            set
            {
                if (_valueOnChanging != null)
                    value = _valueOnChanging((_value, value));
                if (Equals(_value, value))
                    return;
                _value = value;
                _valueOnChanged?.Invoke(value);
                OnPropertyChanged();
            }
        }

        public TFilter SetEnabled(bool enabled)
        {
            Enabled = enabled;
            return (TFilter)this;
        }

        public TFilter ValueOnChanging(Func<(TValue OldValue, TValue NewValue), TValue> handler)
        {
            _valueOnChanging = handler;
            return (TFilter)this;
        }

        public TFilter ValueOnChanged(Action<TValue> handler)
        {
            _valueOnChanged = handler;
            return (TFilter)this;
        }

        /// <summary>
        /// The filter a property keeps when this one is offered as its default: the one it already
        /// holds, else this one.
        /// </summary>
        public T Apply<T>(T current) where T : FilterBase<TFilter, TValue>
        {
            return current ?? (T)this;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
