namespace OBVENO.Strategies
{
	/// <summary>
	/// Where a strategy stands: a chart strategy is not initialized, running or stopped; an ATM
	/// strategy is started (and may be activated for the next position), active while it manages a
	/// position, suspended or stopped; an activation may wait (pending).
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
