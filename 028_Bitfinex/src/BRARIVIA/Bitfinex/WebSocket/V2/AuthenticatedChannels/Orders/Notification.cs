/*
 * Holds an order notification record. Assigning Status also recomputes HasError by comparing the
 * new value with "ERROR", so HasError is only meaningful after Status is set.
 */
using BRARIVIA.Bitfinex.SystemMessages;
using Utils.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders;

internal class Notification : BaseResponse
{
	public Notification() : base(MessageChannelTypes.OrderNotification)
	{
	}

	private string _status;

	public long? Id { get; set; }

	public string CommandName { get; set; }

	public object Data { get; set; }

	public bool HasError { get; private set; }

	public string Status
	{
		get
		{
			return _status;
		}
		set
		{
			// Equal values are skipped, so HasError keeps its state. Because _status starts null,
			// assigning null leaves HasError false.
			if (!(_status == value))
			{
				_status = value;
				HasError = value.CompareInvariant("ERROR");
			}
		}
	}

	public long? OrderExtId { get; set; }

	public string Message { get; set; }
}
