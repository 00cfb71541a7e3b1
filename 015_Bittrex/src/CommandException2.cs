/*
 * An exception that carries the failed command, which must not be null, and adds it to the base
 * exception's detail text.
 */
using System;
using System.Text;
using BRARIVIA.Bittrex.Rest.Base;

internal sealed class CommandException2<T> : ClientException
{
	private readonly CommandBase<T> m_command;

	public CommandException2(string message, CommandBase<T> command, Exception inner)
		: base(message, inner)
	{
		if (command == null)
		{
			throw new ArgumentNullException("command");
		}
		m_command = command;
	}

	public CommandBase<T> GetCommand()
	{
		return m_command;
	}

	public override void AppendDetails(StringBuilder buffer)
	{
		base.AppendDetails(buffer);
		// Uses the command's ToString output.
		buffer.AppendLine($"Command   : {GetCommand()}");
	}
}
