/*
 * Base for messages that carry a required payload of type T. ToString renders that payload as
 * JSON, prefixed with the message type.
 */
using System;
using System.Text;

using BRARIVIA.Rithmic;

internal abstract class PayloadMessage<T> : RithmicMessage
{
	private readonly T _var;

	protected PayloadMessage(MessageTypes messageType, T var):
		base(messageType)
	{
		if (var is null) {
			throw new ArgumentNullException(nameof(var));
		}
		_var = var;
	}

	public T GetPayload()
	{
		return _var;
	}

	public override string ToString() {
		// Dynamic binding: a payload type without AppendJson(StringBuilder) fails at runtime.
		dynamic json = GetPayload();
		var result = new StringBuilder();

		json.AppendJson(result);

		result.Replace(" \n", " ");

		return $"{MessageType} {result}";
	}
}
