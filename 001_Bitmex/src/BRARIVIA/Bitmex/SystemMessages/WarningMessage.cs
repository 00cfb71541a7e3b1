using System;

namespace BRARIVIA.Bitmex.SystemMessages;

/// <summary>
/// Made by the message converter for a message it could not read.
/// </summary>
internal sealed class WarningMessage : BaseResponse
{
	public WarningMessage() : base(MessageChannelTypes.Warning)
	{
	}

	public string Message { get; set; }

	public Exception Exception { get; set; }
}
