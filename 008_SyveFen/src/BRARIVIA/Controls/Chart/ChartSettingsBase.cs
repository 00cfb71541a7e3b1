/*
 * Gives settings classes setters that call OnChangeProperty only on a real change. A tracked
 * variant also forwards a child object's own PropertyChanged events as a change of the owning
 * property. One handler per property name is kept in _trackedHandlers so it can be detached when
 * the value is replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SyveFen;

namespace BRARIVIA.Controls.Chart;

public class ChartSettingsBase : Settings, INotifyPropertyChanged
{
    private readonly Dictionary<string, PropertyChangedEventHandler> _trackedHandlers = new();

    /// <summary>
    /// Equal values by the default comparer are ignored. onChanging receives the old value and can
    /// veto the assignment by returning false. onChanged runs after the notification.
    /// </summary>
    protected void SetProperty<TProperty>(ref TProperty store, TProperty value, Action onChanged = null, Func<TProperty, bool> onChanging = null, [CallerMemberName] string propertyName = "")
    {
        if (EqualityComparer<TProperty>.Default.Equals(store, value))
            return;
        if (onChanging != null && !onChanging(store))
            return;
        store = value;
        OnChangeProperty(propertyName);
        onChanged?.Invoke();
    }

    /// <summary>
    /// The outgoing value loses the handler stored under this property name, and the incoming one
    /// gets a fresh handler. onChanged receives an empty string on replacement and the inner
    /// property name on forwarded changes.
    /// </summary>
    protected void SetTrackedProperty<TProperty>(ref TProperty store, TProperty value, Action<string>? onChanged = null, [CallerMemberName] string? propertyName = "") where TProperty : class, INotifyPropertyChanged
    {
        if (EqualityComparer<TProperty>.Default.Equals(store, value))
            return;
        if (store is not null)
        {
            if (_trackedHandlers.TryGetValue(propertyName ?? "", out var oldHandler))
                store.PropertyChanged -= oldHandler;
        }

        store = value;
        if (store is not null)
        {
            PropertyChangedEventHandler handler = UpdateProperty;
            _trackedHandlers[propertyName ?? ""] = handler;
            store.PropertyChanged += handler;
        }
        OnChangeProperty(propertyName);
        onChanged?.Invoke("");

        void UpdateProperty(object? _, PropertyChangedEventArgs e)
        {
            OnChangeProperty(propertyName);
            onChanged?.Invoke(e.PropertyName);
        }
    }
}
