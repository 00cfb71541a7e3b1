using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Input;
using BRARIVIA.Rendering;
using BRARIVIA.Rendering.Control;

namespace BRARIVIA.Platform.DrawingObjects
{
    /// <summary>
    /// Something drawn on a chart that can be shown or hidden, locked against the mouse, and that
    /// is offered the chart's mouse and key events; each handler returns true when it used the
    /// event, so the chart stops passing it on.
    /// </summary>
    [DataContract]
    public abstract class ChartObject : INotifyPropertyChanged
    {
        private bool _visible = true;

        private bool _locked;

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        [Browsable(false)]
        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value)
                {
                    return;
                }
                _visible = value;
                OnVisibleChanged();
                OnChangeProperty(nameof(Visible));
            }
        }

        [DataMember]
        [Browsable(false)]
        public bool Locked
        {
            get => _locked;
            set
            {
                if (_locked == value)
                {
                    return;
                }
                _locked = value;
                LockedOnChanged();
                OnChangeProperty(nameof(Locked));
            }
        }

        /// <summary>
        /// Only a visible, unlocked object takes part in the chart's mouse and key handling.
        /// </summary>
        [Browsable(false)]
        public bool AllowedInteraction => Visible && !Locked;

        protected virtual void OnVisibleChanged()
        {
        }

        protected virtual void LockedOnChanged()
        {
        }

        protected virtual void OnChangeProperty(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises the change notice, unless it equals the current one.
        /// </summary>
        protected void SetProperty<TProperty>(ref TProperty store, TProperty value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<TProperty>.Default.Equals(store, value))
            {
                return;
            }
            store = value;
            OnChangeProperty(propertyName);
        }

        /// <summary>
        /// Stores an observable setting and passes its inner change notices on as changes of this
        /// property; onChanged gets "" when the setting is replaced, else the inner property's name.
        /// </summary>
        protected void SetTrackedProperty<TProperty>(ref TProperty store, TProperty value, Action<string> onChanged = null, [CallerMemberName] string propertyName = "") where TProperty : class, INotifyPropertyChanged
        {
            if (EqualityComparer<TProperty>.Default.Equals(store, value))
            {
                return;
            }
            if (store != null)
            {
                store.PropertyChanged -= UpdateProperty;
            }
            store = value;
            if (store != null)
            {
                store.PropertyChanged += UpdateProperty;
            }
            OnChangeProperty(propertyName);
            onChanged?.Invoke("");

            void UpdateProperty(object sender, PropertyChangedEventArgs e)
            {
                OnChangeProperty(propertyName);
                onChanged?.Invoke(e.PropertyName);
            }
        }

        public virtual bool ProcessMouseClick(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessMouseDown(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessMouseWheel(int delta) => false;

        public virtual bool ProcessMouseUp(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessMouseMove(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessMouseDoubleClick(RenderControlMouseEventArgs e) => false;

        public virtual bool ProcessKeyDown(KeyEventArgs e) => false;

        public virtual bool ProcessKeyUp(KeyEventArgs e) => false;

        public virtual StdCursor GetCursor(RenderControlMouseEventArgs e) => StdCursor.Default;
    }
}
