namespace OBVENO.Strategies
{
	using System;
	using System.ComponentModel;
	using OBVENO.DataFeedsCore;

	/// <summary>
	/// A trading strategy as the platform lists it: its name, state, the account and security it
	/// trades and the position and results it holds there.
	/// </summary>
	public interface IStrategy : INotifyPropertyChanged
	{
		string Name { get; }

		StrategyStates State { get; }

		Portfolio Portfolio { get; }

		Security Security { get; }

		decimal CurrentPosition { get; }

		decimal AveragePrice { get; }

		decimal OpenPnL { get; }

		decimal ClosedPnL { get; }

		/// <summary>A message the strategy asks the platform to show.</summary>
		event EventHandler<StrategyNotificationEventArgs> ShowNotification;
	}

	public class StrategyNotificationEventArgs : EventArgs
	{
		public StrategyNotificationEventArgs(string title, string message, bool isError)
		{
			Title = title;
			Message = message;
			IsError = isError;
		}

		public string Title { get; }

		public string Message { get; }

		public bool IsError { get; }
	}
}
