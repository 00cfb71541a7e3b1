/*
 * Base for outgoing order requests: the command name is fixed at construction and left out of JSON
 * serialization.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders;

internal class OrderRequestBase
{
	private readonly string _commandName;

	public OrderRequestBase(string commandName)
	{
		_commandName = commandName;
	}

	[Newtonsoft.Json.JsonIgnore]
	public string CommandName => _commandName;
}
