/// <summary>
/// Exposes a read-only IReplayPlayer through the ReplayStateListener property.
/// </summary>
public interface IChangeNotifier
{
	IReplayPlayer ReplayStateListener { get; }
}
