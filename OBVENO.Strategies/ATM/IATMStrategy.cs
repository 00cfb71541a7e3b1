namespace OBVENO.Strategies.ATM
{
	using OBVENO.DataFeedsCore;

	/// <summary>
	/// An ATM strategy: kept per account and security, started, then activated to manage the next
	/// position there through its connector; suspended or stopped it leaves the position alone.
	/// </summary>
	public interface IATMStrategy : IStrategy
	{
		/// <summary>The name it is listed under (a template's name).</summary>
		new string Name { get; set; }

		/// <summary>The account it trades; the platform links it.</summary>
		new Portfolio Portfolio { get; set; }

		/// <summary>The security it trades.</summary>
		new Security Security { get; set; }

		/// <summary>The strategy type's display name.</summary>
		string DisplayName { get; }

		/// <summary>A copy with the same settings, attached to no connector.</summary>
		IATMStrategy Clone();

		/// <summary>The T+ limit of the position it manages (null where the market has none).</summary>
		TPlusLimits? TPlusLimit { get; set; }

		/// <summary>Set by Activate; cleared when the managed position closes or the strategy stops.</summary>
		bool IsActivated { get; }

		/// <summary>Whether Activate tells the user when it cannot activate.</summary>
		bool ShowStrategyNotActivatedMessage { get; set; }

		/// <summary>The trading session the strategy trades through; null while it is not attached.</summary>
		IDataFeedConnector Connector { get; set; }

		void Start();

		void Activate();

		void Suspend();

		void Stop();

		/// <summary>
		/// An order of its account and security, handed to the active strategy instead of the
		/// broker; isStrategyOrder is false for an order the user placed.
		/// </summary>
		void OpenOrder(Order order, bool isStrategyOrder);

		void ModifyOrder(Order order, Order newOrder, bool isStrategyOrder);

		void CancelOrder(Order order, bool isStrategyOrder);
	}
}
