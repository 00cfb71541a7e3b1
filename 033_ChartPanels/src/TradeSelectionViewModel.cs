/*
 * View model for a dialog of checkable trade items. HideButtons and Reset replace the item list
 * from the formatter, and each item is hooked so its IsChecked changes reach this class.
 * CheckAllItems is a tri-state checkbox kept in step with the items: setting it pushes the value
 * to every item, and each item change recomputes it. Ok validates the checked trades, then sets
 * IsOk and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Docking.ViewModels;
using BRARIVIA.Localization;

internal sealed class TradeSelectionViewModel : ViewModelBase, IWithDisplayTitle, IAdditionalButtonsPanel, IWithDefaultDialogSize
{
    private readonly ITimeAxisFormatter _formatter;
    private readonly Size _defaultDialogSize;

    public TradeSelectionViewModel(IDataFeedSession session, ITimeAxisFormatter formatter)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        if (formatter == null)
            throw new ArgumentNullException(nameof(formatter));

        _formatter = formatter;

        ItemsSource = new ObservableCollection<TradeItemViewModel>();
        _defaultDialogSize = new Size(700, 400);

        // Always enabled; it rebuilds the list from the formatter's sessions.
        EqualizePositionsCommand = new DelegateCommand(EqualizePositions, () => true);
        ResetCommand = new DelegateCommand(() => Reset());
        // Enabled only while some item is checked. CheckItems and TradeChanged refresh this state.
        OkCommand = new DelegateCommand(Ok, CanOk);
    }

    public ObservableCollection<TradeItemViewModel> ItemsSource
    {
        get => GetProperty(() => ItemsSource);
        set => SetProperty(
            () => ItemsSource, value, () =>
            {
                // A new list recomputes CheckAllItems without pushing it back to the items.
                ModifyItemsSource(value);
            });
    }

    public TradeItemViewModel SelectedItem
    {
        get => GetProperty(() => SelectedItem);
        set => SetProperty(() => SelectedItem, value);
    }

    public bool ShowAdditionalButtons
    {
        get => GetProperty(() => ShowAdditionalButtons);
        set => SetProperty(() => ShowAdditionalButtons, value);
    }

    public bool? CheckAllItems
    {
        get => GetProperty(() => CheckAllItems);
        set => SetProperty(
            () => CheckAllItems, value, () =>
            {
                // Only true or false is applied to the items; null, the mixed state, leaves them
                // unchanged.
                CheckItems(value);
            });
    }

    public void HideButtons()
    {
        ItemsSource = new ObservableCollection<TradeItemViewModel>(
            _formatter.GetSessions().Select(UpdateSubscriptions));
    }

    public void Reset()
    {
        ItemsSource = new ObservableCollection<TradeItemViewModel>(
            _formatter.GetSessionRanges().Select(UpdateSubscriptions));
    }

    /// <summary>
    /// Showing the buttons reloads the list from session ranges, the same as Reset.
    /// </summary>
    void IAdditionalButtonsPanel.ShowButtons() => Reset();

    /// <summary>
    /// Lazy, so each enumeration calls CreateItem again.
    /// </summary>
    public IEnumerable<MyTrade> CheckedTrades => ItemsSource.Where(d => d.IsChecked).Select(d => d.CreateItem());

    /// <summary>
    /// Checks run in order: nothing checked, which is only tested when showQuantityMessages is
    /// true, then a zero price, then a zero volume. The first failure shows a warning and returns
    /// false.
    /// </summary>
    public bool ValidateTrades(bool showQuantityMessages)
    {
        // Materialised once, so the three checks all use the same created trades.
        var checkedTrades = CheckedTrades.ToArray();
        if (!checkedTrades.Any() && showQuantityMessages)
        {
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.NotMyTradesSelected, DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Warning, null);
            return false;
        }

        if (checkedTrades.Any(t => t.Price == 0))
        {
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.SomeTradesHaveZeroPrice, DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Warning, null);
            return false;
        }

        if (checkedTrades.Any(t => t.Volume == 0))
        {
            DialogExtensions3.ShowConfiguredMessageBox(this, Strings.SomeTradesHaveZeroVolume, DisplayTitle, MessageBoxButton.OK, MessageBoxImage.Warning, null);
            return false;
        }

        return true;
    }

    public IDelegateCommand EqualizePositionsCommand { get; }

    private void EqualizePositions()
    {
        HideButtons();
    }

    private TradeItemViewModel UpdateSubscriptions(TradeItemViewModel viewModel)
    {
        // The subscription lets an item's checkbox update CheckAllItems and the Ok state.
        viewModel.PropertyChanged += TradeChanged;
        viewModel.SetParentViewModel(this);
        return viewModel;
    }

    private void ModifyItemsSource(ObservableCollection<TradeItemViewModel> value)
    {
        var result = GetActualCheckValue(value);
        // Called without a change callback, so CheckItems does not run and overwrite the items.
        SetProperty(() => CheckAllItems, result);
    }

    private void CheckItems(bool? value)
    {
        if (value.HasValue)
        {
            var result = value.Value;

            ItemsSource?.ForEach(
                d =>
                {
                    // The handler is detached while setting each item, so TradeChanged does not
                    // recompute CheckAllItems per item mid-update.
                    d.PropertyChanged -= TradeChanged;
                    d.IsChecked = result;
                    d.PropertyChanged += TradeChanged;
                });
            // Ok enablement is refreshed once, after all items change.
            OkCommand.RaiseCanExecuteChanged();
        }
    }

    private void TradeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TradeItemViewModel.IsChecked))
        {
            var check = GetActualCheckValue(ItemsSource);
            SetProperty(() => CheckAllItems, check);
            OkCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Returns the shared value when every item agrees, null when they differ, and false for a null
    /// or empty list. For example, [true, true, false] returns null.
    /// </summary>
    private bool? GetActualCheckValue(System.Collections.Generic.IList<TradeItemViewModel> data)
    {
        if (data == null || data.Count == 0)
        {
            return false;
        }

        bool? result = data[0].IsChecked;
        for (var i = 1; i < ItemsSource.Count; i++)
        {
            var next = data[i].IsChecked;
            if (next == result)
            {
                continue;
            }

            result = null;
            break;
        }

        return result;
    }

    public IDelegateCommand ResetCommand { get; }

    public IDelegateCommand OkCommand { get; }

    private bool CanOk()
    {
        // A null list counts as nothing checked.
        return ItemsSource?.Any(t => t.IsChecked) == true;
    }

    private void Ok()
    {
        // On a validation failure the dialog stays open and IsOk stays false.
        if (!ValidateTrades(true))
            return;

        IsOk = true;
        GetService<ICurrentDialogService>().Close();
    }

    public string DisplayTitle
    {
        get => GetProperty(() => DisplayTitle);
        set => SetProperty(() => DisplayTitle, value);
    }

    public bool IsOk { get; private set; }

    public Size DefaultDialogSize => _defaultDialogSize;
}
