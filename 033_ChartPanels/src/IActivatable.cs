/// <summary>
/// The application, asked to mark itself active before another instance may start
/// (PlatformApplication, called from the main view model).
/// </summary>
internal interface IActivatable
{
	void Activate();
}
