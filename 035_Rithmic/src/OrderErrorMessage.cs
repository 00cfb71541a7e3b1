/*
 * Reports that an action on an order failed by pairing the order payload with the exception
 * describing the failure.
 */
#nullable enable

using System;
using OBVENO.DataFeedsCore;
using BRARIVIA.Rithmic;

internal sealed class OrderErrorMessage : PayloadMessage<Order>
{
	#region Public properties

	public Exception GetError()
	{
		return exception;
	}

	#endregion

	#region Constructors

	public OrderErrorMessage(Order order, Exception exception) : base(MessageTypes.OrderActionError, order)
	{
		// The error is required, so GetError never returns null.
		if (exception == null)
		{
			throw new ArgumentNullException(nameof(exception));
		}

		this.exception = exception;
	}

	#endregion

	#region Private members

	private readonly Exception exception;

	#endregion
}
