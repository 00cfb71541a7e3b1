/// <summary>
/// Activatable object that can reload its content.
/// </summary>
internal interface IRefreshable : IActivatable3
{
	void Reload();
}
