/*
 * Wraps one exception as an ErrorException message whose text is the message type followed by the
 * exception's own string.
 */
#region using

using System;
using BRARIVIA.InteractiveBrokers2;
using static BRARIVIA.InteractiveBrokers2.IbMessage.MessageTypes;

#endregion

internal sealed class ExceptionMessage : IbMessage
{
	private readonly Exception _exception;

	public ExceptionMessage(Exception ex)
	{
		// A null argument throws, so GetException never returns null.
		if (ex is null)
			throw new ArgumentException("Exception required to initialize");
		_exception = ex;
		
		MessageType = ErrorException;
	}
	
	public Exception GetException() => _exception;
	
	public override string ToString() => $"{MessageType}: {GetException()}";
}
