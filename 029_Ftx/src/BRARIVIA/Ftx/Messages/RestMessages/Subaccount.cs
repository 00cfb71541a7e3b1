/*
 * Holds a subaccount record read by Newtonsoft.Json, whose attributes bind the lowercase JSON keys
 * to these PascalCase properties.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Ftx.Messages.RestMessages;

public class Subaccount
{
    [JsonProperty("nickname")]
    public string Nickname { get; set; }

    [JsonProperty("deletable")]
    public bool Deletable { get; set; }

    [JsonProperty("editable")]
    public bool Editable { get; set; }

    [JsonProperty("competition")]
    public bool Competition { get; set; }
}
