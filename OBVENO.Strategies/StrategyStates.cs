namespace OBVENO.Strategies
{
	/// <summary>
	/// Where a strategy stands: a chart strategy is not initialized, running or stopped; an ATM
	/// strategy is started, activated for the next position (pending, then active while it manages
	/// one), suspended or stopped.
	/// </summary>
	public enum StrategyStates
	{
		NotInitialized,
		Stopped,
		Running,
		Started,
		Suspended,
		ActivationPending,
		Active,
	}
}
