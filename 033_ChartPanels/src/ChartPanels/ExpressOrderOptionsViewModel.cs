/*
 * Drives a quick buy/sell order panel for one security. The panel has a single volume, copied into
 * buy and sell volumes, entered in either the security's base or quote currency. Maximum volumes,
 * order costs and currency conversions come from the data feed session, and orders go out through
 * the order service. Security changes rebuild the two currency entries in RefreshSecurityOptions.
 * Changes to currency, order type, limit price, position or balance all end in
 * UpdateEditableMaxOrderVolumes, which recomputes maximums, costs and minimums. The position and
 * balance events only set flags, and ApplyInitialState later reads and clears those flags before
 * doing the recalculation.
 */
#nullable disable

using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Utils.Common.Logging;
using OBVENO.DataFeedsCore;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using BRARIVIA.Localization;
using Utils.Common.Collections;
using Utils.Common;
using Security = OBVENO.DataFeedsCore.Security;

namespace ChartPanels;

internal sealed class ExpressOrderOptionsViewModel : ChartTraderViewModel
{
	/// <summary>
	/// Receives volumes, currencies and order-type flags from the setters below and submits orders;
	/// its position event and refresh listener are attached in the constructor and detached in
	/// OnDisposing.
	/// </summary>
	private readonly ChartTrader2 _orderService;

	/// <summary>
	/// Supplies currency conversion, maximum order volume and order cost, and is cast to
	/// IDataFeedHost to find the portfolio's connector.
	/// </summary>
	private readonly IDataFeedSession _dataFeedConnector;

	private readonly LeverageSettingsViewModel _riskViewModel;

	private CurrencyInfo _selectedCurrency;

	private int _selectedOrderTypeIndex;

	private Money? _maxBuy;

	private Money? _maxSell;

	private Money? _buyCost;

	private Money? _sellCost;

	private decimal _percentVolume;

	private decimal? _limitPrice;

	private Money _buyVolume;

	private Money _sellVolume;

	private bool _isPercentMode;

	/// <summary>
	/// Used as the order type whenever SelectedOrderTypeIndex is 2 or more.
	/// </summary>
	private OrderTypes _selectedStopOrderType = OrderTypes.StopLimit;

	private decimal _stopPrice;

	private bool _isSupportedOrderCalculation;

	private bool _isSupportedChangeCurrency;

	private Money? _convertedVolume;

	private Money? _minVolume;

	private Money? _minConvertedVolume;

	private bool _isVolumeLessMinVolume;

	private object _sellOrderDetails;

	private object _buyOrderDetails;

	private TriggerPriceType[] _triggerPriceTypesSource;

	private TriggerPriceType _stopTriggerPriceType;

	private bool _allowChangeTriggerPriceType;

	private CurrencyInfo _baseCurrency;

	private CurrencyInfo _quoteCurrency;

	private OrderTypes _selectedOrderType;

	/// <summary>
	/// Set by the event handlers and read, then cleared, by ApplyInitialState.
	/// </summary>
	private bool _positionChanged;

	private bool _positionOrTPSLHasChanged;

	/// <summary>
	/// Latest position from PositionChanged, handed to RiskInfo and the recalculation in
	/// ApplyInitialState.
	/// </summary>
	private Position _position;

	private Money? _actualBalanceAvailable;

	private Money? _actualAlternativeBalanceAvailable;

	public LeverageSettingsViewModel RiskInfo => _riskViewModel;

	public ObservableCollection<CurrencyInfo> CurrenciesSource { get; } = new ObservableCollection<CurrencyInfo>();


	/// <summary>
	/// Written by hand rather than through SetValue so the previous currency can be passed on,
	/// letting OnSelectedCurrencyChanged store the current volume in it.
	/// </summary>
	public CurrencyInfo SelectedCurrency
	{
		get
		{
			return _selectedCurrency;
		}
		set
		{
			if (_selectedCurrency != value)
			{
				CurrencyInfo selectedCurrency = _selectedCurrency;
				_selectedCurrency = value;
				RaisePropertyChanged("SelectedCurrency");
				OnSelectedCurrencyChanged(selectedCurrency, value);
			}
		}
	}

	public CurrencyInfo BaseCurrency
	{
		get
		{
			return _baseCurrency;
		}
		set
		{
			SetValue(ref _baseCurrency, value, delegate
			{
				_orderService.BaseCurrency = value;
			}, "BaseCurrency");
		}
	}

	public CurrencyInfo QuoteCurrency
	{
		get
		{
			return _quoteCurrency;
		}
		set
		{
			SetValue(ref _quoteCurrency, value, delegate
			{
				_orderService.QuoteCurrency = value;
			}, "QuoteCurrency");
		}
	}

	/// <summary>
	/// Index 0 selects Limit, 1 selects Market, and any other value selects SelectedStopOrderType,
	/// through UpdateSelectedOrderType.
	/// </summary>
	public int SelectedOrderTypeIndex
	{
		get
		{
			return _selectedOrderTypeIndex;
		}
		set
		{
			SetValue(ref _selectedOrderTypeIndex, value, UpdateSelectedOrderType, "SelectedOrderTypeIndex");
		}
	}

	public OrderTypes SelectedStopOrderType
	{
		get
		{
			return _selectedStopOrderType;
		}
		set
		{
			// Also makes this the current SelectedOrderType, whatever SelectedOrderTypeIndex
			// holds.
			SetValue(ref _selectedStopOrderType, value, delegate
			{
				SelectedOrderType = SelectedStopOrderType;
			}, "SelectedStopOrderType");
		}
	}

	public OrderTypes SelectedOrderType
	{
		get
		{
			return _selectedOrderType;
		}
		set
		{
			// Seeds a missing limit price from the last price; that assignment itself runs
			// OnLimitPriceChanged and so a recalculation, before the flags are pushed and the
			// maximums recomputed for the new type.
			SetValue(ref _selectedOrderType, value, delegate
			{
				if (!LimitPrice.HasValue)
				{
					LimitPrice = GetLastPriceOrDefault();
				}
				_orderService.ExtendedOptions = GetFlagsObjectOrDefault(value);
				UpdateEditableMaxOrderVolumes(_orderService.Position);
			}, "SelectedOrderType");
		}
	}

	public Money? MaxBuy
	{
		get
		{
			return _maxBuy;
		}
		set
		{
			SetValue(ref _maxBuy, value, "MaxBuy");
		}
	}

	public Money? MaxSell
	{
		get
		{
			return _maxSell;
		}
		set
		{
			SetValue(ref _maxSell, value, "MaxSell");
		}
	}

	public Money? BuyCost
	{
		get
		{
			return _buyCost;
		}
		set
		{
			SetValue(ref _buyCost, value, "BuyCost");
		}
	}

	public Money? SellCost
	{
		get
		{
			return _sellCost;
		}
		set
		{
			SetValue(ref _sellCost, value, "SellCost");
		}
	}

	public Money BuyVolume
	{
		get
		{
			return _buyVolume;
		}
		set
		{
			// The cost is recomputed for the new volume, and the order service receives both the
			// Money and its base-currency amount.
			SetValue(ref _buyVolume, value, delegate
			{
				BuyCost = CalcOrderCost(_orderService.Position, OrderDirections.Buy, value);
				_orderService.BuyVolume = value;
				_orderService.BuyVolumeValue = GetVolumeValueForOrderService(value);
			}, "BuyVolume");
		}
	}

	public Money SellVolume
	{
		get
		{
			return _sellVolume;
		}
		set
		{
			SetValue(ref _sellVolume, value, delegate
			{
				SellCost = CalcOrderCost(_orderService.Position, OrderDirections.Sell, value);
				_orderService.SellVolume = value;
				_orderService.SellVolumeValue = GetVolumeValueForOrderService(value);
			}, "SellVolume");
		}
	}

	public bool IsPercentMode
	{
		get
		{
			return _isPercentMode;
		}
		set
		{
			SetValue(ref _isPercentMode, value, delegate
			{
				// The displayed volume depends on the mode, so bindings on Volume are refreshed.
				RaisePropertiesChanged("Volume");
			}, "IsPercentMode");
		}
	}

	public decimal PercentVolume
	{
		get
		{
			return _percentVolume;
		}
		set
		{
			// A changed percentage runs SetPercentVolume, which also turns percent mode on.
			SetValue(ref _percentVolume, value, SetPercentVolume, "PercentVolume");
		}
	}

	public decimal? LimitPrice
	{
		get
		{
			return _limitPrice;
		}
		set
		{
			SetValue(ref _limitPrice, value, OnLimitPriceChanged, "LimitPrice");
		}
	}

	public decimal StopPrice
	{
		get
		{
			return _stopPrice;
		}
		set
		{
			SetValue(ref _stopPrice, value, "StopPrice");
		}
	}

	public bool IsSupportedOrderCalculation
	{
		get
		{
			return _isSupportedOrderCalculation;
		}
		set
		{
			SetValue(ref _isSupportedOrderCalculation, value, "IsSupportedOrderCalculation");
		}
	}

	public bool IsSupportedChangeCurrency
	{
		get
		{
			return _isSupportedChangeCurrency;
		}
		set
		{
			SetValue(ref _isSupportedChangeCurrency, value, "IsSupportedChangeCurrency");
		}
	}

	public Money? ConvertedVolume
	{
		get
		{
			return _convertedVolume;
		}
		set
		{
			SetValue(ref _convertedVolume, value, "ConvertedVolume");
		}
	}

	public Money? MinConvertedVolume
	{
		get
		{
			return _minConvertedVolume;
		}
		set
		{
			SetValue(ref _minConvertedVolume, value, "MinConvertedVolume");
		}
	}

	public Money? MinVolume
	{
		get
		{
			return _minVolume;
		}
		set
		{
			SetValue(ref _minVolume, value, "MinVolume");
		}
	}

	public bool IsVolumeLessMinVolume
	{
		get
		{
			return _isVolumeLessMinVolume;
		}
		set
		{
			SetValue(ref _isVolumeLessMinVolume, value, "IsVolumeLessMinVolume");
		}
	}

	public object BuyOrderDetails
	{
		get
		{
			return _buyOrderDetails;
		}
		set
		{
			SetValue(ref _buyOrderDetails, value, "BuyOrderDetails");
		}
	}

	public object SellOrderDetails
	{
		get
		{
			return _sellOrderDetails;
		}
		set
		{
			SetValue(ref _sellOrderDetails, value, "SellOrderDetails");
		}
	}

	public TriggerPriceType[] TriggerPriceTypesSource
	{
		get
		{
			return _triggerPriceTypesSource;
		}
		set
		{
			SetValue(ref _triggerPriceTypesSource, value, delegate
			{
				// Switching trigger price type is allowed only when a source is present and
				// ArrayValidator.AreUnique accepts it.
				AllowChangeTriggerPriceType = value != null && ArrayValidator.AreUnique(value);
			}, "TriggerPriceTypesSource");
		}
	}

	public TriggerPriceType StopTriggerPriceType
	{
		get
		{
			return _stopTriggerPriceType;
		}
		set
		{
			SetValue(ref _stopTriggerPriceType, value, "StopTriggerPriceType");
		}
	}

	public bool AllowChangeTriggerPriceType
	{
		get
		{
			return _allowChangeTriggerPriceType;
		}
		set
		{
			SetValue(ref _allowChangeTriggerPriceType, value, "AllowChangeTriggerPriceType");
		}
	}

	public Money? ActualBalanceAvailable
	{
		get
		{
			return _actualBalanceAvailable;
		}
		set
		{
			SetValue(ref _actualBalanceAvailable, value, "ActualBalanceAvailable");
		}
	}

	public Money? ActualAlternativeBalanceAvailable
	{
		get
		{
			return _actualAlternativeBalanceAvailable;
		}
		set
		{
			SetValue(ref _actualAlternativeBalanceAvailable, value, "ActualAlternativeBalanceAvailable");
		}
	}

	public ICommand SelectCurrencyCommand { get; }

	public ICommand BuyCommand { get; }

	public ICommand SellCommand { get; }

	public ICommand SetLastPriceCommand { get; }

	public ICommand ChangeOrderTypeCommand { get; }

	public ICommand ChangeTriggerPriceTypeCommand { get; }

	/// <summary>
	/// Wires the view model to the order service and chart storage, selects a market order and
	/// builds the commands.
	/// </summary>
	public ExpressOrderOptionsViewModel(ChartPanelViewModel2 context, ChartViewModel layoutContext, ChartTrader2 orderService)
		: base(context, layoutContext, orderService)
	{
		if (context == null)
		{
			throw new ArgumentNullException("context");
		}
		if (context == null)
		{
			throw new ArgumentNullException("context");
		}
		if (context == null)
		{
			throw new ArgumentNullException("context");
		}
		if (context == null)
		{
			throw new ArgumentNullException("context");
		}
		if (context == null)
		{
			throw new ArgumentNullException("context");
		}
		if (context == null)
		{
			throw new ArgumentNullException("context");
		}
		if (context == null)
		{
			throw new ArgumentNullException("context");
		}
		if (orderService == null)
		{
			throw new ArgumentNullException("orderService");
		}
		// The chart storage serves both as the data feed session and as the source for the
		// leverage settings view model.
		_dataFeedConnector = layoutContext.GetChartStorage();
		// The order service has to be set before SelectedOrderTypeIndex below, because that
		// setter's chain writes to it.
		_orderService = orderService;
		_orderService.PositionChanged += OnPositionChanged;
		_orderService.AddRefreshListener(OnBalanceRefresh);
		_riskViewModel = new LeverageSettingsViewModel(layoutContext.GetChartStorage()).SetParentViewModel(this);
		// Index 1 maps to Market; the chain also seeds LimitPrice and pushes market flags to the
		// order service.
		SelectedOrderTypeIndex = 1;
		SelectedSecurity = orderService.Security;
		SelectCurrencyCommand = new DelegateCommand<CurrencyInfo>(delegate(CurrencyInfo x)
		{
			SelectedCurrency = x;
		}, (CurrencyInfo x) => x != null);
		// Both order commands can always execute; ProcessOrder does the validation.
		BuyCommand = new DelegateCommand(delegate
		{
			ProcessOrder(OrderDirections.Buy);
		}, () => true);
		SellCommand = new DelegateCommand(delegate
		{
			ProcessOrder(OrderDirections.Sell);
		}, () => true);
		SetLastPriceCommand = new DelegateCommand(delegate
		{
			LimitPrice = GetLastPriceOrDefault();
		}, () => true);
		ChangeOrderTypeCommand = new DelegateCommand<OrderTypes>(delegate(OrderTypes x)
		{
			SelectedStopOrderType = x;
		}, (OrderTypes _) => true);
		ChangeTriggerPriceTypeCommand = new DelegateCommand<TriggerPriceType>(delegate(TriggerPriceType x)
		{
			StopTriggerPriceType = x;
		}, (TriggerPriceType _) => true);
	}

	/// <summary>
	/// When the percentage was non-zero, clearing it runs SetPercentVolume, which turns percent
	/// mode on and sets buy and sell to zero. The next two lines undo that and reapply the shared
	/// volume, so their order matters.
	/// </summary>
	public void ResetVolumes()
	{
		PercentVolume = decimal.Zero;
		IsPercentMode = false;
		OnVolumeChanged();
	}

	/// <summary>
	/// Recomputes the editable limits after a change to price, order type, currency or position.
	/// </summary>
	private void UpdateEditableMaxOrderVolumes(Position position)
	{
		MaxBuy = GetMaxBuyVolume(position);
		MaxSell = GetMaxSellVolume(position);
		// In percent mode the volumes scale with the new maximums, and their setters recompute the
		// costs; otherwise the costs are recomputed for the unchanged volumes.
		if (IsPercentMode)
		{
			SetPercentVolume();
		}
		else
		{
			BuyCost = CalcOrderCost(position, OrderDirections.Buy, BuyVolume);
			SellCost = CalcOrderCost(position, OrderDirections.Sell, SellVolume);
		}
		CurrencyInfo selectedCurrency = SelectedCurrency;
		if (selectedCurrency != null)
		{
			UpdateMinimumVolumes(selectedCurrency);
			// For a quote-currency volume the base amount sent to the order service comes from a
			// conversion, so it is re-sent after every recalculation.
			if (!selectedCurrency.IsBase && !IsPercentMode)
			{
				_orderService.SellVolumeValue = GetVolumeValueForOrderService(SellVolume);
				_orderService.BuyVolumeValue = GetVolumeValueForOrderService(BuyVolume);
			}
		}
	}

	/// <summary>
	/// In base currency the minimum is the base minimum move. In quote currency it is that move
	/// converted to quote, and MinConvertedVolume shows the base minimum beside it. For example, a
	/// base minimum of 0.001 at a conversion of 50000 per unit gives a quote minimum of 50.
	/// </summary>
	private void UpdateMinimumVolumes(CurrencyInfo currency)
	{
		MinVolume = !currency.IsBase
			? ConvertBalance(BaseCurrency, currency, BaseCurrency?.GetMinMove() ?? decimal.Zero)
			: new Money(currency, currency.GetMinMove());
		MinConvertedVolume = (!currency.IsBase && BaseCurrency != null)
			? new Money(BaseCurrency, BaseCurrency.GetMinMove())
			: null;
		ConvertedVolume = ConvertVolume(new Money(currency, Volume));
		RaisePropertyChanged("Volume");
	}

	/// <summary>
	/// Each CurrencyInfo keeps its own last volume. Switching saves the current volume into the old
	/// entry and restores the new entry's, falling back to its minimum move the first time.
	/// </summary>
	private void OnSelectedCurrencyChanged(CurrencyInfo oldCurrency, CurrencyInfo newCurrency)
	{
		Position position = _orderService.Position;
		if (oldCurrency != null)
		{
			oldCurrency.Volume = Volume;
		}
		UpdateEditableMaxOrderVolumes(position);
		if (newCurrency == null)
		{
			return;
		}
		UpdateMinimumVolumes(newCurrency);
		Volume = newCurrency.Volume ?? newCurrency.GetMinMove();
		ConvertedVolume = ConvertVolume(new Money(newCurrency, Volume));
	}

	/// <summary>
	/// Returns null when there is no security or either currency is missing; no order price is
	/// passed to the conversion.
	/// </summary>
	private Money? ConvertBalance(CurrencyInfo fromCurrency, CurrencyInfo toCurrency, decimal volume)
	{
		Security security = SelectedSecurity;
		if (security == null || fromCurrency == null || toCurrency == null)
		{
			return null;
		}
		decimal value = _dataFeedConnector.ConvertCurrency(security, fromCurrency.Currency, toCurrency.Currency, volume, null);
		return new Money(toCurrency, value);
	}

	/// <summary>
	/// Only records the change; the recalculation runs in ApplyInitialState.
	/// </summary>
	private void OnBalanceRefresh()
	{
		_positionOrTPSLHasChanged = true;
		MarkInitialized();
	}

	private void OnPositionChanged(Position position)
	{
		_position = position;
		_positionChanged = true;
		MarkInitialized();
	}

	/// <summary>
	/// Only Limit and StopLimit carry a limit price; market and stop orders get null, which
	/// ProcessOrder sends as zero.
	/// </summary>
	private decimal? GetOrderPrice()
	{
		OrderTypes selectedOrderType = SelectedOrderType;
		if (selectedOrderType == OrderTypes.Limit || selectedOrderType == OrderTypes.StopLimit)
		{
			return LimitPrice;
		}
		return null;
	}

	/// <summary>
	/// Returns null when there are no trading options or the call throws; the exception is logged
	/// as a warning.
	/// </summary>
	private object InvokeExtendedOptionMethod(ISecurityTradingOptions tradingOptions, Func<ISecurityTradingOptions, object> invokeAction)
	{
		if (tradingOptions == null)
		{
			return null;
		}
		try
		{
			return invokeAction(tradingOptions);
		}
		catch (Exception ex)
		{
			this.LogWarn("InvokeExtendedOptionMethod failure", ex);
			return null;
		}
	}

	/// <summary>
	/// For example, index 2 selects SelectedStopOrderType, StopLimit unless changed, and 0 selects
	/// Limit.
	/// </summary>
	private void UpdateSelectedOrderType()
	{
		OrderTypes selectedOrderType;
		switch (SelectedOrderTypeIndex)
		{
		case 0:
			selectedOrderType = OrderTypes.Limit;
			break;
		case 1:
			selectedOrderType = OrderTypes.Market;
			break;
		default:
			selectedOrderType = SelectedStopOrderType;
			break;
		}
		SelectedOrderType = selectedOrderType;
	}

	private void OnLimitPriceChanged()
	{
		Position position = _orderService.Position;
		UpdateEditableMaxOrderVolumes(position);
	}

	/// <summary>
	/// The flag objects come from the base class properties; types other than these four get null.
	/// </summary>
	private object GetFlagsObjectOrDefault(OrderTypes orderType)
	{
		switch (orderType)
		{
		default:
			return null;
		case OrderTypes.Market:
			return MarketOrderFlags;
		case OrderTypes.Limit:
			return LimitOrderFlags;
		case OrderTypes.StopLimit:
			return ConditionalLimitOrderFlags;
		case OrderTypes.Stop:
			return ConditionalMarketOrderFlags;
		}
	}

	/// <summary>
	/// The instrument's last price is kept in ticks and is converted to a price here; with no
	/// instrument it returns null.
	/// </summary>
	private decimal? GetLastPriceOrDefault()
	{
		InstrumentFeed instrument = Parent.SelectedInstrument;
		if (instrument == null)
		{
			return null;
		}
		return InstrumentExtensions2.TicksToPrice(instrument, (decimal)instrument.LastPrice);
	}

	/// <summary>
	/// Works only when calculation is supported, a currency is selected and the position belongs to
	/// the selected security. The session computes the maximum in base currency, and it is
	/// converted when quote is selected. For example, a base maximum of 2 stays 2 in base, or
	/// becomes the converted quote amount otherwise.
	/// </summary>
	private Money? GetMaxVolume(Position position, OrderDirections? orderDirection)
	{
		if (!IsSupportedOrderCalculation || position == null || position.Security == null || position.Security != SelectedSecurity || SelectedCurrency == null)
		{
			return null;
		}
		Security security = position.Security;
		decimal? orderPrice = GetOrderPrice();
		decimal? baseMaxVolume = _dataFeedConnector.CalcMaxOrderVolume(SelectedOrderType, position, orderDirection.GetValueOrDefault(), orderPrice);
		string selectedCurrency = SelectedCurrency.Currency;
		string baseCurrency = security.BaseCurrency;
		decimal? maxVolume = (selectedCurrency == baseCurrency) ? baseMaxVolume : _dataFeedConnector.ConvertCurrency(security, baseCurrency, selectedCurrency, baseMaxVolume.GetValueOrDefault(), null);
		if (!maxVolume.HasValue)
		{
			return null;
		}
		return new Money(SelectedCurrency, maxVolume.Value);
	}

	private Money? GetMaxBuyVolume(Position position)
	{
		return GetMaxVolume(position, OrderDirections.Buy);
	}

	private Money? GetMaxSellVolume(Position position)
	{
		return GetMaxVolume(position, OrderDirections.Sell);
	}

	/// <summary>
	/// Gives the cost in QuoteCurrency and stores the session's order details for the matching
	/// direction.
	/// </summary>
	private Money? CalcOrderCost(Position position, OrderDirections direction, Money? volume)
	{
		if (!IsSupportedOrderCalculation)
		{
			return null;
		}
		Security security = position?.Security;
		if (security == null || security != SelectedSecurity || !volume.HasValue)
		{
			return null;
		}
		Money money = volume.GetValueOrDefault();
		// A volume without a currency is treated as base currency.
		string volumeCurrency = money.Currency?.Currency ?? security.BaseCurrency;
		string baseCurrency = security.BaseCurrency;
		if (string.IsNullOrWhiteSpace(volumeCurrency) || string.IsNullOrWhiteSpace(baseCurrency))
		{
			return volume;
		}
		decimal? orderPrice = GetOrderPrice();
		// Only a quote-currency volume is converted to base; base or any other currency passes
		// through unchanged.
		decimal orderVolume = ((baseCurrency == volumeCurrency || volumeCurrency != security.QuoteCurrency) ? money.Value : _dataFeedConnector.ConvertCurrency(security, volumeCurrency, baseCurrency, money.Value, null));
		object orderDetails = null;
		decimal? orderCost = decimal.Zero;
		// Volumes below the currency's minimum move cost zero without asking the session and leave
		// the details null. For example, with a minimum move of 0.001 a volume of 0.0005 gives a
		// cost of 0.
		if (money.Value >= (money.Currency?.GetMinMove() ?? decimal.Zero))
		{
			orderCost = _dataFeedConnector.CalcOrderCost(SelectedOrderType, position, direction, orderPrice, orderVolume, out orderDetails, true);
		}
		if (direction == OrderDirections.Sell)
		{
			SellOrderDetails = orderDetails;
		}
		else
		{
			BuyOrderDetails = orderDetails;
		}
		if (!orderCost.HasValue)
		{
			return null;
		}
		return new Money(QuoteCurrency, orderCost.Value);
	}

	/// <summary>
	/// Sets each side to the chosen percentage of its maximum. For example, 25 percent of a MaxBuy
	/// of 2 gives a BuyVolume of 0.5; a side with no maximum gets a default Money.
	/// </summary>
	private void SetPercentVolume()
	{
		IsPercentMode = true;
		decimal percentFactor = PercentVolume / 100m;
		BuyVolume = GetPercentVolume(MaxBuy);
		SellVolume = GetPercentVolume(MaxSell);
		RaisePropertyChanged("Volume");

		Money GetPercentVolume(Money? maxVolume)
		{
			if (!maxVolume.HasValue)
			{
				return default(Money);
			}
			Money money = maxVolume.Value;
			return new Money(money.Currency, money.Value * percentFactor);
		}
	}

	/// <summary>
	/// Converts to the other of the two currencies at the current order price. Without a security
	/// or currency switching it returns the input unchanged.
	/// </summary>
	private Money ConvertVolume(Money volume)
	{
		Security security = SelectedSecurity;
		if (security == null || !IsSupportedChangeCurrency)
		{
			return volume;
		}
		string currency = volume.Currency?.Currency ?? security.BaseCurrency;
		CurrencyInfo targetCurrency = (currency == BaseCurrency.Currency) ? QuoteCurrency : BaseCurrency;
		decimal? orderPrice = GetOrderPrice();
		decimal value = _dataFeedConnector.ConvertCurrency(security, currency, targetCurrency.Currency, volume.Value, orderPrice);
		return new Money(targetCurrency, value);
	}

	/// <summary>
	/// Computes the amount the order service receives: base-currency volumes pass through, while
	/// quote volumes are converted to base and become zero when conversion fails. The result is
	/// rounded to the base precision, or to three places when there is no base currency.
	/// </summary>
	private decimal GetVolumeValueForOrderService(Money volume)
	{
		decimal value;
		if (!IsSupportedChangeCurrency || volume.Currency == null || volume.Currency.IsBase)
		{
			value = volume.Value;
		}
		else
		{
			Money? converted = ConvertBalance(volume.Currency, BaseCurrency, volume.Value);
			value = converted.HasValue ? converted.GetValueOrDefault().Value : decimal.Zero;
		}
		return decimal.Round(value, BaseCurrency?.Precision ?? 3);
	}

	/// <summary>
	/// With no portfolio both balances are cleared. The balance is matched to a currency entry by
	/// the portfolio currency, and the alternative balance is the same amount converted to the
	/// other currency.
	/// </summary>
	protected override void UpdateFormattedBalance(Portfolio portfolio)
	{
		decimal? balanceAvailable = (portfolio != null) ? BalanceAvailable : null;
		if (!balanceAvailable.HasValue)
		{
			ActualBalanceAvailable = null;
			ActualAlternativeBalanceAvailable = null;
			return;
		}
		decimal balance = balanceAvailable.GetValueOrDefault();
		CurrencyInfo currency = null;
		if (SelectedSecurity != null)
		{
			currency = CurrenciesSource?.FirstOrDefault((CurrencyInfo x) => x.Currency == portfolio.Currency.ToString());
		}
		// No matching entry exists, so a standalone base-flagged currency with two decimals
		// formats the balance and there is no alternative balance.
		if (currency == null)
		{
			ActualBalanceAvailable = new Money(new CurrencyInfo($"{portfolio.Currency}")
			{
				IsBase = true,
				Precision = 2
			}, balance);
			FormattedBalanceAvailable = $"{ActualBalanceAvailable:G}";
			ActualAlternativeBalanceAvailable = null;
			return;
		}
		ActualBalanceAvailable = new Money(currency, balance);
		FormattedBalanceAvailable = $"{ActualBalanceAvailable:G}";
		ActualAlternativeBalanceAvailable = ConvertBalance(currency, currency.IsBase ? QuoteCurrency : BaseCurrency, balance);
	}

	/// <summary>
	/// Runs the work deferred from the event handlers.
	/// </summary>
	public override void ApplyInitialState()
	{
		base.ApplyInitialState();
		Position position = _position;
		bool positionChanged = _positionChanged;
		bool balanceChanged = _positionOrTPSLHasChanged;
		// The flags are cleared before any work, so events raised during the recalculation set
		// them again for the next pass.
		_positionChanged = _positionOrTPSLHasChanged = false;
		if (positionChanged)
		{
			RiskInfo.SetPosition(position);
		}
		// The risk view takes only new positions, while a balance refresh alone still recalculates
		// the limits.
		if (positionChanged | balanceChanged)
		{
			UpdateEditableMaxOrderVolumes(position);
		}
	}

	/// <summary>
	/// Event handlers are detached only on explicit disposal.
	/// </summary>
	protected override void OnDisposing(bool disposing)
	{
		base.OnDisposing(disposing);
		if (!disposing)
		{
			return;
		}
		_orderService.PositionChanged -= OnPositionChanged;
		_orderService.RemoveRefreshListener(OnBalanceRefresh);
	}

	/// <summary>
	/// Everything is reset first, so a null security leaves no currencies, no support flags and no
	/// selected currency.
	/// </summary>
	protected override void RefreshSecurityOptions(Security security)
	{
		base.RefreshSecurityOptions(security);
		SellOrderDetails = null;
		BuyOrderDetails = null;
		CurrenciesSource.Clear();
		IsSupportedOrderCalculation = false;
		IsSupportedChangeCurrency = false;
		SelectedCurrency = null;
		BaseCurrency = QuoteCurrency = null;
		if (security == null)
		{
			return;
		}
		Portfolio portfolio = Parent.SelectedPortfolio;
		IsSupportedOrderCalculation = portfolio != null && ((IDataFeedHost)_dataFeedConnector).GetConnectorForPortfolio(portfolio).IsSupportedMaxOrderCalculation;
		IsSupportedChangeCurrency = ResourceHelpers.HasCurrencies(security);
		// Base precision, minimum move and step all come from the lot size.
		CurrencyInfo baseCurrency = new CurrencyInfo(security.BaseCurrency)
		{
			IsBase = true,
			Precision = OBVENO.DataFeedsCore.Extensions.GetDecimalDigits(security.LotSize)
		};
		baseCurrency.SetMinMove(security.LotSize);
		baseCurrency.Step = security.LotSize;
		BaseCurrency = baseCurrency;
		InstrumentFeed instrument = Parent.SelectedInstrument;
		CurrencyInfo quoteCurrency = new CurrencyInfo(security.QuoteCurrency)
		{
			IsBase = false
		};
		decimal? quotePrecision = security.QuoteCurrencyPrecision;
		// When the security gives no quote precision, the number of decimal places falls back to
		// the instrument's digits, or to those of a step of one when no instrument is selected,
		// and the minimum move and step fall back to one.
		quoteCurrency.Precision = quotePrecision.HasValue ? OBVENO.DataFeedsCore.Extensions.GetDecimalDigits(quotePrecision.GetValueOrDefault()) : (instrument?.Digits ?? OBVENO.DataFeedsCore.Extensions.GetDecimalDigits(decimal.One));
		quoteCurrency.SetMinMove(security.QuoteCurrencyPrecision ?? decimal.One);
		quoteCurrency.Step = security.QuoteCurrencyPrecision ?? decimal.One;
		QuoteCurrency = quoteCurrency;
		CurrenciesSource.AddRange(new CurrencyInfo[] { BaseCurrency, QuoteCurrency });
		// The base currency is added first, so it becomes the selection.
		CurrencyInfo currency = CurrenciesSource.First();
		// The existing amounts are re-tagged with the new currency through the fields, skipping
		// the setters' cost calculation and the writes to the order service.
		_buyVolume = new Money(currency, _buyVolume.Value);
		_sellVolume = new Money(currency, _sellVolume.Value);
		SelectedCurrency = currency;
		// The limit price is reset to the new instrument's last price, or to null when no
		// instrument is selected.
		LimitPrice = GetLastPriceOrDefault();
	}

	/// <summary>
	/// The shared volume becomes both buy and sell volume and leaves percent mode.
	/// </summary>
	protected override void OnVolumeChanged()
	{
		base.OnVolumeChanged();
		Money volume = new Money(SelectedCurrency, Volume);
		BuyVolume = volume;
		SellVolume = volume;
		ConvertedVolume = ConvertVolume(volume);
		IsPercentMode = false;
		// With no known minimum the comparison is against zero.
		IsVolumeLessMinVolume = Volume < (MinVolume?.Value ?? decimal.Zero);
		// Written to the field directly, because the property setter would run SetPercentVolume
		// and turn percent mode back on.
		_percentVolume = decimal.Zero;
		RaisePropertyChanged("PercentVolume");
	}

	/// <summary>
	/// Percent-mode volumes skip the minimum check. When MinVolume is null the lifted comparison is
	/// false, so no message is produced.
	/// </summary>
	protected override string GetValidationMessage()
	{
		if (IsPercentMode)
		{
			return string.Empty;
		}
		decimal? minVolume = MinVolume?.Value;
		if (!(Volume < minVolume))
		{
			return string.Empty;
		}
		return Strings.MinimumVolumeValueFormat.Put(MinVolume?.ToString("G", CultureInfo.CurrentUICulture));
	}

	/// <summary>
	/// When validation fails no order is sent and focus moves to the volume box. No volume is
	/// passed in the call; the order service holds the volumes pushed by the BuyVolume and
	/// SellVolume setters.
	/// </summary>
	private void ProcessOrder(OrderDirections direction)
	{
		if (!HasValidationError)
		{
			decimal orderPrice = GetOrderPrice().GetValueOrDefault();
			decimal value;
			// Only Stop and StopLimit orders send StopPrice; every other type sends zero.
			switch (SelectedOrderType)
			{
			default:
				value = decimal.Zero;
				break;
			case OrderTypes.Stop:
			case OrderTypes.StopLimit:
				value = StopPrice;
				break;
			}
			decimal stopPrice = value;
			_orderService.SubmitOrder(direction, SelectedOrderType, orderPrice, null, null, stopPrice, StopTriggerPriceType, null, false, true);
		}
		else
		{
			VolumeIsFocused = true;
		}
	}
}
