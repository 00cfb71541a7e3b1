/*
 * Login request whose op is fixed to login; the accounts go in args.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages;

public class WsLoginRequest
{
    [JsonProperty("op")] public string Operation { get; } = "login";

    [JsonProperty("args")] public AccountData[] Accounts { get; set; }
}
