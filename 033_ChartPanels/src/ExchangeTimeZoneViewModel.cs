/*
 * Keeps time zone rows in step with exchange change events from the exchange source. Before
 * initialization, the latest event for each exchange is stored and applied as GetItems builds the
 * rows. After initialization, each event sets TimeZone on the rows whose Exchange matches. OnReset
 * drops the stored events, so a later rebuild starts without them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChartPanels;

internal sealed class ExchangeTimeZoneViewModel : TimeZoneItemsViewModel
{
    private readonly NotifyingBase _exchangeSource;
    private readonly Dictionary<string, ExchangeChangedEventArgs> _lastLoadedCorrections = new();

    public ExchangeTimeZoneViewModel(NotifyingBase exchangeSource, ITimeZoneStore timeZoneStore) : base(timeZoneStore)
    {
        if (exchangeSource == null)
            throw new ArgumentNullException(nameof(exchangeSource));
        
        _exchangeSource = exchangeSource;
        _exchangeSource.AddChangedHandler(new EventHandler<ExchangeChangedEventArgs>(OnExchangeChanged));
    }

    private void OnExchangeChanged(object sender, ExchangeChangedEventArgs args)
    {
        // Marked changed for every event, including events that are only stored for later.
        IsChanged = true;

        if (!IsInitialized)
        {
            // Only the last event for each exchange is kept; an earlier one for the same exchange
            // is overwritten.
            _lastLoadedCorrections[args.Exchange] = args;
            return;
        }

        foreach (var corrector in ItemsSource.Where(c => c.Exchange == args.Exchange && CanApply(c, args)))
        {
            corrector.TimeZone = args.GetSecondIndex();
        }
    }

    private bool CanApply(TimeZoneSettingsViewModel corrector, ExchangeChangedEventArgs args)
    {
        return true;
    }

    protected override void OnReset()
    {
        base.OnReset();
        _lastLoadedCorrections.Clear();
    }

    protected override IEnumerable<TimeZoneSettingsViewModel> GetItems()
    {
        return base.GetItems().Select(ApplyLoadedCorrection);
    }

    protected override void OnIsActiveChanged(bool isActive)
    {
        base.OnIsActiveChanged(isActive);

        if (!isActive)
            return;

        _exchangeSource.RemoveChangedHandler(new EventHandler<ExchangeChangedEventArgs>(OnExchangeChanged));
    }

    private TimeZoneSettingsViewModel ApplyLoadedCorrection(TimeZoneSettingsViewModel corrector)
    {
        // Rows whose exchange has no stored event pass through unchanged.
        if (_lastLoadedCorrections.TryGetValue(corrector.Exchange, out var correction) && CanApply(corrector, correction))
            corrector.TimeZone = correction.GetSecondIndex();

        return corrector;
    }
}
