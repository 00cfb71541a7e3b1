using System;
using System.Text;

/// <summary>
/// A failure of the REST client; its details (the failed command, for a command's failure) are
/// appended to the message.
/// </summary>
internal class ClientException : Exception
{
	public ClientException(string message, Exception inner)
		: base(message, inner)
	{
	}

	public virtual void AppendDetails(StringBuilder sb)
	{
		sb.AppendLine(Message);
	}

	public override string ToString()
	{
		var sb = new StringBuilder();
		AppendDetails(sb);
		sb.Append(base.ToString());
		return sb.ToString();
	}
}
