namespace BRARIVIA.Ftx.Messages.RestMessages;

/// <summary>
/// The account's leverage and initial margin rate.
/// </summary>
public class FtxAccountInfo
{
    [Newtonsoft.Json.JsonProperty("leverage")]
    public decimal Leverage { get; set; }
    [Newtonsoft.Json.JsonProperty("initialMarginRequirement")]
    public decimal? InitialMarginRequirement { get; set; }
}

/// <summary>
/// The "result" field holds the account information.
/// </summary>
public class FtxAccountResponse : FtxWebResponse
{
    [Newtonsoft.Json.JsonProperty("result")]
    public FtxAccountInfo Info { get; set; }
}
