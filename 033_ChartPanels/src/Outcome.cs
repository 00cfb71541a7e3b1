/// <summary>
/// A result with the flags and message that go with it (the licence check's expired flag, whether
/// to warn, and the warning).
/// </summary>
internal sealed class Outcome<TValue, TIsError, TMessage>
{
	private readonly TValue _value;

	public Outcome(TValue value, TIsError isError, TMessage message)
	{
		_value = value;
		IsError = isError;
		Message = message;
	}

	public TIsError IsError { get; }

	public TMessage Message { get; }

	public TValue GetValue() => _value;
}
