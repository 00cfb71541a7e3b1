/// <summary>
/// A panel that receives an instrument's data while it is shown; Start is called once the
/// connection has settled.
/// </summary>
public interface ISecuritySubscriber : IStartable
{
	void Subscribe(InstrumentFeed instrument);

	void Unsubscribe(InstrumentFeed instrument);
}
