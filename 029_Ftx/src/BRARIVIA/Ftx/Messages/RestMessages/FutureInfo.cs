namespace BRARIVIA.Ftx.Messages.RestMessages;

/// <summary>
/// One future of the futures list: the margin factors of its CFD cost.
/// </summary>
public class FutureInfo
{
    [Newtonsoft.Json.JsonProperty("name")]
    public string Name { get; set; }
    [Newtonsoft.Json.JsonProperty("imfFactor")]
    public decimal ImfFactor { get; set; }
    [Newtonsoft.Json.JsonProperty("imfWeight")]
    public decimal ImfWeight { get; set; }
    [Newtonsoft.Json.JsonProperty("mmfWeight")]
    public decimal MmfWeight { get; set; }
}
