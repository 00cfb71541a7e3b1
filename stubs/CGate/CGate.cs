// Stand-in for the CGate .NET API (ru.micexrts.cgate): the library's states, error codes and its exception, and the
// static CGate calls 005 makes. No native gateway or router is behind it: see Router.cs.
using System;

namespace ru.micexrts.cgate
{
	public enum State
	{
		Closed = 0,
		Error = 1,
		Opening = 2,
		Active = 3,
	}

	public enum ErrorCode
	{
		Ok = 0,
		TimeOut = 1,
		/// <summary>The object is not in a state that allows the call (e.g. posting through a closed publisher).</summary>
		InvalidState = 2,
		/// <summary>A message or its field is not known.</summary>
		InvalidArgument = 3,
		/// <summary>The router (here: the run's input) is not there.</summary>
		Unreachable = 4,
	}

	public enum MessageKeyType
	{
		KeyName = 1,
	}

	[Flags]
	public enum PublishFlag
	{
		NeedReply = 1,
	}

	public class CGateException : Exception
	{
		public CGateException(ErrorCode errCode, string message)
			: base(message)
		{
			ErrCode = errCode;
		}

		public ErrorCode ErrCode { get; }
	}

	public static class CGate
	{
		public static string GetErrorDesc(ErrorCode code) => code switch
		{
			ErrorCode.Ok => "ok",
			ErrorCode.TimeOut => "timeout",
			ErrorCode.InvalidState => "invalid state",
			ErrorCode.InvalidArgument => "invalid argument",
			ErrorCode.Unreachable => "router unreachable",
			_ => code.ToString(),
		};

		/// <summary>Ends the library's environment: once nothing listens, the router forgets what the process posted.</summary>
		public static void Close() => Router.Reset();
	}
}
