/*
 * Keeps a checkable list of catalog markets together with a tri-state select-all flag. Items come
 * from the catalog at construction and are appended whenever its change handler fires, and each
 * one starts checked. A change to any item's IsChecked, to IsCheckedAll or through UncheckExcept
 * ends in SetChecked. SetChecked rewrites every item, recomputes the flag and then invokes the
 * callbacks added by SubscribeChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Utils.Common.Collections;
using BRARIVIA.Docking.Extensions;
using DevExpress.Mvvm;

[Guid("C4FED910-1AE2-4A12-B6C7-47FB4C4EC1D4")]
internal sealed class MarketsViewModel : ViewModelBase
{
    private readonly IMarketCatalog _service;

    private ObservableCollection<ConnectorItemViewModel> _marketsSource;
    private bool? _isCheckedAll;

    private Action _modifiedChanged;

    public MarketsViewModel(IMarketCatalog service)
    {
        if (service == null)
            throw new ArgumentNullException(nameof(service));

        _service = service;

        MarketsSource = new ObservableCollection<ConnectorItemViewModel>();
        service.AddMarketChangedHandler(OnMarketModified);

        MarketsSource.AddRange(service.GetMarkets().Select(CreateMarket));
        // Written to the field rather than the property so the setter's SetChecked pass does not
        // run; true matches CreateMarket checking each new item.
        _isCheckedAll = true;
    }

    public void SubscribeChanged(Action callback)
    {
        // Lock-free add: the combined delegate is stored only if the field still holds the value
        // just read. If another thread changed it in between, the loop retries on the new value.
        for (; ; )
        {
            Action original = _modifiedChanged;
            Action modified = (Action)Delegate.Combine(original, callback);
            Action previous = System.Threading.Interlocked.CompareExchange(ref _modifiedChanged, modified, original);
            if (ReferenceEquals(previous, original))
                break;
        }
    }

    public void UnsubscribeChanged(Action callback)
    {
        for (; ; )
        {
            Action original = _modifiedChanged;
            Action modified = (Action)Delegate.Remove(original, callback);
            Action previous = System.Threading.Interlocked.CompareExchange(ref _modifiedChanged, modified, original);
            if (ReferenceEquals(previous, original))
                break;
        }
    }

    public ObservableCollection<ConnectorItemViewModel> MarketsSource
    {
        get { return _marketsSource; }
        set { SetProperty(ref _marketsSource, value, nameof(MarketsSource)); }
    }

    public bool? IsCheckedAll
    {
        get { return _isCheckedAll; }
        set
        {
            // The callback runs only when the value actually changes. Null maps to false, so
            // setting the mixed state unchecks all items and the flag then settles on false.
            SetProperty(ref _isCheckedAll, value, nameof(IsCheckedAll), () =>
            {
                SetChecked(MarketsSource, marker => IsCheckedAll.GetValueOrDefault());
            });
        }
    }

    public void DetachFromFeed()
    {
        _service.RemoveMarketChangedHandler(OnMarketModified);
    }

    public IEnumerable<string> GetUncheckedCodes()
    {
        return MarketsSource.Where(d => !d.IsChecked).Select(d => d.Code);
    }

    public void UncheckExcept(IEnumerable<string> markets)
    {
        if (markets == null)
            throw new ArgumentNullException(nameof(markets));

        String[] marketsArray = markets.CastToArray();
        // Codes in the list end up unchecked and all others checked. For items A and B with the
        // list {A}, A is cleared, B is set and IsCheckedAll becomes null.
        SetChecked(MarketsSource, d => !marketsArray.Contains(d.Code));
    }

    private void OnMarketModified(object sender, TimeFrameContextEventArgs e)
    {
        this.GuiAsync(d => MarketsSource.Add(CreateMarket(d)), e.GetContext());
    }

    private void SetChecked(IEnumerable<ConnectorItemViewModel> source, Func<ConnectorItemViewModel, bool> function)
    {
        bool? isCheckedAll = null;
        bool firstIteration = true;
        foreach (ConnectorItemViewModel marker in source)
        {
            // The handler is detached while writing, so this assignment does not re-enter
            // SetChecked through OnMarketPropertyChanged.
            marker.PropertyChanged -= OnMarketPropertyChanged;
            marker.IsChecked = function(marker);
            marker.PropertyChanged += OnMarketPropertyChanged;

            // The flag takes the shared value when every item agrees and null otherwise; an empty
            // source also leaves it null.
            if (firstIteration)
                isCheckedAll = marker.IsChecked;
            else if (isCheckedAll != marker.IsChecked)
                isCheckedAll = null;

            firstIteration = false;
        }

        _isCheckedAll = isCheckedAll;

        RaisePropertyChanged(nameof(IsCheckedAll));
        _modifiedChanged?.Invoke();
    }

    private ConnectorItemViewModel CreateMarket(CodeEntry market)
    {
        ConnectorItemViewModel viewModel = new ConnectorItemViewModel(market) { IsChecked = true };
        viewModel.PropertyChanged += OnMarketPropertyChanged;
        return viewModel;
    }

    private void OnMarketPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ConnectorItemViewModel.IsChecked))
            SetChecked(MarketsSource, marker => marker.IsChecked);
    }
}
