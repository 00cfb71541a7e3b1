using System.Threading.Tasks;

/// <summary>
/// Service that finishes its start-up work once the user has signed in.
/// </summary>
internal interface IAsyncLifecycle
{
	Task InitializeAsync();
}
