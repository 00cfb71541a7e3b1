namespace Utils.Common
{
	/// <summary>
	/// An object to lock on.
	/// </summary>
	public sealed class SyncRoot
	{
	}
}
