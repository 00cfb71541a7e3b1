/*
 * A view model that edits TimeZoneSettings, holding a target, an exchange and an hour offset.
 * OnModelChanged and ReloadFromModel copy the model into the properties, and only SaveToModel
 * writes them back. A change to TimeZone raises PropertyChanged and then notifies the handlers
 * registered through the add and remove methods.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;

using BRARIVIA.Platform.Settings.Common;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Sonar Code Smell", "S1581:Идентификаторы контролов не должны соответствовать ключевым словам", Justification = "<Ожидание>")]
internal sealed class TimeZoneSettingsViewModel : ModelViewModelBase<TimeZoneSettings>
{
    private int _tz;
    private string _target;
    private string _exchange;
    private EventHandler<ExchangeChangedEventArgs>? _tzChangedHandlers;

    public TimeZoneSettingsViewModel(TimeZoneSettings model)
    {
        if (model is null)
            throw new ArgumentNullException(nameof(model));

        Model = model;
    }

    /// <summary>
    /// Adds a handler without a lock: it builds the combined delegate, then swaps it in with
    /// CompareExchange. If another thread replaced the list in the meantime, the loop retries on
    /// that newer list, so no concurrent registration is lost.
    /// </summary>
    public void AddTimeZoneChangedHandler(EventHandler<ExchangeChangedEventArgs> handler)
    {
        EventHandler<ExchangeChangedEventArgs>? current = _tzChangedHandlers;
        EventHandler<ExchangeChangedEventArgs>? previous;
        do
        {
            previous = current;
            var combined = (EventHandler<ExchangeChangedEventArgs>?)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref _tzChangedHandlers, combined, previous);
        }
        while (current != previous);
    }

    /// <summary>
    /// Removal uses the same retry loop; removing a handler that is not registered leaves the list
    /// unchanged.
    /// </summary>
    public void RemoveTimeZoneChangedHandler(EventHandler<ExchangeChangedEventArgs> handler)
    {
        EventHandler<ExchangeChangedEventArgs>? current = _tzChangedHandlers;
        EventHandler<ExchangeChangedEventArgs>? previous;
        do
        {
            previous = current;
            var remaining = (EventHandler<ExchangeChangedEventArgs>?)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref _tzChangedHandlers, remaining, previous);
        }
        while (current != previous);
    }

    public string Target
    {
        get => _target;
        set => SetProperty(ref _target, value, nameof(Target));
    }

    public string Exchange
    {
        get => _exchange;
        set => SetProperty(ref _exchange, value, nameof(Exchange));
    }

    /// <summary>
    /// The Range attribute declares -12 to 12 for validators, but the setter itself accepts any
    /// int.
    /// </summary>
    [Range(typeof(int), "-12", "12")]
    public int TimeZone
    {
        get => _tz;
        set
        {
            // Assigning the current value returns early, so no event fires. Going from 3 to 5
            // notifies the handlers with old 3 and new 5.
            if (_tz == value) return;
            int old = _tz;
            _tz = value;
            RaisePropertyChanged(nameof(TimeZone));

            // Handlers receive Exchange as it is at this moment.
            _tzChangedHandlers
                ?.Invoke(this, new ExchangeChangedEventArgs(old, value, Exchange));
        }
    }

    public void SaveToModel()
    {
        Model.Target = Target;
        Model.Exchange = Exchange;
        Model.TimeZone = TimeZone;
    }

    public void ReloadFromModel()
    {
        OnModelChanged(Model);
    }

    /// <summary>
    /// Exchange is assigned before TimeZone, so TimeZone handlers already see the reloaded model's
    /// exchange.
    /// </summary>
    protected override void OnModelChanged(TimeZoneSettings value)
    {
        Target = value.Target;
        Exchange = value.Exchange;
        TimeZone = value.TimeZone;
    }
}
