/// <summary>
/// A queue that hands the messages put into it on, in order, on its own thread.
/// </summary>
internal interface IMessageQueue<in T>
{
	void EnqueueEntity(T request);
}
