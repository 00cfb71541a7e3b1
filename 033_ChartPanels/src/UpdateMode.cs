/// <summary>
/// Update modes: full, best bid and ask only, or immediately.
/// </summary>
internal enum UpdateMode
{
	Full,
	BestBidAsk,
	Immediately
}
