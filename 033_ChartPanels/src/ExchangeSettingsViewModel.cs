using System.Collections.Generic;
using System.Windows;

using DevExpress.Mvvm.POCO;

using BRARIVIA.Docking.ViewModels;

/// <summary>
/// Represents view model for the exchange settings window.
/// </summary>
internal sealed class ExchangeSettingsViewModel : ChildWindowViewModelBase
{
    #region Fields

    private ExchangeEditViewModel exchangesTab;
    private InstrumentExchangeEditor2 instrumentExchangesTab;
    private IEnumerable<IAsyncFlushable> tabsSource;

    #endregion

    #region Constructor

    /// <exception cref="System.ArgumentNullException">
    /// Parameter <paramref name="instrumentExchangeRepository"/> or <paramref name="exchangeLookup"/> is null.
    /// </exception>
    public ExchangeSettingsViewModel(IInstrumentExchangeRepository instrumentExchangeRepository, IExchangeLookup exchangeLookup)
    {
        if (instrumentExchangeRepository == null) throw new System.ArgumentNullException(nameof(instrumentExchangeRepository));
        if (exchangeLookup == null) throw new System.ArgumentNullException(nameof(exchangeLookup));

        DefaultDialogSize = new Size(700, 500);
        
        // Each tab gets this window as its parent view model before it is placed in the tab list.
        ExchangesTab = new ExchangeEditViewModel(exchangeLookup).SetParentViewModel(this);
        InstrumentExchangesTab = new InstrumentExchangeEditor2(instrumentExchangeRepository).SetParentViewModel(this);

        // The tab order here is the order the tabs are listed in TabsSource; replacing a tab
        // property later does not update this array.
        TabsSource = new IAsyncFlushable[] { ExchangesTab, InstrumentExchangesTab };
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets view model for exchanges tab
    /// </summary>
    public ExchangeEditViewModel ExchangesTab
    {
        get => exchangesTab;
        set => SetValue(ref exchangesTab, value);
    }

    /// <summary>
    /// Gets or sets view model for instrument exchanges tab
    /// </summary>
    public InstrumentExchangeEditor2 InstrumentExchangesTab
    {
        get => instrumentExchangesTab;
        set => SetValue(ref instrumentExchangesTab, value);
    }

    /// <summary>
    /// Holds both tabs as IAsyncFlushable.
    /// </summary>
    public IEnumerable<IAsyncFlushable> TabsSource
    {
        get => tabsSource;
        set => SetValue(ref tabsSource, value);
    }

    #endregion
}
