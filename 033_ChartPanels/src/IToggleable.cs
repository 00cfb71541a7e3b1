using System;

/// <summary>
/// Something that turns itself on and off as the platform's connectors come and go
/// (FeedSubscriberBase): whether it is on now, a handler told of each change, and Reset to start
/// tracking.
/// </summary>
public interface IToggleable
{
	bool IsEnabled();

	void AddEnabledChanged(Action<bool> handler);

	void RemoveEnabledChanged(Action<bool> handler);

	void Reset();
}
