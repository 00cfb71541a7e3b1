/// <summary>
/// Exposes whether the object is currently active.
/// </summary>
internal interface IActivatable2
{
	bool IsActive { get; }
}
