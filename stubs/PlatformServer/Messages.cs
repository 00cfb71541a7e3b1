// Stand-in for the platform's own server: the sign-in messages as the client (016's
// Server/Auth) puts them on the wire, with only the fields this stand-in reads or writes.
// Fields it does not know are skipped when read.

using ProtoBuf;

namespace PlatformServer;

public enum RequestTypes
{
	LOGON = 0,
	LOGOUT = 1,
	HEARTBEAT = 2,
	GET_CQG_DEMO = 10,
	MESSAGE_STATE = 11
}

public enum ResponseTypes
{
	LOGON = 0,
	LOGOUT = 1,
	HEARTBEAT = 2,
	CQG_DEMO = 5
}

[ProtoContract]
public sealed class Request
{
	[ProtoMember(1, IsRequired = true, DataFormat = DataFormat.TwosComplement)]
	public RequestTypes RequestType { get; set; }

	[ProtoMember(2, IsRequired = true, DataFormat = DataFormat.TwosComplement)]
	public long RequestId { get; set; }

	[ProtoMember(12)]
	public Heartbeat Heartbeat { get; set; }
}

[ProtoContract]
public sealed class Response
{
	[ProtoMember(1, IsRequired = true, DataFormat = DataFormat.TwosComplement)]
	public ResponseTypes ResponseType { get; set; }

	[ProtoMember(2, IsRequired = true, DataFormat = DataFormat.TwosComplement)]
	public long RequestId { get; set; }

	[ProtoMember(10)]
	public LogonResponse Logon { get; set; }

	[ProtoMember(11)]
	public LogoutResponse Logout { get; set; }

	[ProtoMember(12)]
	public Heartbeat Heartbeat { get; set; }

	[ProtoMember(14)]
	public CqgDemoResponse CqgDemo { get; set; }
}

/// <summary>
/// The answer to a sign-in. This stand-in never sends features or roles, so the client holds no
/// licence for anything.
/// </summary>
[ProtoContract]
public sealed class LogonResponse
{
	/// <summary>
	/// 0 is success.
	/// </summary>
	[ProtoMember(1, IsRequired = true, DataFormat = DataFormat.ZigZag)]
	public int ResultCode { get; set; }

	[ProtoMember(4)]
	public string Token { get; set; }

	[ProtoMember(5)]
	public string TextMessage { get; set; }

	/// <summary>
	/// Server time, in DateTime ticks.
	/// </summary>
	[ProtoMember(12, DataFormat = DataFormat.ZigZag)]
	public long Timestamp { get; set; }
}

[ProtoContract]
public sealed class LogoutResponse
{
	/// <summary>
	/// 0 is success.
	/// </summary>
	[ProtoMember(1, IsRequired = true, DataFormat = DataFormat.ZigZag)]
	public int ResultCode { get; set; }
}

[ProtoContract]
public sealed class Heartbeat
{
	/// <summary>
	/// Server time, in DateTime ticks.
	/// </summary>
	[ProtoMember(1, IsRequired = true, DataFormat = DataFormat.TwosComplement)]
	public long Timestamp { get; set; }

	[ProtoMember(2, IsRequired = true)]
	public bool IsRequest { get; set; }
}

[ProtoContract]
public sealed class CqgDemoResponse
{
	/// <summary>
	/// 1 is failure.
	/// </summary>
	[ProtoMember(1, IsRequired = true, DataFormat = DataFormat.TwosComplement)]
	public int ResultCode { get; set; }

	[ProtoMember(2, IsRequired = true)]
	public string Message { get; set; }
}
