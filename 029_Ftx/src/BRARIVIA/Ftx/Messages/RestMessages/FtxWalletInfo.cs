/*
 * One coin balance from a wallet reply; every amount is nullable, so a null or absent key reads as
 * null rather than stopping the parse, and callers must handle null before summing.
 */
namespace BRARIVIA.Ftx.Messages.RestMessages;

public class FtxWalletInfo
{
    [Newtonsoft.Json.JsonProperty("coin")]
    public string Coin { get; set; }
    [Newtonsoft.Json.JsonProperty("free")]
    public decimal? Free { get; set; }
    [Newtonsoft.Json.JsonProperty("spotBorrow")]
    public decimal? SpotBorrow { get; set; }
    [Newtonsoft.Json.JsonProperty("total")]
    public decimal? Total { get; set; }
    [Newtonsoft.Json.JsonProperty("usdValue")]
    public decimal? UsdValue { get; set; }
    [Newtonsoft.Json.JsonProperty("availableWithoutBorrow")]
    public decimal? AvailableWithoutBorrow { get; set; }
} // FtxWalletInfo
