internal abstract partial class MarketEventBase
{
	/// <summary>A copy of the event; events that hold references decide what they share.</summary>
	public virtual object Clone() => MemberwiseClone();
}
