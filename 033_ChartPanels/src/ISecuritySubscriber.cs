/// <summary>
/// A panel that receives an instrument's data while it is shown.
/// </summary>
public interface ISecuritySubscriber
{
	void Subscribe(InstrumentFeed instrument);

	void Unsubscribe(InstrumentFeed instrument);

	void Start();
}
