using System;

/// <summary>
/// A panel's view model told when its workspace's panels are activated (MainViewModel).
/// </summary>
internal interface IEventListener
{
	void OnEventRaised(object sender, EventArgs e);
}
