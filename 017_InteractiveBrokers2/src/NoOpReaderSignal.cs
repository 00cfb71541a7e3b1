/// <summary>
/// Reader signal whose issue and wait calls return at once without blocking.
/// </summary>
internal sealed class NoOpReaderSignal : IBApi.EReaderSignal
{
	public void issueSignal()
	{
	}

	public void waitForSignal()
	{
	}
}
