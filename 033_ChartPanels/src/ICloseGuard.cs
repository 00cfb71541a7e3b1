/// <summary>
/// Lets an object say whether it may be closed right now.
/// </summary>
internal interface ICloseGuard
{
	bool AllowClose { get; }
}
