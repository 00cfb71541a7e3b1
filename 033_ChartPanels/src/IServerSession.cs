/*
 * Server session contract that holds Notification items with a settable capacity. It starts and
 * stops asynchronously, returns system messages and takes handler pairs for changes, closing,
 * starting and stopping.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BRARIVIA.Core.Server;

internal interface IServerSession : IDisposable
{
	int GetCount();

	void SetCapacity(int p0);

	IEnumerable<Notification> GetItems();

	void AddChangedHandler(EventHandler<TradesChangedEventArgs> p0);

	void RemoveChangedHandler(EventHandler<TradesChangedEventArgs> p0);

	void AddClosedHandler(EventHandler p0);

	void RemoveClosedHandler(EventHandler p0);

	void AddStartedHandler(EventHandler p0);

	void RemoveStartedHandler(EventHandler p0);

	/// <summary>
	/// Stopped handlers are plain Action delegates, unlike the EventHandler-based started and
	/// closed handlers.
	/// </summary>
	void AddStoppedHandler(Action p0);

	void RemoveStoppedHandler(Action p0);

	Task StartAsync();

	Task StopAsync();

	IEnumerable<SystemMessage> GetSystemMessages();
}
