/// <summary>Whether ConnectionStateTracker has found the engine's connections ready.</summary>
internal enum ConnectionState
{
	NotReady,
	Ready
}
