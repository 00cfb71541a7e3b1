/*
 * An exception for a failed command that keeps the command object and adds it to the appended
 * error details.
 */
using System;
using System.Text;
using BRARIVIA.Bittrex.Rest.Base;

internal sealed class CommandException : ClientException
{
    private readonly CommandBase _command;

    public CommandException(string message, CommandBase command, Exception inner)
        : base(message, inner)
    {
        // A null command is rejected here, so later calls can always format it.
        if (command == null)
            throw new ArgumentNullException(nameof(command));

        _command = command;
    }

    public CommandBase GetCommand()
    {
        return _command;
    }

    public override void AppendDetails(StringBuilder sb)
    {
        // The base details are written first, and the command line follows them.
        base.AppendDetails(sb);
        sb.AppendLine($@"Command={GetCommand()}");
    }
}
