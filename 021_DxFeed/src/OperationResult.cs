/*
 * Carries a disconnect flag and an optional exception as a market event; IsSuccess returns that
 * flag unchanged, and CloneResult builds a new instance from the same two values.
 */
using System;

internal sealed class OperationResult : MarketEventBase
{
	private readonly bool isDisconnect;
	private readonly Exception exception;

	public OperationResult(bool isDisconnect, Exception exception = null)
	{
		this.isDisconnect = isDisconnect;
		this.exception = exception;
	}

	public bool IsSuccess()
	{
		return this.isDisconnect;
	}

	public Exception GetError()
	{
		return this.exception;
	}

	public object CloneResult()
	{
		return new OperationResult(isDisconnect, exception);
	}

	public override string ToString()
	{
		return $"isDisconnect: {IsSuccess()}, exception: {GetError()?.Message}";
	}
}
