/// <summary>
/// Starts and stops events for an instrument item; calls are meant to come in pairs.
/// </summary>
internal interface IEventSubscriber
{
	void Subscribe(IInstrumentItem item);

	void Unsubscribe(IInstrumentItem item);
}
