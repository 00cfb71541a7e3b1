/*
 * Wraps one trade model for a list with a check state. IsChecked raises a change notification only
 * when its value actually changes, and property browsers hide it.
 */
using OBVENO.DataFeedsCore;
using ChartPanels;
using System.Collections.Generic;
using System.ComponentModel;

internal sealed class TradeItemViewModel : TradeViewModelBase
{
	private bool _isChecked;

	public TradeItemViewModel(MyTrade model, IEnumerable<Portfolio> portfolios, IEnumerable<Security> securities)
		: base(portfolios, securities)
	{
		Model = model;
	}

	[BrowsableAttribute(false)]
	public bool IsChecked
	{
		get => _isChecked;
		set
		{
			// Setting the same value again returns early, so no redundant notification is raised.
			if (_isChecked == value) return;
			_isChecked = value;
			RaisePropertyChanged(nameof(IsChecked));
		}
	}
}
