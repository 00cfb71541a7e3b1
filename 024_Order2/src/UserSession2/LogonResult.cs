using ProtoBuf;

namespace UserSession2
{
    /// <summary>
    /// The server's answer to Logon. BaseTime is the time the other times of the session count
    /// milliseconds from. Field numbers chosen here: no file of the part names them.
    /// </summary>
    [ProtoContract]
    public class LogonResult
    {
        [ProtoContract]
        public enum ResultCode
        {
            [ProtoEnum(Name = "RESULT_CODE_SUCCESS")]
            ResultCodeSuccess = 0,
            [ProtoEnum(Name = "RESULT_CODE_FAILURE")]
            ResultCodeFailure = 101,
            [ProtoEnum(Name = "RESULT_CODE_NO_ONETIME_PASSWORD")]
            ResultCodeNoOnetimePassword = 103,
            [ProtoEnum(Name = "RESULT_CODE_PASSWORD_EXPIRED")]
            ResultCodePasswordExpired = 104,
            [ProtoEnum(Name = "RESULT_CODE_CONCURRENT_SESSION")]
            ResultCodeConcurrentSession = 105,
            [ProtoEnum(Name = "RESULT_CODE_REDIRECTED")]
            ResultCodeRedirected = 106
        }

        [ProtoMember(1, IsRequired = true)]
        public uint result_code { get; set; }

        [ProtoMember(2, Name = "base_time")]
        public string BaseTime { get; set; }

        [ProtoMember(3, Name = "text_message")]
        public string TextMessage { get; set; }

        [ProtoMember(4, Name = "redirect_url")]
        public string RedirectUrl { get; set; }
    }

    /// <summary>
    /// A request for demo credentials, answered by ObtainDemoCredentialsResult. Field numbers chosen
    /// here.
    /// </summary>
    [ProtoContract]
    public class ObtainDemoCredentials
    {
        [ProtoMember(1, Name = "client_app_id")]
        public string ClientAppId { get; set; }

        [ProtoMember(2, Name = "private_label")]
        public string PrivateLabel { get; set; }

        [ProtoMember(3, Name = "first_name")]
        public string FirstName { get; set; }

        [ProtoMember(4, Name = "second_name")]
        public string SecondName { get; set; }

        [ProtoMember(5, Name = "e_mail")]
        public string EMail { get; set; }
    }
}
