using ProtoBuf;

namespace AccountAuthorization2
{
    /// <summary>Result of an account logon; the part reads none of its fields.</summary>
    [ProtoContract]
    public class AccountLogonResult
    {
    }

    /// <summary>Result of an account password change; the part reads none of its fields.</summary>
    [ProtoContract]
    public class AccountPasswordChangeResult
    {
    }

    /// <summary>Result of an account logoff; the part reads none of its fields.</summary>
    [ProtoContract]
    public class AccountLogoffResult
    {
    }
}
