/*
 * Subscription-change failure message typed SubscribeError, pairing the failed
 * ChangeSubscriptionMessage payload with its non-null exception.
 */
using System;

using BRARIVIA.Rithmic;

internal sealed class SubscribeFailure : PayloadMessage<ChangeSubscriptionMessage>
{
	private readonly Exception _exception;

	public SubscribeFailure(ChangeSubscriptionMessage item, Exception exception) : base(MessageTypes.SubscribeError, item)
	{
		if (exception is null) {
			throw new ArgumentNullException(nameof(exception));
		}
		_exception = exception;
	}

	public Exception GetException() => _exception;
}
