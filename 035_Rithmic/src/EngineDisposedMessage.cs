/*
 * Signals through the message flow that the engine was disposed, carrying the exception behind it,
 * or null when none was passed.
 */
#nullable enable

using System;
using BRARIVIA.Rithmic;

internal sealed class EngineDisposedMessage : RithmicMessage
{
	#region Public properties

	public Exception? GetException()
	{
		return exception;
	}

	#endregion

	#region Constructors

	public EngineDisposedMessage(Exception? exception) : base(MessageTypes.REngineDisposed)
	{
		this.exception = exception;
	}

	#endregion

	#region Private members

	private readonly Exception? exception;

	#endregion
}
