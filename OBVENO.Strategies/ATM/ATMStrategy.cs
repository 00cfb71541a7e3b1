namespace OBVENO.Strategies.ATM
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Runtime.Serialization;
	using BRARIVIA.Localization;
	using OBVENO.DataFeedsCore;
	using Utils.Common;

	/// <summary>
	/// Base of the ATM strategies. It follows the own trades of its account and security that
	/// come through its connector: the position, its average price and the closed and open
	/// result. Activated (still Started), it takes the next position opened there as its own
	/// (Active) until the position is flat again, when it is Started and waits to be activated anew.
	/// </summary>
	public abstract class ATMStrategy : IATMStrategy
	{
		private IDataFeedConnector _connector;
		private StrategyStates _state = StrategyStates.Stopped;
		private bool _isActivated;
		private decimal _currentPosition;
		private decimal _averagePrice;
		private decimal _openPnL;
		private decimal _closedPnL;

		private string _name;

		public string Name
		{
			get => _name ?? GetType().Name;
			set => Set(ref _name, value);
		}

		public string DisplayName => GetType().GetDisplayName();

		public Portfolio Portfolio { get; set; }

		public Security Security { get; set; }

		public TPlusLimits? TPlusLimit { get; set; }

		public bool ShowStrategyNotActivatedMessage { get; set; } = true;

		public StrategyStates State
		{
			get => _state;
			private set => Set(ref _state, value);
		}

		public bool IsActivated
		{
			get => _isActivated;
			private set => Set(ref _isActivated, value);
		}

		public decimal CurrentPosition
		{
			get => _currentPosition;
			private set => Set(ref _currentPosition, value);
		}

		public decimal AveragePrice
		{
			get => _averagePrice;
			private set => Set(ref _averagePrice, value);
		}

		public decimal OpenPnL
		{
			get => _openPnL;
			private set => Set(ref _openPnL, value);
		}

		public decimal ClosedPnL
		{
			get => _closedPnL;
			private set => Set(ref _closedPnL, value);
		}

		/// <summary>Not saved with the strategy: the platform attaches the session on each start.</summary>
		[IgnoreDataMember]
		public IDataFeedConnector Connector
		{
			get => _connector;
			set
			{
				if (_connector == value)
					return;

				if (_connector != null)
				{
					_connector.NewMyTrades -= OnNewMyTrades;
					_connector.BestBidAskUpdates -= OnBestBidAsk;
				}

				_connector = value;
				if (_connector != null)
				{
					_connector.NewMyTrades += OnNewMyTrades;
					_connector.BestBidAskUpdates += OnBestBidAsk;
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler<StrategyNotificationEventArgs> ShowNotification;

		public void Start()
		{
			State = CurrentPosition != 0 && IsActivated ? StrategyStates.Active : StrategyStates.Started;
		}

		/// <summary>
		/// Arms a started strategy for the next position of its account and security. A strategy
		/// that is not started stays as it is and, where asked, says so; live orders there are
		/// warned of, since the strategy does not take them over.
		/// </summary>
		public void Activate()
		{
			if (State != StrategyStates.Started && State != StrategyStates.Active)
			{
				if (ShowStrategyNotActivatedMessage)
					Notify(Name, Strings.StrategyStoppedMessage, true);
				return;
			}

			if (_connector != null && _connector.Orders.Any(o => IsOwn(o.AccountID, o.SecurityId) && o.State == OrderStates.Active))
				Notify(Name, Strings.StrategyActivateWithActiveOrdersWarning, false);

			// An activated strategy stays Started until a position opens; then it is Active.
			IsActivated = true;
			State = CurrentPosition != 0 ? StrategyStates.Active : StrategyStates.Started;
		}

		/// <summary>Lets go of the position: trades are still followed, the position is not managed.</summary>
		public void Suspend()
		{
			IsActivated = false;
			State = StrategyStates.Suspended;
		}

		public void Stop()
		{
			IsActivated = false;
			State = StrategyStates.Stopped;
		}

		/// <summary>
		/// The orders handed to the strategy go out through its connector; a strategy that places
		/// its own orders around them overrides these.
		/// </summary>
		public virtual void OpenOrder(Order order, bool isStrategyOrder) => Connector.RegisterOrder(order);

		public virtual void ModifyOrder(Order order, Order newOrder, bool isStrategyOrder) => Connector.ModifyOrder(order, newOrder);

		public virtual void CancelOrder(Order order, bool isStrategyOrder) => Connector.CancelOrder(order);

		public IATMStrategy Clone()
		{
			var clone = (ATMStrategy)MemberwiseClone();
			clone._connector = null;
			clone.PropertyChanged = null;
			clone.ShowNotification = null;
			return clone;
		}

		/// <summary>The managed position was opened (from flat).</summary>
		protected virtual void OnPositionOpened(MyTrade trade)
		{
		}

		/// <summary>The managed position is flat again.</summary>
		protected virtual void OnPositionClosed(MyTrade trade)
		{
		}

		protected void Notify(string title, string message, bool isError) =>
			ShowNotification?.Invoke(this, new StrategyNotificationEventArgs(title, message, isError));

		protected void RaisePropertyChanged([CallerMemberName] string name = null) =>
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

		private bool IsOwn(string accountId, string securityId) =>
			Portfolio != null && Security != null && accountId == Portfolio.AccountID && securityId == Security.SecurityId;

		private void OnNewMyTrades(IEnumerable<MyTrade> trades)
		{
			foreach (var trade in trades.Where(t => IsOwn(t.AccountID, t.SecurityId)))
			{
				var wasFlat = CurrentPosition == 0;
				Apply(trade);

				if (wasFlat && CurrentPosition != 0 && IsActivated && State == StrategyStates.Started)
				{
					State = StrategyStates.Active;
					OnPositionOpened(trade);
				}
				else if (!wasFlat && CurrentPosition == 0 && State == StrategyStates.Active)
				{
					IsActivated = false;
					State = StrategyStates.Started;
					OnPositionClosed(trade);
				}
			}
		}

		/// <summary>
		/// Adds a fill to the position: a fill in its direction moves the average price, one
		/// against it closes volume at the fill price and books the result; what goes past flat
		/// opens the other way at the fill price.
		/// </summary>
		private void Apply(MyTrade trade)
		{
			var signed = trade.OrderDirection == OrderDirections.Buy ? trade.Volume : -trade.Volume;
			var position = CurrentPosition;

			if (position == 0 || Math.Sign(position) == Math.Sign(signed))
			{
				AveragePrice = (AveragePrice * Math.Abs(position) + trade.Price * Math.Abs(signed)) / Math.Abs(position + signed);
			}
			else
			{
				var closed = Math.Min(Math.Abs(position), Math.Abs(signed));
				ClosedPnL += Math.Sign(position) * (trade.Price - AveragePrice) * closed;
				if (Math.Abs(signed) > Math.Abs(position))
					AveragePrice = trade.Price;
				else if (position + signed == 0)
					AveragePrice = 0m;
			}

			CurrentPosition = position + signed;
			OpenPnL = CurrentPosition == 0 ? 0m : CurrentPosition * (trade.Price - AveragePrice);
		}

		private void OnBestBidAsk(MarketDepth depth)
		{
			if (CurrentPosition == 0 || Security == null || depth.Security?.SecurityId != Security.SecurityId || depth.Price <= 0)
				return;

			// A long position would sell at the bid, a short one buy at the ask.
			if (depth.IsAsk == CurrentPosition < 0)
				OpenPnL = CurrentPosition * (depth.Price - AveragePrice);
		}

		private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
				return;

			field = value;
			RaisePropertyChanged(name);
		}

		public override string ToString() => $"{Name} {Portfolio?.AccountID} {Security?.SecurityId}";
	}
}
